/*
 * Multi-level version number, comparable with other versions or strings down to a chosen depth.
 * Each level links to its Parent and SubVer and exposes its number, alpha part and text. The
 * ToString overloads render levels up to a depth with a chosen separator.
 */
namespace Telbetec.Utils
{
    interface IVersionInfo : IVersionComparable<IVersionInfo>, IVersionComparable<string>
    {
        bool AlphaSupport { get; }
        string CurrStr { get; }  
        string FullStr { get; }
        IVersionInfo Parent { get; }
        IVersionInfo SubVer { get; }
        string this[int i] {get;}
        int CurNum { get;}
        int CurAlpha { get;}
        int CurSubLevel { get;}
        int SubLevelCnt { get; }
        string ToString(int toSubLevel);
        string ToString(int toSubLevel, string levelSeparator);
        string ToString(string levelSeparator);
    }
}
