/*
 * Public numeric identifiers of register models, with a fixed COM GUID. Zero is NotSupported,
 * which is also the enum's default value.
 */
namespace Telbetec.RalriNex
{
    [System.Runtime.InteropServices.GuidAttribute("F2CABBC0-93C6-3B70-BD66-46F0AC77C8E2")]
    public enum eCashRegisterUID : int
    {
        NotSupported    = 0,

        Euro50T         = 329, Euro50TE = 330,
        Euro50TX        = 331, Euro50FP = 332,
        Euro150T        = 361, Euro150TE = 362,
        Euro150TX       = 363, Euro150FP = 364,
    }
}
