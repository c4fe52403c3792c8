/*
 * Converts between strings and byte arrays with a .NET Encoding chosen by name. The public
 * constructor must set a valid encoding, which every later conversion uses; in single-byte
 * encodings characters that cannot be represented are written as a space.
 */
using System;
using Telbetec.Utils;
using System.Text;

namespace Telbetec.RalriNex
{
    internal sealed class CTextBinConvertE50 : ITextBinConvert
    {
        /// <summary>
        /// Byte written in place of characters the encoding cannot map; fixed to a space by the
        /// constructor.
        /// </summary>
        private Char m_InvalidCharacter;
        private Encoding m_SystemEncoding;

        //--------------------------------------------------
        //--------------------------------------------------
        //--------------------------------------------------
        private CTextBinConvertE50()
        { }
        //--------------------------------------------------
        //--------------------------------------------------
        //--------------------------------------------------
        public CTextBinConvertE50(String f_ECR_Encoding)
        {
            // SetEncoding throws for an unknown name, so construction fails instead of leaving an
            // object without an encoding.
            SetEncoding(f_ECR_Encoding);
            m_InvalidCharacter = ' ';
        }
        //--------------------------------------------------
        //-------------------------------------------------
        //-------------------------------------------------
        public eGRetVal BinToStr(Byte[] f_Input, Int32 f_Start, Int32 f_Len, out String f_Output)
        {
            f_Output = null;
            // A length running past the array is shortened to what remains, e.g. 10 bytes, start
            // 8, length 5 gives 2 bytes. A start beyond the array makes the length negative,
            // GetString throws, and UnknownError is returned.
            if ((f_Start < 0) || (f_Len <= 0) || (f_Input == null))
                return eGRetVal.IntReqValueOutOfRange;

            if (f_Input.Length < (f_Start + f_Len))
                f_Len = f_Input.Length - f_Start;
            try
            {
                f_Output = m_SystemEncoding.GetString(f_Input, f_Start, f_Len);
                return eGRetVal.AllOk;
            }
            catch
            {
                return eGRetVal.UnknownError;
            }
        }
        //--------------------------------------------------
        public eGRetVal BinArrayToStr(Byte[] f_Input, out String f_Output)
        {
            f_Output = null;
            if (f_Input == null)
                return eGRetVal.InvalidInputZeroData;

            if (m_SystemEncoding == null)
                return eGRetVal.InvalidCallOrder;

            try
            {
                f_Output = m_SystemEncoding.GetString(f_Input);
                return eGRetVal.AllOk;
            }
            catch
            {
                return eGRetVal.UnknownError;
            }
        }
        //--------------------------------------------------
        public eGRetVal SetEncoding(String f_Encoding)
        {
            try
            {
                // Encoding.GetEncoding throws for unknown names; that and a null result both end
                // in InvalidDataException, so this never returns a failure code.
                m_SystemEncoding = Encoding.GetEncoding(f_Encoding);
                if (m_SystemEncoding != null)
                    return eGRetVal.AllOk;
            }
            catch
            {
            }
            throw new System.IO.InvalidDataException();
        }
        //--------------------------------------------------
        public eGRetVal StrToBinArray(String f_Input, out Byte[] f_Output)
        {
            f_Output = null;
            if (m_SystemEncoding == null)
                return eGRetVal.NotSupportedForCurrentSettings;

            try
            {
                // A null input makes GetBytes throw, which is reported as UnknownError.
                f_Output = m_SystemEncoding.GetBytes(f_Input);
                // Encoding replaces characters it cannot map with '?', and those are swapped for
                // the invalid character. This compares byte i with character i, so it is done only
                // for single-byte encodings.
                if (m_SystemEncoding.IsSingleByte)
                    for (Int32 i = 0; i < f_Output.Length; i++)
                        if ((f_Output[i] == '?') && (f_Input[i] != '?'))
                            f_Output[i] = (Byte) m_InvalidCharacter;

                return eGRetVal.AllOk;
            }
            catch
            {
                return eGRetVal.UnknownError;
            }
        }
    }
}
