namespace Telbetec.RalriNex
{
    /// <summary>
    /// Conversion between numbers, strings and boolean values.
    /// </summary>
    internal interface IIOConvNumTxt
    {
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
    }
}
