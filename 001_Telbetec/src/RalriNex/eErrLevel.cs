/*
 * Public severity grades running from AllOk through warnings, data and send errors to critical and
 * unknown outcomes. Their implicit values follow declaration order from zero.
 */
namespace Telbetec.RalriNex
{
    [System.Runtime.InteropServices.GuidAttribute("C8F8C1C2-E079-3F85-AA08-42D9CADB8FFD")]
    public enum eErrLevel
    {
        AllOk,
        Warning_DataChange,
        Warning_NotSupported,
        NoData,
        Warning_NotFullSupport,
        DataError,
        ErrorSend,
        CrititalError,
        UnknownError,
        UnknownWarning,
        UnknownExeption
    }
}
