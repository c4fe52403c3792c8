/*
 * Coarse register session states: 0 to 3 in sequence, with Abort and UnknownState set apart.
 */
namespace Telbetec.RalriNex
{
    enum eEcrState
    {
        NotConnected        = 0,
        Connected           = 1,
        TableOpen           = 2,
        ReceiptOpen         = 3,
        Abort               = 0xFF,
        UnknownState        = 0x100,
    }
}
