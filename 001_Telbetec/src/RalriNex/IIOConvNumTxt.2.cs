using System;
using Telbetec.Utils;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Converts numbers and text between the user's format and the register's format. Decimal and
    /// thousand separators are kept separately for each side.
    /// </summary>
    interface IIOConvNumTxt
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
        string NumToStr(Decimal f_Number);

        /// <summary>
        /// Setters return a result code, so a separator can be refused. Read back the separators
        /// when the result is not AllOk.
        /// </summary>
        void ResetUserConfigValues();
        eGRetVal SetUserInterfaceDecimalSeparator(char f_DecimalSeparator);
        eGRetVal SetUserInterfaceThousandSeparator(char f_ThousandSeparator);
        char GetUserInterfaceDecimalSeparator();
        char GetUserInterfaceThousandSeparator();

        eGRetVal SetUserInterfaceSeparators(char f_DecimalSeparator, char f_ThousandSeparator);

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
