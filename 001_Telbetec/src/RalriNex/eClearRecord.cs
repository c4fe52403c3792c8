/*
 * Public modes for clearing records. The members have no explicit numbers, so they take 0 to 6 in
 * declaration order, and reordering them changes their values.
 */
namespace Telbetec.RalriNex
{
    [System.Runtime.InteropServices.GuidAttribute("00CA3681-47D1-3A46-8D55-6BD41DC7EE04")]
    public enum eClearRecord : int
    {
        StandardMode,
        PrefferImmediately,
        OrderImmediately,
        PrefferDelayed,
        StartRequest,
        StartOrder,
        DeleteItemsToClearList,
    }
}
