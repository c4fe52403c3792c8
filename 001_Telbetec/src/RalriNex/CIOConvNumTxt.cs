using System;
using System.Collections.Generic;
using System.Text;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Conversion between numbers, strings and boolean values.
    /// </summary>
    internal sealed class CIOConvNumTxt : IIOConvNumTxt
    {
        /// <summary>
        /// Specifies the seriousness of a conversion error.
        /// </summary>
        internal enum eConvErrLevel
        {
            /// <summary>
            /// Ordered from least to most serious. Each conversion method reads its own level to
            /// decide whether a problem is reported as an error, as a warning, or as AllOk.
            /// </summary>
            None = 0,
            Warning,
            Error
        }

        private eConvErrLevel m_StringErr;
        private eConvErrLevel m_NumberErr;
        private eConvErrLevel m_ID_Err;
        private eConvErrLevel m_BoolErr;
        /// <summary>
        /// User sets the character that is used to separate decimal places, on display or on input.
        /// The default value is the period, it should remain unchanged for clarity.
        /// </summary>
        private char m_UserInterfaceDecimalSeparator = '.';
        /// <summary>
        /// User sets the character that is used to separate thousands, on display or on input.
        /// The default value is zero, which means there is currently no thousands separator, 
        /// it should remain unchanged for clarity.
        /// </summary>
        private char m_UserInterfaceThousandSeparator = '\0';
        /// <summary>
        /// Almost all equipment interface are set to the standard form with the period as the decimal separator.
        /// That setting should remain unchanged. The default value is the period, 
        /// it should remain unchanged for clarity.
        /// </summary>
        private char m_EcrInterfaceDecimalSeparator = '.';
        /// <summary>
        /// Almost all equipment interface are set to the standard form with the period as the decimal separator.
        /// That setting should remain unchanged. It does not normally have a thousands separator, 
        /// but this character can be set in case it ever needed. The default value is zero, which means there is currently no thousands separator.
        /// </summary>
        private char m_EcrInterfaceThousandSeparator = '\0';
        /// <summary>
        /// When true, any nonzero number means true. When false, only 1 means true. For example,
        /// "5" gives 1 in the first mode and 0 in the second.
        /// </summary>
        private bool m_BoolProcessType;

        /// <summary>
        /// Conversion without user interaction.
        /// </summary>
        public CIOConvNumTxt()
        {
            // Text errors are ignored by default. Number, identifier and boolean problems are
            // reported as full errors.
            m_StringErr = eConvErrLevel.None;
            m_NumberErr = eConvErrLevel.Error;
            m_ID_Err = eConvErrLevel.Error;
            m_BoolErr = eConvErrLevel.Error;
            m_BoolProcessType = false;
        }

        /// <summary>
        /// Conversion with user interaction for error resolution.
        /// </summary>
        /// <param name="f_StringErr">Seriousness of a conversion error of text data.</param>
        /// <param name="f_NumberErr">Seriousness of a conversion error of numeric data.</param>
        /// <param name="f_ID_Err">Seriousness of a conversion error of numeric data where the seriousness is an out of Min/Max range error.</param>
        /// <param name="f_BoolErr">Seriousness of a conversion error of Boolean data.</param>
        /// <param name="f_BoolProcessType">Controls how numeric (0 or 1) boolean data is to be interpreted. With a true value only a, 
        /// value of zero is to be interpreted as a boolean false (value equals false), any other value is to be interpreted as a boolean true (value equals true).
        /// With a false value, only a, value of 1 is to be interpreted as a boolean true (value equals true), any other value (including zero) is to 
        /// be interpreted as a boolean false (value equals false).</param>
        public CIOConvNumTxt(eConvErrLevel f_StringErr, eConvErrLevel f_NumberErr,
                    eConvErrLevel f_ID_Err, eConvErrLevel f_BoolErr, bool f_BoolProcessType)
        {
            m_StringErr = f_StringErr;
            m_NumberErr = f_NumberErr;
            m_ID_Err = f_ID_Err;
            m_BoolErr = f_BoolErr;
            m_BoolProcessType = f_BoolProcessType;
        }

        /// <summary>
        /// Resets all user configured values to the default values.
        /// </summary>
        public void ResetUserConfigValues()
        {
            // The equipment separators are left unchanged here. Only the user interface pair
            // returns to '.' and no thousands separator.
            m_UserInterfaceDecimalSeparator = '.';
            m_UserInterfaceThousandSeparator = '\0';
        }

        /// <summary>
        /// User sets the character that is used to separate decimal places, on display or on input.
        /// </summary>
        /// <returns>AllOk, ZeroData (Invalid) or DuplicatedValue</returns>
        public eGRetVal SetUserInterfaceDecimalSeparator(char f_DecimalSeparator)
        {
            // Zero cannot be the decimal separator, because zero is the marker for "no thousands
            // separator".
            if (f_DecimalSeparator == '\0')
            {
                return eGRetVal.InvalidInputZeroData;
            }
            // The two separators must differ. Otherwise a formatted number could not be split back
            // into its integer and fraction parts.
            if (m_UserInterfaceThousandSeparator == f_DecimalSeparator)
            {
                return eGRetVal.InvalidInputDuplicateData;
            }
            m_UserInterfaceDecimalSeparator = f_DecimalSeparator;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// User sets the character that is used to separate thousands, on display or on input.
        /// </summary>
        /// <returns>AllOk or DoublicateValue</returns>
        public eGRetVal SetUserInterfaceThousandSeparator(char f_ThousandSeparator)
        {
            // Zero is accepted here and means no thousands separator. It can never clash with the
            // decimal separator, because the decimal separator is never zero.
            if (m_UserInterfaceDecimalSeparator == f_ThousandSeparator)
            {
                return eGRetVal.InvalidInputDuplicateData;
            }
            m_UserInterfaceThousandSeparator = f_ThousandSeparator;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// User gets the character that is used to separate decimal places, on display or on input.
        /// </summary>
        public char GetUserInterfaceDecimalSeparator()
        {
            return m_UserInterfaceDecimalSeparator;
        }

        /// <summary>
        /// User gets the character that is used to separate thousands, on display or on input.
        /// If the character is zero there is no thousands separator.
        /// </summary>
        public char GetUserInterfaceThousandSeparator()
        {
            return m_UserInterfaceThousandSeparator;
        }

        /// <summary>
        /// User sets the characters that are used to separate decimal places and thousands, on display or on input.
        /// </summary>
        /// <returns>AllOk, ZeroData (Invalid) or DuplicatedValue</returns>
        public eGRetVal SetUserInterfaceSeparators(char f_DecimalSeparator, char f_ThousandSeparator)
        {
            if (f_DecimalSeparator == '\0')
            {
                return eGRetVal.InvalidInputZeroData;
            }
            // Both characters are checked against each other, not against the stored values,
            // because both are replaced together.
            if (f_DecimalSeparator == f_ThousandSeparator)
            {
                return eGRetVal.InvalidInputDuplicateData;
            }
            m_UserInterfaceDecimalSeparator = f_DecimalSeparator;
            m_UserInterfaceThousandSeparator = f_ThousandSeparator;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Sets the characters that are used to separate decimal places and thousands on the equipment interface.
        /// </summary>
        /// <returns>AllOk, ZeroData (Invalid) or DuplicatedValue</returns>
        public eGRetVal SetEcrInterfaceSeparators(char f_DecimalSeparator, char f_ThousandSeparator)
        {
            if (f_DecimalSeparator == '\0')
            {
                return eGRetVal.InvalidInputZeroData;
            }
            // This follows the same rules as the user interface pair, but is kept separately.
            // Reformatting for the display then never changes how numbers are exchanged with the
            // equipment.
            if (f_DecimalSeparator == f_ThousandSeparator)
            {
                return eGRetVal.InvalidInputDuplicateData;
            }
            m_EcrInterfaceDecimalSeparator = f_DecimalSeparator;
            m_EcrInterfaceThousandSeparator = f_ThousandSeparator;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Conversion without user interaction.
        /// </summary>
        public bool StrToBool(string f_Input)
        {
            byte l_Value;
            // Any failure, including a warning, gives false. A value is read as true only when the
            // conversion is fully AllOk.
            if (BoolStrToByte(f_Input, out l_Value) != eGRetVal.AllOk)
            {
                return false;
            }
            return l_Value != 0;
        }

        /// <summary>
        /// Conversion without user interaction.
        /// </summary>
        /// <param name="f_Input">Null string and string parse errors are treated as zero.</param>
        /// <returns>The boolean interpretation of the parameter.</returns>
        public static bool IsTrue(string f_Input)
        {
            if (string.IsNullOrEmpty(f_Input))
            {
                return false;
            }
            // Only "true" is matched as a word. "false" and any other word fall to the integer
            // parse and give false.
            if (f_Input.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            try
            {
                // With this test, every nonzero integer is true, including negatives. For example,
                // "-3" gives true.
                int l_Value = int.Parse(f_Input);
                if (l_Value == 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        } // public static bool IsTrue(string f_Input)

        /// <summary>
        /// Conversion without user interaction.
        /// </summary>
        public eGRetVal BoolStrToByte(string f_Input, out byte f_Output)
        {
            if (string.IsNullOrEmpty(f_Input))
            {
                f_Output = 0;
                return eGRetVal.InvalidInputZeroData;
            }
            // Lowering the case lets "TRUE" and "False" match. The original string is still what
            // gets parsed as a number below.
            string l_LocalInput = f_Input.ToLower();
            switch (l_LocalInput)
            {
                case "true":
                    f_Output = 1;
                    return eGRetVal.AllOk;
                case "false":
                    f_Output = 0;
                    return eGRetVal.AllOk;
            }
            eGRetVal lRetVal;
            try
            {
                lRetVal = eGRetVal.AllOk;
                int l_Value = int.Parse(f_Input);
                // The output is always 0 or 1, whatever integer was parsed.
                if (m_BoolProcessType)
                {
                    f_Output = l_Value == 0 ? (byte)0 : (byte)1;
                }
                else
                {
                    f_Output = l_Value == 1 ? (byte)1 : (byte)0;
                }
                switch (m_BoolErr)
                {
                    case eConvErrLevel.Error:
                        // Only values above 1 are reported. The output has already been set, so
                        // for example "2" gives DataValueOutOfRange together with an output of 1
                        // or 0, depending on the mode.
                        if (l_Value > 1)
                        {
                            lRetVal = eGRetVal.DataValueOutOfRange;
                        }
                        break;
                    case eConvErrLevel.Warning:
                        if (l_Value > 1)
                        {
                            lRetVal = eGRetVal.DataValueOutOfRangeWarning;
                        }
                        break;
                }
            }
            catch
            {
                // Text that cannot be parsed always gives 0. The error level only decides which
                // result code goes with it.
                f_Output = 0;
                switch (m_BoolErr)
                {
                    case eConvErrLevel.Error:
                        lRetVal = eGRetVal.InvalidInputDataType;
                        return lRetVal;
                    case eConvErrLevel.Warning:
                        lRetVal = eGRetVal.InvalidInputValueWarning;
                        return lRetVal;
                    case eConvErrLevel.None:
                        lRetVal = eGRetVal.AllOk;
                        return lRetVal;
                }
                // This is reached only for an error level outside the three named values.
                lRetVal = eGRetVal.InvalidValue;
                return lRetVal;
            }
            return lRetVal;
        } // public eGRetVal BoolStrToByte(string f_Input, out byte f_Output)

        /// <summary>
        /// Conversion without user interaction.
        /// </summary>
        /// <param name="f_InputNum">Null strings, parse errors and negative values return -1.</param>
        /// <returns>A non-negative integer that represents an identifier value, or -1.</returns>
        public static int GetID(string f_InputNum)
        {
            try
            {
                // A parse exception, a null input or an int overflow all end in the catch block
                // and give -1. A return of 0 is a valid identifier.
                int l_Value = int.Parse(f_InputNum);
                if (l_Value < 0)
                {
                    return -1;
                }
                return l_Value;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Conversion without user interaction.
        /// </summary>
        /// <param name="f_StrNum">Null string error are treated as zero.</param>
        /// <param name="f_Number">Conversion result. If there was an error and the f_ErrorLevel configuration as specified 
        /// in the constructor requires error resolution then f_Number = f_ErrorValue, or f_Number = f_Min or f_Number = f_Max,
        /// or a warning or other error is returned.</param>
        /// <param name="f_Min">If the value of f_Number after the conversion is less than f_Min then depending on other configuration the value 
        /// of f_Number is changed to f_Min or the f_ErrorValue and an error is returned. If f_Min or f_max are both zero no test will be done and 
        /// no error is returned.</param>
        /// <param name="f_Max">If the value of f_Number after the conversion is greater than f_Max then depending on other configuration the value 
        /// of f_Number is changed to f_Max or the f_ErrorValue and an error is returned. If f_Min or f_max are both zero no test will be done and 
        /// no error is returned.</param>
        /// <param name="f_ErrorValue">If the conversion fails or the number is out of range an error is returned and the number 
        /// is set to this value.</param>
        /// <param name="f_SetMinMax">Affects what happens when the value of f_Number is out of range. True sets the f_Number
        /// to f_Min or f_Max depending on whether the value is out of the lower or upper range, false sets the value of f_Number
        /// to f_ErrorValue. If the above variable f_ID_Err is set to warning an error value of IntValueOutOfRangeWarning is 
        /// returned. If the above variable f_ID_Err is set to none, an error value of AllOk is returned.</param>
        public eGRetVal StrToID(string f_StrNum, out int f_Number, int f_Min, int f_Max, int f_ErrorValue, bool f_SetMinMax)
        {
            // Null or empty input is reported before any parse, with an output of 0 rather than
            // f_ErrorValue.
            if (string.IsNullOrEmpty(f_StrNum))
            {
                f_Number = 0;
                return eGRetVal.InvalidInputZeroData;
            }
            eGRetVal lRetVal;
            try
            {
                lRetVal = eGRetVal.AllOk;
                f_Number = int.Parse(f_StrNum);
                // When both limits are zero, range checking is switched off, so any parsed int is
                // accepted.
                if (f_Min == 0 && f_Max == 0)
                {
                    return eGRetVal.AllOk;
                }
                // The lower limit is tested first. If f_Min is greater than f_Max, a value below
                // f_Min is clamped to f_Min and never tested against f_Max.
                if (f_Number < f_Min)
                {
                    lRetVal = eGRetVal.IntValueOutOfRange;
                    if (f_SetMinMax)
                    {
                        f_Number = f_Min;
                    }
                    else
                    {
                        f_Number = f_ErrorValue;
                    }
                }
                else if (f_Number > f_Max)
                {
                    lRetVal = eGRetVal.IntValueOutOfRange;
                    if (f_SetMinMax)
                    {
                        f_Number = f_Max;
                    }
                    else
                    {
                        f_Number = f_ErrorValue;
                    }
                }
                else
                {
                    return eGRetVal.AllOk;
                }
                // The clamped or error value chosen above is kept at every error level. Only the
                // return code depends on m_ID_Err.
                switch (m_ID_Err)
                {
                    case eConvErrLevel.Error:
                        lRetVal = eGRetVal.IntValueOutOfRange;
                        break;
                    case eConvErrLevel.Warning:
                        lRetVal = eGRetVal.IntValueOutOfRangeWarning;
                        break;
                    case eConvErrLevel.None:
                        lRetVal = eGRetVal.AllOk;
                        break;
                }
            }
            catch
            {
                // A value too large for int, or text that is not an integer, lands here and gives
                // f_ErrorValue.
                lRetVal = eGRetVal.InvalidInputDataType;
                f_Number = f_ErrorValue;
            }
            return lRetVal;
        } // public eGRetVal StrToID(string f_StrNum, out int f_Number, int f_Min, int f_Max, int f_ErrorValue, bool f_SetMinMax)

        /// <summary>
        /// Conversion without user interaction.
        /// </summary>
        /// <param name="f_StrNum">Null string error are treated as zero.</param>
        /// <param name="f_Number">Conversion result. If there was an error and the f_ErrorLevel configuration as specified 
        /// in the constructor requires error resolution then f_Number = f_ErrorValue, or f_Number = f_Min or f_Number = f_Max,
        /// or a warning or other error is returned.</param>
        /// <param name="f_Min">If the value of f_Number after the conversion is less than f_Min then depending on other configuration the value 
        /// of f_Number is changed to f_Min or the f_ErrorValue and an error is returned. If f_Min or f_max are both zero no test will be done and 
        /// no error is returned.</param>
        /// <param name="f_Max">If the value of f_Number after the conversion is greater than f_Max then depending on other configuration the value 
        /// of f_Number is changed to f_Max or the f_ErrorValue and an error is returned. If f_Min or f_max are both zero no test will be done and 
        /// no error is returned.</param>
        /// <param name="f_ErrorValue">If the conversion fails or the number is out of range an error is returned and the number 
        /// is set to this value.</param>
        /// <param name="f_SetMinMax">Affects what happens when the value of f_Number is out of range. True sets the f_Number
        /// to f_Min or f_Max depending on whether the value is out of the lower or upper range, false sets the value of f_Number
        /// to f_ErrorValue. If the above variable f_ID_Err is set to warning an error value of IntValueOutOfRangeWarning is 
        /// returned. If the above variable f_ID_Err is set to none, an error value of AllOk is returned.</param>
        public eGRetVal StrToID(string f_StrNum, out uint f_Number, uint f_Min, uint f_Max, uint f_ErrorValue, bool f_SetMinMax)
        {
            if (string.IsNullOrEmpty(f_StrNum))
            {
                f_Number = 0;
                return eGRetVal.InvalidInputZeroData;
            }
            eGRetVal lRetVal;
            try
            {
                // Here uint.Parse rejects a leading minus sign with more than zero digits, so "-5"
                // ends in the catch block. This is the main difference from the int overload.
                f_Number = uint.Parse(f_StrNum);
                if (f_Min == 0 && f_Max == 0)
                {
                    return eGRetVal.AllOk;
                }
                if (f_Number < f_Min)
                {
                    if (f_SetMinMax)
                    {
                        f_Number = f_Min;
                    }
                    else
                    {
                        f_Number = f_ErrorValue;
                    }
                }
                else if (f_Number > f_Max)
                {
                    if (f_SetMinMax)
                    {
                        f_Number = f_Max;
                    }
                    else
                    {
                        f_Number = f_ErrorValue;
                    }
                }
                else
                {
                    return eGRetVal.AllOk;
                }
                // As in the int overload, the clamped or error value chosen above is kept at every
                // error level. Only the return code depends on m_ID_Err.
                switch (m_ID_Err)
                {
                    case eConvErrLevel.Error:
                        lRetVal = eGRetVal.IntValueOutOfRange;
                        break;
                    case eConvErrLevel.Warning:
                        lRetVal = eGRetVal.IntValueOutOfRangeWarning;
                        break;
                    case eConvErrLevel.None:
                        lRetVal = eGRetVal.AllOk;
                        break;
                    default:
                        lRetVal = eGRetVal.IntValueOutOfRange;
                        break;
                }
            }
            catch
            {
                lRetVal = eGRetVal.InvalidInputDataType;
                f_Number = f_ErrorValue;
            }
            return lRetVal;
        }

        /// <summary>
        /// Analyses a string that contains non-time, non-language unique numeric characters.
        /// This includes account numbers and customer numbers. If the string contains period, comma or other digital
        /// separator characters this test will return an error.
        /// </summary>
        /// <returns>A value of InvalidInputDataType is returned if the string contains any 
        /// non-numeric characters.</returns>
        public static eGRetVal TestNumericCharacters(string f_InNumber)
        {
            // Null input throws. An empty string returns AllOk, because there is nothing to
            // reject.
            foreach (char l_InChar in f_InNumber)
            {
                // Signs, spaces and separators are all outside '0' to '9', so any of them gives
                // InvalidInputDataType.
                if (l_InChar < '0' || l_InChar > '9')
                {
                    return eGRetVal.InvalidInputDataType;
                }
            }
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Converts an internal number to a string that represents a number in a local format. 
        /// By default this is with the decimal separator set to '.', and the thousands separator set to '\0'.
        /// </summary>
        /// <param name="f_InternalNumber">A string that represents a number that uses the decimal separator '.'. 
        /// This method does not analyse the number in any way. 
        /// If the number string also contains a thousands separator this must also be represented by the character '.'.</param>
        /// <param name="f_DecimalSeparator">The required character that represents the decimal point. 
        /// If this is set to '.' no character replacement is done.</param>
        /// <param name="f_ThousandSeparator">The required character that represents the thousands separator. 
        /// If this is set to '\0' no character replacement is done.</param>
        /// <returns>The number converted to a string that represents a number in the specified local format.</returns>
        public static string ConvertFromInternalNumber(string f_InternalNumber, 
                                   char f_DecimalSeparator, char f_ThousandSeparator)
        {
            if (string.IsNullOrEmpty(f_InternalNumber))
            {
                return f_InternalNumber;
            }
            // With no thousands separator, only the decimal character needs to change, and every
            // '.' in the text is replaced.
            if (f_ThousandSeparator == '\0')
            {
                if (f_DecimalSeparator == '.')
                {
                    return f_InternalNumber;
                }
                else
                {
                    return f_InternalNumber.Replace('.', f_DecimalSeparator);
                }
            }

            StringBuilder l_Builder = new StringBuilder(f_InternalNumber);
            // Only the first '.' is treated as the decimal point. Digit groups are counted
            // leftwards from it, or from the end when there is no point.
            int l_Pos = f_InternalNumber.IndexOf('.');
            if (l_Pos < 0)
            {
                l_Pos = f_InternalNumber.Length;
            }
            else
            {
                l_Builder[l_Pos] = f_DecimalSeparator;
            }
            // A leading sign is skipped so that it is never counted as a digit. For example,
            // "-123" does not become "-,123".
            int l_Start = (f_InternalNumber[0] == '-' || f_InternalNumber[0] == '+') ? 1 : 0;
            // Worked example with ',' as decimal and '.' as thousands: "1234567.89" becomes
            // "1234567,89", then "1234.567,89", then "1.234.567,89". Inserting at l_Pos leaves all
            // the digits to its left at the same index.
            while(l_Pos > l_Start + 3)
            {
                l_Pos -= 3;
                l_Builder.Insert(l_Pos, f_ThousandSeparator);
            }
            return l_Builder.ToString();
        }

        /// <summary>
        /// Converts an external number to a string that represents a number in a internal format. 
        /// By default this is with the decimal separator set to '.', and the thousands separator set to '\0'.
        /// </summary>
        /// <param name="f_FormatNumber">A string that represents a number that uses the decimal separator '.'. 
        /// This method does not analyse the number in any way. The number string may also contain a thousands separator.</param>
        /// <param name="f_DecimalSeparator">The required character that represents the decimal point. 
        /// If this is set to '.' no character replacement is done.</param>
        /// <param name="f_ThousandSeparator">The required character that represents the thousands separator. 
        /// The thousands separator character will be removed.
        /// If this is set to '\0' no character replacement is done.</param>
        /// <returns>The number converted to a string that represents a number in the local format 
        /// that uses the decimal separator '.'.</returns>
        public static string ConvertToInternalNumber(string f_FormatNumber,
                                   char f_DecimalSeparator, char f_ThousandSeparator)
        {
            if (string.IsNullOrEmpty(f_FormatNumber))
            {
                return f_FormatNumber;
            }
            if (f_ThousandSeparator == '\0')
            {
                if (f_DecimalSeparator == '.')
                {
                    return f_FormatNumber;
                }
                else
                {
                    return f_FormatNumber.Replace(f_DecimalSeparator, '.');
                }
            }

            StringBuilder l_Builder = new StringBuilder(f_FormatNumber);
            int l_End;
            int l_Pos = f_FormatNumber.IndexOf(f_DecimalSeparator);
            // Without a decimal separator, the whole string is the integer part, so separators are
            // removed from every position.
            if (l_Pos < 0)
            {
                l_Pos = f_FormatNumber.Length;
            }
            else
            {
                l_Builder[l_Pos] = '.';
            }
            // The loop walks backwards, so removing a character never shifts a position that has
            // not been visited yet. Characters after the decimal point are left untouched. For
            // example, "1.234,5" with ',' as decimal and '.' as thousands becomes "1234.5".
            for (l_End = l_Pos - 1; l_End >= 0; l_End--)
            {
                if (l_Builder[l_End] == f_ThousandSeparator)
                {
                    l_Builder.Remove(l_End, 1);
                }
            }
            return l_Builder.ToString();
        }

        /// <summary>
        /// Converts an internal number to a string that represents a number in a local format. 
        /// By default this is with the decimal separator set to '.', and the thousands separator set to '\0'.
        /// </summary>
        /// <param name="f_InternalNumber">A string that represents a number that uses the decimal separator '.'. 
        /// This method does not analyse the number in any way. 
        /// If the number string also contains a thousands separator this must also be represented by the character '.'.</param>
        /// <returns>The number converted to a string that represents a number in the specified local format.</returns>
        public string ConvNumToUser(string f_InternalNumber)
        {
            return ConvertFromInternalNumber(f_InternalNumber, 
                                             m_UserInterfaceDecimalSeparator, 
                                             m_UserInterfaceThousandSeparator);
        }

        /// <summary>
        /// Converts an internal number to a string that represents a number in the equipment interface format. 
        /// This default for this format is the decimal separator set to '.', and the thousands separator set to '\0'.
        /// </summary>
        /// <param name="f_InternalNumber">A string that represents a number that uses the decimal separator '.'. 
        /// This method does not analyse the number in any way. 
        /// If the number string also contains a thousands separator this must also be represented by the character '.'.</param>
        /// <returns>The number converted to a string that represents a number in the equipment interface format.</returns>
        public string ConvNumToEcr(string f_InternalNumber)
        {
            // A thousands separator is never inserted for the equipment, even when one is
            // configured. That setting only affects numbers read from the equipment.
            return ConvertFromInternalNumber(f_InternalNumber, 
                                             m_EcrInterfaceDecimalSeparator, '\0');
        }

        /// <summary>
        /// Converts a string that represents a number received from the equipment in the equipment format, 
        /// to the internal format that has an '.' decimal separator and no thousands separator. 
        /// The default equipment format is the decimal separator set to '.', and the thousands separator set to '\0'.
        /// </summary>
        /// <param name="f_EcrNumber">A string that represents a number in the equipment format. 
        /// This method does not analyse the number in any way. The number string may also contain a thousands separator.</param>
        /// <returns>The number converted to a string that represents a number in the in the internal format that uses 
        /// a decimal separator set to '.'.</returns>
        public string ConvNumFromEcr(string f_EcrNumber)
        {
            return ConvertToInternalNumber(f_EcrNumber,
                                           m_EcrInterfaceDecimalSeparator, m_EcrInterfaceThousandSeparator);
        }

        /// <summary>
        /// Converts a decimal number to a string. This algorithm were the value is repeatedly '*10' and 'truncated' generates an
        /// exact string representation of the internal decimal value.
        /// </summary>
        /// <param name="f_Number">The value to convert to a string.</param>
        /// <returns>A string representation of the value.</returns>
        public string NumToStr(decimal f_Number)
        {
            // The value is made positive first, so the loop below only ever deals with a
            // non-negative fraction.
            StringBuilder l_Builder = new StringBuilder(30);
            if (f_Number < 0)
            {
                l_Builder.Append("-");
                f_Number = -f_Number;
            }
            decimal l_TruncNumber = decimal.Truncate(f_Number);
            decimal l_FractionNumber = f_Number - l_TruncNumber;
            // A truncated decimal has no fraction part, so this appends the whole number with no
            // decimal point and no grouping.
            l_Builder.Append(l_TruncNumber);
            if (l_FractionNumber > 0)
            {
                l_Builder.Append('.');
            }
            // This ends because a decimal has at most 28 fraction digits, and each pass moves one
            // digit into the integer part. Trailing zeros are dropped. For example, 1.50 gives
            // "1.5" (0.50 becomes 5.00, then 0), and 12.05 gives "12.05".
            while (l_FractionNumber > 0)
            {
                // Get the fractional value of the number.
                l_FractionNumber *= 10;

                // Always get the number as an integer to truncate value off.
                l_TruncNumber = decimal.Truncate(l_FractionNumber);

                // Keep the number with the value truncated off.
                l_FractionNumber -= l_TruncNumber;
                l_Builder.Append(l_TruncNumber);
            }
            return l_Builder.ToString();
        }

        /// <summary>
        /// Conversion without user interaction, supports numbers that have at most one decimal separator character 
        /// and no thousands separator characters.
        /// </summary>
        /// <param name="f_StrNum">The input string. This must only have a value with at most one period character (also known as the decimal separator.
        /// A parse error occurs if the string contains a comma or other characters that no supported by this method.</param>
        /// <param name="f_Number">If there is a conversion error this value is zero.</param>
        /// <returns>If the input string contained more than one period character or the number can't be parsed a value of InvalidInputDataType is returned.
        /// If the input string is null or empty a value of InvalidInputZeroData is returned.</returns>
        public static eGRetVal IntStrToDecNum(string f_StrNum, out decimal f_Number)
        {
            f_Number = 0;
            if (string.IsNullOrEmpty(f_StrNum))
            {
                return eGRetVal.InvalidInputZeroData;
            }
            // A split on '.' gives one part when there is no point, two parts for one point, and
            // more for several points. Anything beyond two parts is rejected.
            string[] l_Num = f_StrNum.Split('.');
            eGRetVal lRetVal;
            switch (l_Num.Length)
            {
                case 0:
                    return eGRetVal.InvalidInputZeroData;
                case 1:
                    // Only digits pass this check, so a sign is rejected. This method therefore
                    // never returns a negative number.
                    lRetVal = TestNumericCharacters(l_Num[0]);
                    if (lRetVal != eGRetVal.AllOk)
                    {
                        return lRetVal;
                    }
                    break;
                case 2:
                    lRetVal = TestNumericCharacters(l_Num[0]);
                    if (lRetVal != eGRetVal.AllOk)
                    {
                        return lRetVal;
                    }
                    lRetVal = TestNumericCharacters(l_Num[1]);
                    if (lRetVal != eGRetVal.AllOk)
                    {
                        return lRetVal;
                    }
                    break;
                default:
                    return eGRetVal.InvalidInputDataType;
            }
            try
            {
                // An empty integer part, as in ".5", makes decimal.Parse throw, giving
                // InvalidInputDataType. An empty fraction, as in "12.", is accepted and gives 12.
                f_Number = decimal.Parse(l_Num[0]);
                if (l_Num.Length == 1)
                {
                    return eGRetVal.AllOk;
                }
                // The fraction is built digit by digit with decimal arithmetic instead of a
                // culture-dependent parse. For example, "3.25" gives 3 + 2 × 0.1 + 5 × 0.01 =
                // 3.25.
                decimal l_Pow10 = new decimal(1, 0, 0, false, 1); // 1 with 1 decimal place (0.1)
                for (int l_i = 0; l_i < l_Num[1].Length; l_i++)
                {
                    byte l_Digit = (byte)(l_Num[1][l_i] - '0');
                    f_Number += l_Digit * l_Pow10;
                    l_Pow10 /= 10;
                }
                return eGRetVal.AllOk;
            }
            catch
            {
                return eGRetVal.InvalidInputDataType;
            }
        }

        /// <summary>
        /// Decodes a string that represents a number generated from the display. The display has configurable
        /// decimal and thousands separators, the returned value uses the internal decimal separator of a period.
        /// </summary>
        /// <param name="f_StrNum">Null strings return zero. The number string may contain a thousands separator.</param>
        /// <param name="f_Number">The conversion result. If the string the is null or empty the value is zero.
        /// If there is a conversion error and the configuration as specified when the instance was created requires 
        /// error resolution then f_Number is set to the parameter f_ErrorValue.</param>
        /// <param name="f_Min">If the conversion succeeds and the value of f_Number is less than f_Min then: 
        /// the result value returned depends on the configured error level,
        /// the result value of f_Number returned to the caller depends on bool f_SetMinMax, 
        /// if the configured error level is warning the error value DataValueOutOfRangeWarning is returned, 
        /// if the configured error level is none, AllOk is returned. 
        /// If the configuration requires and error resolution an error value of
        /// DataValueOutOfRange is returned.
        /// If f_Min == 0 and f_Max == 0 no test is done to ensure that f_Number is in that numeric range.</param>
        /// <param name="f_Max">As for f_Min.</param>
        /// <param name="f_ErrorValue">The value f_Number is set to if parsing the parameter f_StrNum generates an error.</param>
        /// <param name="f_SetMinMax">If the conversion succeeds and f_Number is either less than f_Min or greater than f_Max with 
        /// bool f_SetMinMax set to true f_Number is set to f_Min or f_Max, with f_SetMinMax set to false f_Number is set to f_ErrorValue.
        /// If the configured error level is warning the error value DataValueOutOfRangeWarning is returned, 
        /// if the configured error level is none, AllOk is returned, otherwise DataValueOutOfRange is returned.</param>
        /// <returns>An error if either the input string has a non-numeric error or if the number is out of range.</returns>
        public eGRetVal UserStrToNum(string f_StrNum, out decimal f_Number, decimal f_Min, decimal f_Max, 
                                     decimal f_ErrorValue, bool f_SetMinMax)
        {
            eGRetVal lRetVal;
            try
            {
                // The display separators are removed first, so the strict parse below only ever
                // sees '.' and digits.
                f_StrNum = ConvertToInternalNumber(f_StrNum, m_UserInterfaceDecimalSeparator, m_UserInterfaceThousandSeparator);
                lRetVal = IntStrToDecNum(f_StrNum, out f_Number);
                // Parse errors are returned as they are, with f_Number set to f_ErrorValue; empty
                // input stays 0. When both limits are zero, no range test is done.
                if (lRetVal != eGRetVal.AllOk && lRetVal != eGRetVal.InvalidInputZeroData)
                    f_Number = f_ErrorValue;
                if ((f_Min == 0 && f_Max == 0) || lRetVal != eGRetVal.AllOk)
                {
                    return lRetVal;
                }
                if (f_Number < f_Min)
                {
                    if (f_SetMinMax)
                    {
                        f_Number = f_Min;
                    }
                    else
                    {
                        f_Number = f_ErrorValue;
                    }
                }
                else if (f_Number > f_Max)
                {
                    if (f_SetMinMax)
                    {
                        f_Number = f_Max;
                    }
                    else
                    {
                        f_Number = f_ErrorValue;
                    }
                }
                else
                {
                    return eGRetVal.AllOk;
                }
                // The out-of-range result is chosen by the identifier error level, m_ID_Err.
                switch (m_ID_Err)
                {
                    case eConvErrLevel.Error:
                        lRetVal = eGRetVal.DataValueOutOfRange;
                        break;
                    case eConvErrLevel.Warning:
                        lRetVal = eGRetVal.DataValueOutOfRangeWarning;
                        break;
                    case eConvErrLevel.None:
                        lRetVal = eGRetVal.AllOk;
                        break;
                    default:
                        lRetVal = eGRetVal.DataValueOutOfRange;
                        break;
                }
            }
            catch
            {
                // This is reached only when an exception occurs, for example a null input reaching
                // the strict parse check.
                lRetVal = eGRetVal.InvalidInputDataType;
                f_Number = f_ErrorValue;
            }
            return lRetVal;
        } // public eGRetVal UserStrToNum(string f_StrNum, out decimal f_Number, decimal f_Min, decimal f_Max, 
          //                               decimal f_ErrorValue, bool f_SetMinMax)

        /// <summary>
        /// As UserStrToNum with f_SetMinMax false: a value out of range is set to f_ErrorValue.
        /// </summary>
        public eGRetVal UserStrToNum(string f_StrNum, out decimal f_Number, decimal f_Min, decimal f_Max, decimal f_ErrorValue)
        {
            return UserStrToNum(f_StrNum, out f_Number, f_Min, f_Max, f_ErrorValue, false);
        }

        /// <summary>
        /// Analyses a string that contains barcodes. It tests the valid length as well as if it has numeric only characters.
        /// </summary>
        public static eGRetVal TestBarcode(string f_BarCode, int f_MaxLen)
        {
            int lPos;
            // The loop leaves lPos equal to the length, so the length check below uses the full
            // barcode length. Any non-digit is reported before any length problem.
            for (lPos = 0; lPos < f_BarCode.Length; lPos++)
            {
                if (f_BarCode[lPos] < '0' || f_BarCode[lPos] > '9')
                {
                    return eGRetVal.InvalidInputDataType;
                }
            }
            // An empty barcode passes. A null barcode throws.
            if (lPos > f_MaxLen)
            {
                return eGRetVal.InvalidInputValueOutOfRange;
            }
            return eGRetVal.AllOk;
        }

    }
}
