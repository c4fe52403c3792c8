/*
 * Stores extra text against an eGRetVal code, and GetErrorAddInfo passes it back through an out
 * parameter.
 */
namespace Telbetec.RalriNex
{
    interface IErrorLoging
    {
        void SetError(eGRetVal f_ErrorNumber, params string[] f_AdditionalInfo);
        bool GetErrorAddInfo(eGRetVal f_ErrorNumber, out string f_AdditionalInfo);
    }
}
