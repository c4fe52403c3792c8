/*
 * Internal two-member enum: NotSupported is 0 and Euro50reply is 1.
 */
namespace Telbetec.RalriNex
{
    enum eErrorList
    {
        NotSupported,
        Euro50reply,
    }
}
