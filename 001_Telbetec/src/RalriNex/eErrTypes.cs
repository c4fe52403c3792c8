/*
 * Public five-way result grade, numbered 0 to 4 in declaration order.
 */
namespace Telbetec.RalriNex
{
    [System.Runtime.InteropServices.GuidAttribute("8F6965AE-6C69-35A4-BCED-B269CF36E4EE")]
    public enum eErrTypes
    {
        AllOk,
        Warning,
        DataError,
        CriticalError,
        Unknown,
    }
}
