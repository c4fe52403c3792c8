/*
 * Converts bytes to strings and back, a whole array or a slice, and reports the outcome as
 * eGRetVal.
 */
namespace Telbetec.RalriNex
{
    interface ITextBinConvert
    {
        eGRetVal BinToStr(byte[] f_Input, int f_Start, int f_Len, out string f_Output);
        eGRetVal BinArrayToStr(byte[] f_Input, out string f_Output);
        eGRetVal StrToBinArray(string f_Input, out byte[] f_Output);
    }
}
