using System.Text;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Tools to convert text to base 16 numbers.
    /// </summary>
    internal static class CHexNum
    {
        // The table for the hex conversion to decimal.
        private const string DigitTable = "0123456789ABCDEF";

        /// <summary>
        /// Converts a hex character digit to a decimal number.
        /// </summary>
        /// <param name="f_HexChar">The input character, only '0' to '9', 'a' to 'f' and 'A' to 'F' are accepted.</param>
        /// <returns>If the input is out of range -1 is returned.</returns>
        public static sbyte HexToDec(char f_HexChar)
        {
            switch (f_HexChar)
            {
                case '0': return 0;
                case '1': return 1;
                case '2': return 2;
                case '3': return 3;
                case '4': return 4;
                case '5': return 5;
                case '6': return 6;
                case '7': return 7;
                case '8': return 8;
                case '9': return 9;
                case 'a':
                case 'A': return 10;
                case 'b':
                case 'B': return 11;
                case 'c':
                case 'C': return 12;
                case 'd':
                case 'D': return 13;
                case 'e':
                case 'E': return 14;
                case 'f':
                case 'F': return 15;
            }
            return -1;
        } // public static sbyte HexToDec(char f_HexChar)

        /// <summary>
        /// Decodes a hex number as a uint.
        /// </summary>
        /// <param name="f_HexNum">A string containing the hex number, without or with a '0x' as the first two characters.</param>
        /// <returns>InvalidValue if a character is not a hex digit, otherwise AllOk.</returns>
        public static eGRetVal HexToNum(string f_HexNum, out uint f_Number)
        {
            int lPos = 0;
            // The prefix is skipped only when digits follow it. "0x" on its own keeps the 'x',
            // which then gives InvalidValue.
            if (f_HexNum.Length > 2 && f_HexNum[0] == '0')
            {
                if (f_HexNum[1] == 'x' || f_HexNum[1] == 'X')
                {
                    lPos = 2;
                }
            }
            f_Number = 0;
            for (; lPos < f_HexNum.Length; lPos++)
            {
                // The multiply comes before each digit is added. For example, "1F" gives (0 × 16 +
                // 1) × 16 + 15 = 31.
                f_Number *= 16;
                sbyte lHexNum = HexToDec(f_HexNum[lPos]);
                if (lHexNum < 0)
                {
                    return eGRetVal.InvalidValue;
                }
                f_Number += (byte)lHexNum;
            }
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Generates a string representing the number in hexadecimal, with the string '0x' at the start
        /// </summary>
        public static string NumToHex(uint f_Number, byte f_DigitsCount)
        {
            StringBuilder lBuilder = new StringBuilder(18);
            // Two is added for the "0x" prefix, so the count is compared against the whole builder
            // length.
            f_DigitsCount += 2;
            
            lBuilder.Append("0x");
            do
            {
                // Each digit is inserted just after "0x", so digits produced from lowest to
                // highest end up in reading order. The do-while loop still writes "0" when the
                // number is 0.
                lBuilder.Insert(2, DigitTable[(int)(f_Number % 16)]);
                f_Number /= 16;
            } 
            while (f_Number > 0);

            // Pad with zeros after the '0x' at the start.
            while (f_DigitsCount > lBuilder.Length)
            {
                // For example, NumToHex(26, 4) gives "0x1A", which is then padded to "0x001A". A
                // count smaller than the digits needed never truncates.
                lBuilder.Insert(2, '0');
            }
            
            return lBuilder.ToString();
        }

        /// <summary>
        /// Converts a decimal number to a string hex representation.
        /// </summary>
        /// <param name="f_Number">The value to convert to s hex string.</param>
        /// <returns>A string specifying the hex number.</returns>
        public static string NumToHex(uint f_Number)
        {
            return NumToHex(f_Number, 0);
        }

        /// <summary>
        /// Gets the bytes from hex encoded string.
        /// </summary>
        public static byte[] DecodeHexArrayToBin(string f_Data)
        {
            // An odd length rounds up. The final lone digit fills the high half of the last byte.
            // For example, "ABC" gives { 0xAB, 0xC0 }.
            byte[] lOutputData = new byte[(f_Data.Length + 1) / 2];
            int lStrLen = f_Data.Length / 2;
            int lHexIdx = 0;
            int i = 0;
            for (; i < lStrLen; i++)
            {
                // A character that is not a hex digit counts as 0 in its half of the byte, rather
                // than stopping the decode.
                sbyte lValue = HexToDec(f_Data[lHexIdx++]);
                if (lValue >= 0)
                {
                    lOutputData[i] = (byte)((byte)lValue * 16);
                }
                else
                {
                    lOutputData[i] = 0;
                }
                lValue = HexToDec(f_Data[lHexIdx++]);
                if (lValue >= 0)
                {
                    lOutputData[i] |= (byte)lValue;
                }
            }
            // This is true only for an odd input length, where exactly one character remains after
            // the pairs.
            if (i + 1 == lOutputData.Length && lHexIdx + 1 == f_Data.Length)
            {
                sbyte lValue = HexToDec(f_Data[lHexIdx]);
                if (lValue >= 0)
                {
                    lOutputData[i] = (byte)((byte)lValue * 16);
                }
                else
                {
                    lOutputData[i] = 0;
                }
            }
            return lOutputData;
        }

        /// <summary>
        /// Encodes bytes as a string of hex digits.
        /// </summary>
        /// <returns>Null if f_InData is null.</returns>
        public static StringBuilder EncodeBinToHex(byte[] f_InData)
        {
            if (f_InData is null)
            {
                return null;
            }
            StringBuilder lSbuilder = new StringBuilder(f_InData.Length * 2);
            foreach (byte lInData in f_InData)
            {
                // The high four bits come first, matching the pair order read by
                // DecodeHexArrayToBin.
                lSbuilder.Append(DigitTable[lInData >> 4]);
                lSbuilder.Append(DigitTable[lInData & 0x0F]);
            }
            return lSbuilder;
        }
    }
}
