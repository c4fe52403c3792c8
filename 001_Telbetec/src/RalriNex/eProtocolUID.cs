/*
 * Internal protocol identifiers. Zero marks NotSupported, the enum default, and Euro50 is 327.
 */
namespace Telbetec.RalriNex
{
    enum eProtocolUID : int
    {
        NotSupported    = 0,
        Euro50          = 327,
    }
}
