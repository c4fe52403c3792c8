using System;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Conversion between numbers, strings and boolean values.
    /// </summary>
    internal interface IIOConvNumTxt
    {
        /// <summary>
        /// Every conversion returns a result code and gives its value through an out parameter.
        /// That parameter is always assigned, so test the result before trusting the value.
        /// </summary>
        eGRetVal BoolStrToByte(string f_Input, out byte f_Output);
        /// <summary>
        /// The int and uint overloads take the same arguments. A call resolves to one or the other
        /// by the type of the out variable.
        /// </summary>
        eGRetVal StrToID(string f_StrNum, out int f_Number, int f_Min, int f_Max, int f_ErrorValue, bool f_SetMinMax);
        eGRetVal StrToID(string f_StrNum, out uint f_Number, uint f_Min, uint f_Max, uint f_ErrorValue, bool f_SetMinMax);
        eGRetVal UserStrToNum(string f_StrNum, out Decimal f_Number, Decimal f_Min, Decimal f_Max, Decimal f_ErrorValue, bool f_SetMinMax);
        /// <summary>
        /// As above; a value out of range is set to f_ErrorValue.
        /// </summary>
        eGRetVal UserStrToNum(string f_StrNum, out Decimal f_Number, Decimal f_Min, Decimal f_Max, Decimal f_ErrorValue);
        string NumToStr(Decimal f_Number);

        /// <summary>
        /// Resets all user configured values to the default values.
        /// </summary>
        void ResetUserConfigValues();

        /// <summary>
        /// User sets the character that is used to separate decimal places, on display or on input.
        /// </summary>
        /// <returns>AllOk</returns>
        eGRetVal SetUserInterfaceDecimalSeparator(char f_DecimalSeparator);

        /// <summary>
        /// User sets the character that is used to separate thousands, on display or on input.
        /// </summary>
        /// <returns>AllOk or DuplicateValue</returns>
        eGRetVal SetUserInterfaceThousandSeparator(char f_ThousandSeparator);

        /// <summary>
        /// User gets the character that is used to separate decimal places, on display or on input.
        /// </summary>
        char GetUserInterfaceDecimalSeparator();
        /// <summary>
        /// User gets the character that is used to separate thousands, on display or on input.
        /// If the character is zero there is no thousands separator.
        /// </summary>
        char GetUserInterfaceThousandSeparator();

        /// <summary>
        /// User sets the characters that are used to separate decimal places and thousands, on display or on input.
        /// </summary>
        /// <returns>AllOk or DuplicateValue</returns>
        eGRetVal SetUserInterfaceSeparators(char f_DecimalSeparator, char f_ThousandSeparator);

        /// <summary>
        /// Internal configures the character that are used to separate decimal places and thousands, on display or on input.
        /// </summary>
        /// <returns>AllOk or DuplicateValue</returns>
        eGRetVal SetEcrInterfaceSeparators(char f_DecimalSeparator, char f_ThousandSeparator);

        /// <summary>
        /// These three take and return strings. The separators set above drive the conversion to
        /// user format and to register format.
        /// </summary>
        string ConvNumToUser(string f_InternalNumber);
        string ConvNumToEcr(string f_InternalNumber);
        string ConvNumFromEcr(string f_EcrNumber);
    }
}
