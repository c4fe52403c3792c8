using System;
using System.Text;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Basic string conversion functions.
    /// </summary>
    internal static class CTextConvert
    {
        /// <summary>
        /// Returns true if the string contains any non-printable characters, that is any character less than ' ' (space).
        /// </summary>
        public static bool IsInvalidCharacter(string f_InputString)
        {
            // Null input throws. Only control characters below space are flagged. DEL and
            // non-ASCII characters are not.
            foreach (char lChar in f_InputString)
            {
                if (lChar < ' ')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Generates a string that can be sent as a HTML string.
        /// </summary>
        public static string TextToHtml(string f_InputText)
        {
            StringBuilder lHtmlText = new StringBuilder(f_InputText);
            // '&' must be replaced first, so that the '&' in every entity added below is not
            // escaped a second time.
            lHtmlText.Replace("&", "&amp;");
            // Only the second space of each pair becomes &nbsp;, which keeps runs of spaces
            // visible. Three spaces give " &nbsp; ", because matches do not overlap.
            lHtmlText.Replace("  ", " &nbsp;"); // Must come after replacing '&'.
            lHtmlText.Replace("<", "&lt;");
            lHtmlText.Replace(">", "&gt;");
            lHtmlText.Replace("\"", "&quot;");
            lHtmlText.Replace("£", "&pound;");
            lHtmlText.Replace("¥", "&yen;");
            lHtmlText.Replace("€", "&euro;");
            lHtmlText.Replace("§", "&sect;");
            lHtmlText.Replace("©", "&copy;");
            lHtmlText.Replace("®", "&reg;");
            lHtmlText.Replace("'", "&apos;");
            return lHtmlText.ToString();
        }

        /// <summary>
        /// Safe function that simply checks if any character is not a lower case alpha character. The 
        /// slower Regex functions can be used where more complex string analysis has to be undertaken.
        /// </summary>
        /// <param name="f_bEmptyStringReturn">Defines the required error result if the Text parameter is null or empty.</param>
        /// <returns>True if all the characters in the string are lower case rules. If the string is empty or null the value of 
        /// f_bEmptyStringReturn is returned.</returns>
        public static bool IsAlphaLowStr(string f_Text, bool f_bEmptyStringReturn)
        {
            if (string.IsNullOrEmpty(f_Text))
            {
                return f_bEmptyStringReturn;
            }
            foreach (char lChar in f_Text)
            {
                // Only ASCII 'a' to 'z' count. Accented lower case letters return false.
                if (lChar < 'a' || lChar > 'z')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Safe function that simply checks if any character is not a upper case alpha character. The 
        /// slower Regex functions can be used where more complex string analysis has to be undertaken.
        /// </summary>
        /// <param name="f_bEmptyStringReturn">Defines the required error result if the Text parameter is null or empty.</param>
        /// <returns>True if all the characters in the string are upper case rules. If the string is empty or null the value of 
        /// f_bEmptyStringReturn is returned.</returns>
        public static bool IsAlphaUpStr(string f_Text, bool f_bEmptyStringReturn)
        {
            if (string.IsNullOrEmpty(f_Text))
            {
                return f_bEmptyStringReturn;
            }
            foreach (char lChar in f_Text)
            {
                if (lChar < 'A' || lChar > 'Z')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Changes a string using substitution rules and length restrictions.
        /// </summary>
        /// <param name="f_InputText">The input string to process.</param>
        /// <param name="f_SubstituteRules">A series of string that represent substitution rules.
        /// Each pair of rule consists of an either null or zero length string (the rule is ignored), or 
        /// a string that consists of two substrings separated by equals signs. If the two 
        /// substrings that match the input string are identical (ignore case), the input string is replaced with
        /// the second substring. If the second substring is null then the input string is not changed.</param>
        /// <param name="f_LeftToRight">Defines if the rule is to be matched left to right (the true value) or right to left (the false value).
        /// This rule only applies if case insensitive rule is to be applied. Any case sensitive rule requires an exact match only 
        /// and this bool value is ignored.</param>
        /// <param name="f_MaxLen">The maximum length of the string on return. The string is not truncated if
        /// one of the rules matched.</param>
        /// <returns>The sting after it is processed with the rules, if null or zero length return the zero length string.</returns>
        public static string Substitue(string f_InputText, string[] f_SubstituteRules, bool f_LeftToRight, int f_MaxLen)
        {
            string lOutputText;
            Substitue(f_InputText, f_SubstituteRules, f_LeftToRight, f_MaxLen, out lOutputText);
            return lOutputText;
        } // public static string Substitue(string f_InputText, string[] f_SubstituteRules, bool f_LeftToRight, int f_MaxLen)

        /// <summary>
        /// As above, with no length restriction.
        /// </summary>
        public static string Substitue(string f_InputText, string[] f_SubstituteRules, bool f_LeftToRight)
        {
            return Substitue(f_InputText, f_SubstituteRules, f_LeftToRight, int.MaxValue);
        }

        /// <summary>
        /// Changes a string using substitution rules and length restrictions.
        /// </summary>
        /// <param name="f_InputText">The input string to process.</param>
        /// <param name="f_SubstituteRules">A series of string that represent substitution rules.
        /// Each pair of rule consists of an either null or zero length string (the rule is ignored), or 
        /// a string that consists of two substrings separated by equals signs. If the two 
        /// substrings that match the input string are identical (ignore case), the input string is replaced with
        /// the second substring. If the second substring is null then the input string is not changed.</param>
        /// <param name="f_LeftToRight">Defines if the rule is to be matched left to right (the true value) or right to left (the false value).
        /// This rule only applies if case insensitive rule is to be applied. Any case sensitive rule requires an exact match only 
        /// and this bool value is ignored.</param>
        /// <param name="f_MaxLen">The maximum length of the string on return. The string is not truncated if
        /// one of the rules matched.</param>
        /// <param name="f_OutputText">The Sting after it is processed with the rules, if null or zero length return the zero length string.</param>
        /// <returns>True if one of the rules matched, false if the input and output string are identical if the rules do not match..</returns>
        public static bool Substitue(string f_InputText, string[] f_SubstituteRules, bool f_LeftToRight, int f_MaxLen, out string f_OutputText)
        {
            if (f_InputText is null)
            {
                // Null input gives null output, not an empty string.
                f_OutputText = f_InputText;
                return false;
            }

            if (!(f_SubstituteRules is null))
            {
                bool lUseCaseSensitive = false;
                int lRuleCompPos;
                int lOuputPos;
                // Each rule is "x=y". Left to right matches the input against x and returns y.
                // Right to left matches against y and returns x.
                if (f_LeftToRight)
                {
                    lRuleCompPos = 0;
                    lOuputPos = 1;
                }
                else
                {
                    lRuleCompPos = 1;
                    lOuputPos = 0;
                }
                // The first matching rule wins, so rule order matters when inputs overlap.
                foreach (string lRule in f_SubstituteRules)
                {
                    if (!string.IsNullOrEmpty(lRule))
                    {
                        string[] lSubRules = lRule.Split('=');
                        // A rule with no '=' or with more than one '=' is skipped silently.
                        if (lSubRules.Length == 2)
                        {
                            if (lUseCaseSensitive)
                            {
                                if (f_InputText == lSubRules[lRuleCompPos])
                                {
                                    f_OutputText = lSubRules[lOuputPos];
                                    return true;
                                }
                            }
                            else
                            {
                                // Matching ignores case, but the replacement is returned exactly
                                // as it is written in the rule.
                                if (f_InputText.Equals(lSubRules[lRuleCompPos], StringComparison.OrdinalIgnoreCase))
                                {
                                    f_OutputText = lSubRules[lOuputPos];
                                    return true;
                                }
                            }
                        } // if (lSubRules.Length == 2)
                    } // if (!string.IsNullOrEmpty(lRule))
                } // foreach (string lRule in f_SubstituteRules)
            } // if (f_SubstituteRules != null)

            // No rules, just return the text restricted by f_MaxLen if required.
            if (f_MaxLen < f_InputText.Length)
            {
                f_OutputText = f_InputText.Substring(0, f_MaxLen);
            }
            else
            {
                f_OutputText = f_InputText;
            }
            return false;
        } // public static bool Substitue(string f_InputText, string[] f_SubstituteRules, bool f_LeftToRight, int f_MaxLen, out string f_OutputText)

        /// <summary>
        /// Checks to see if an IPv4 address is formatted correctly.
        /// </summary>
        public static bool IsValidIPv4(string f_IPv4address)
        {
            return !(SplitIPv4(f_IPv4address) is null);
        }

        /// <summary>
        /// Splits an IPv4 address and returns as an array of bytes.
        /// </summary>
        /// <param name="f_IPv4address">The string representing an IPv4 in address format.</param>
        /// <returns>A byte array, null if f_IPv4address is invalid.</returns>
        public static byte[] SplitIPv4(string f_IPv4address)
        {
            if (string.IsNullOrEmpty(f_IPv4address))
            {
                return null;
            }
            // Exactly four dotted parts are required, so "1.2.3" and "1.2.3.4.5" both give null.
            string[] lIP4Values = f_IPv4address.Split('.');
            if (lIP4Values.Length != 4)
            {
                return null;
            }
            byte[] lOutputByte = new byte[4];
            try
            {
                // Here byte.Parse rejects values above 255 and negatives by throwing, which is how
                // each part's range is enforced.
                lOutputByte[0] = byte.Parse(lIP4Values[0]);
                lOutputByte[1] = byte.Parse(lIP4Values[1]);
                lOutputByte[2] = byte.Parse(lIP4Values[2]);
                lOutputByte[3] = byte.Parse(lIP4Values[3]);
                return lOutputByte;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Return a string representing the IP number.
        /// </summary>
        public static string GetIPv4str(string f_IPv4)
        {
            return GetIPv4str(SplitIPv4(f_IPv4));
        }

        /// <summary>
        /// Returns a string representing the IP number.
        /// </summary>
        public static string GetIPv4str(byte[] f_IPv4)
        {
            // Exactly four bytes are required, so the text always has four parts. Invalid text
            // passed to the string overload becomes null here.
            if (f_IPv4 is null ||f_IPv4.Length != 4)
            {
                return null;
            }
            StringBuilder lSBuilder = new StringBuilder(15);
            lSBuilder.Append(f_IPv4[0]);
            lSBuilder.Append('.');
            lSBuilder.Append(f_IPv4[1]);
            lSBuilder.Append('.');
            lSBuilder.Append(f_IPv4[2]);
            lSBuilder.Append('.');
            lSBuilder.Append(f_IPv4[3]);
            return lSBuilder.ToString();
        }
    }
} // namespace Telbetec.RalriNex
