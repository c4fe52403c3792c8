/*
 * Internal identifiers that tell warning texts from error texts, with fixed numeric values.
 */
namespace Telbetec.RalriNex
{
    enum eInternalTexts 
    {
        Warning = 0x3215601,
        Error = 0x3215602
    }
}
