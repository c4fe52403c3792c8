/*
 * Parses a dotted version string into a chain of levels. Each level holds its number, an optional
 * trailing letter suffix encoded as a number, and its lowercased text. VersionInfo builds the
 * chain by recursion through private child constructors. Comparison goes level by level: number
 * first, then the suffix, then the next level, optionally stopping at a given depth.
 * TextVersionInfo wraps a plain string with a single level and does not support ordering.
 */
using System;
using System.Collections.Generic;

namespace Telbetec.Utils
{
  // ========== VersionInfo ==========
  /// <summary>Informace o úrovních Verze - může jít o sktuttečnou verzi EHOSu, nebo o verzi EAN
  /// - malé verze jsou na další podúrovni (do maximální levelu, či zapisu obsahujícího jinou skupinu znaků</summary>
  internal sealed class VersionInfo : IVersionInfo, IVersionComparable<IVersionInfo>, IComparable<IVersionInfo>, IVersionComparable<string>, IComparable<string>
  {
    public VersionInfo(string versionStr, bool supportAlpha)
    {
      // An empty string is rejected the same way as null.
      if (string.IsNullOrEmpty(versionStr))
        throw new ArgumentNullException("versionStr");

      Parent = null;
      FullStr = versionStr;
      CurSubLevel = 0;
      AlphaSupport = supportAlpha;
      SetVersion(versionStr);
    }

    public VersionInfo(string versionStr)
    {
      if (string.IsNullOrEmpty(versionStr))
        throw new ArgumentNullException("versionStr");

      Parent = null;
      FullStr = versionStr;
      CurSubLevel = 0;
      AlphaSupport = false;
      SetVersion(versionStr);
    }

    /// <summary>
    /// A child shares the full original string and sits one level below its parent.
    /// </summary>
    private VersionInfo(IVersionInfo parent, string versionStr, bool supportAlpha)
    {
      Parent = parent;
      FullStr = parent.FullStr;
      CurSubLevel = parent.CurSubLevel + 1;
      AlphaSupport = supportAlpha;
      SetVersion(versionStr);
    }

    /// <summary>
    /// Each call splits off the first part and creates a child for the rest. The finally block sets
    /// SubLevelCnt even if parsing throws; for "1.2.3" the counts are 2, 1 and 0 from the top.
    /// </summary>
    private void SetVersion(string versionStr)
    {
      try
      {
        versionStr = SplitVerStr(versionStr);
        if (!string.IsNullOrEmpty(versionStr))
          SubVer = new VersionInfo(this, versionStr, AlphaSupport);
      }
      finally
      {
        if (SubVer == null)
          SubLevelCnt = 0;
        else
          SubLevelCnt = SubVer.SubLevelCnt + 1;
      }
    }

    private const string VerSeparator = ".";
    private string SplitVerStr(string versionStr)
    {
      // Searches for only the first separator character, then removes the whole separator.
      int pos = versionStr.IndexOf(VerSeparator[0]);
      if (pos < 0)
      {
        SetCurVersion(versionStr);
        return null;
      }
      else
      {        // jsou dalsi verze - rozdelime jen tuto jednou
        SetCurVersion(versionStr.Substring(0, pos));
        // "1.2.3" keeps "1" here and passes on "2.3"; a trailing "1." passes on "", so no child is
        // made.
        return versionStr.Remove(0, pos + VerSeparator.Length);
      }
    }

    private void SetCurVersion(string curVerInfo)
    {
      int len = curVerInfo.Length;
      if (AlphaSupport)
      {
        // Walks back over trailing ASCII letters to find where the digits end. For "12b" the loop
        // stops at '2' with len 1, and len++ gives 2, so the number is "12" and the suffix "b".
        while (len > 0)
        {
          len--;
          char actChar = curVerInfo[len];
          if ((actChar < 'A') || ((actChar > 'z') || ((actChar > 'Z') && (actChar < 'a'))))
            break;
        }
        len++;
      }
      // Without alpha support len stays at the full length, so the suffix is empty (0) and the
      // whole part must be an integer.
      CurAlpha = GetAlphaVer(curVerInfo.Remove(0, len));
      CurNum = int.Parse(curVerInfo.Substring(0, len));
      CurrStr = curVerInfo.ToLower();
    }

    private int GetAlphaVer(string characterVersion)
    {
      if (string.IsNullOrEmpty(characterVersion))
        return 0;
      characterVersion = characterVersion.ToLower();
      int retVal = 0;
      foreach (char actChar in characterVersion)
      {
        // Base-30 letter value with 'a' = 1: "b" gives 2 and "ab" gives 1*30 + 2 = 32, so a longer
        // suffix ranks above "z" (26). Any non-letter throws.
        retVal = retVal * 30;
        if ((actChar < 'a') || (actChar > 'z'))
          throw new ArgumentException(characterVersion);
        retVal += actChar - 'a' + 1;
      }
      return retVal;
    }

    //==== implementace ToString, Equals, GetHashCode pro Debugování ====
    public override string ToString()
    {
      return ToString(-1, VerSeparator);
    }

    /// <summary>
    /// Compares the ToString texts, which are lowercased and include parent parts for sub-levels,
    /// so "1.2A" equals "1.2a".
    /// </summary>
    public override bool Equals(object obj)
    {
      IVersionInfo otherVers = obj as IVersionInfo;
      if (otherVers == null)
        return false;

      return ToString() == otherVers.ToString();
    }

    public override int GetHashCode()
    {
      return ToString().GetHashCode();
    }

    //==== implementace interface IVersionInfo ====
    public bool AlphaSupport { get; private set; }
    public string CurrStr { get; private set; }
    public string FullStr { get; private set; }
    public IVersionInfo Parent { get; private set; }
    public IVersionInfo SubVer { get; private set; }
    /// <summary>
    /// Walks i levels down from this one; returns null if the chain is shorter, and this level's
    /// text when i is 0 or less.
    /// </summary>
    public string this[int i]
    {
      get
      {
        IVersionInfo actVer = this;
        while (i > 0)
        {
          if (actVer.SubVer == null)
            return null;
          else
            actVer = actVer.SubVer;
          i--;
        }
        return actVer.CurrStr;
      }
    }
    public int CurNum { get; private set; }
    public int CurAlpha { get; private set; }
    public int CurSubLevel { get; private set; }
    public int SubLevelCnt { get; private set; }
    public string ToString(int toSubLevel)
    {
      return ToString(toSubLevel, VerSeparator);
    }

    /// <summary>
    /// A top-level version returns the original string unchanged, ignoring the requested separator.
    /// </summary>
    public string ToString(string levelSeparator)
    {
      if (Parent == null)
        return FullStr;
      return ToString(-1, levelSeparator);
    }

    /// <summary>
    /// A negative toSubLevel shows the parents in parentheses, so the "2" node of "1.2.3" gives
    /// "(1).2.3". Otherwise parents are left out and output stops at that depth, so the root with
    /// toSubLevel 1 gives "1.2".
    /// </summary>
    public string ToString(int toSubLevel, string levelSeparator)
    {
      string retStr = null;
      IVersionInfo actVer = Parent;
      if (toSubLevel < 0)
      {
        while (actVer != null)
        {
          if (retStr == null)
            retStr = actVer.CurrStr;
          else
            retStr = actVer.CurrStr + levelSeparator + retStr;
          actVer = actVer.Parent;
        }
        if (retStr != null)
          retStr = "(" + retStr + ")";
      }
      actVer = this;
      while (actVer != null)
      {
        if (retStr == null)
          retStr = actVer.CurrStr;
        else
          retStr = retStr + levelSeparator + actVer.CurrStr;
        if ((toSubLevel >= 0) && (actVer.CurSubLevel >= toSubLevel))
          break;
        actVer = actVer.SubVer;
      }
      return retStr;
    }

    //=== implementace IVersionComparable ===
    public int CompareTo(IVersionInfo other)
    {
      return CompareTo(other, -1);
    }

    public int CompareTo(string other)
    {
      if (other == null)
        throw new ArgumentNullException("other");

      // The string is always parsed with letter suffixes enabled.
      return CompareTo(new VersionInfo(other, true), -1);
    }

    public int CompareTo(IVersionInfo other, int toSublevel)
    {
      if (other == null)
        throw new ArgumentNullException("other");

      // Numbers are compared first, so "1.10" ranks above "1.9"; suffixes count when either side
      // supports them.
      int retVal = CurNum - other.CurNum;
      if (retVal != 0)
        return retVal;
      if (this.AlphaSupport || other.AlphaSupport)
      {
        retVal = CurAlpha - other.CurAlpha;
        if (retVal != 0)
          return retVal;
      }
      // Stops after the given level, so "1.2.3" and "1.2.4" compare equal up to level 1.
      if ((toSublevel >= 0) && (CurSubLevel >= toSublevel))
        return 0;

      if ((SubVer != null) && (other.SubVer != null))
        return SubVer.CompareTo(other.SubVer, toSublevel);

      if ((SubVer == null) && (other.SubVer == null))
        return 0;
      // With all common levels equal, the shorter version sorts first: "1.2" ranks below "1.2.0".
      if (SubVer == null)
        return -1;
      else
        return 1;
    }

    public bool Equals(IVersionInfo other, int toSublevel)
    {
      return (CompareTo(other, toSublevel) == 0);
    }

    public int CompareTo(string other, int toSublevel)
    {
      if (other == null)
        throw new ArgumentNullException("other");

      return CompareTo(new VersionInfo(other, true), toSublevel);
    }

    public bool Equals(string other, int toSublevel)
    {
      return (CompareTo(other, toSublevel) == 0);
    }
  }

  /// <summary>Textová informace o verzi - bez členění na úrovně a bez možnosti porovnání</summary>
  internal sealed class TextVersionInfo : IVersionInfo, IVersionComparable<IVersionInfo>, IComparable<IVersionInfo>, IVersionComparable<string>, IComparable<string>
  {
    /// <summary>
    /// Keeps the text as given, with no parsing or validation.
    /// </summary>
    public TextVersionInfo(string versionStr)
    {
      FullStr = versionStr;
    }
    //==== implementace ToString, Equals, GetHashCode pro Debugování ====
    public override string ToString()
    {
      return "Ver: " + FullStr;
    }

    /// <summary>
    /// Equal only to another TextVersionInfo with the same text.
    /// </summary>
    public override bool Equals(object obj)
    {
      TextVersionInfo otherVers = obj as TextVersionInfo;
      if (otherVers == null)
        return false;

      return this.ToString() == otherVers.ToString();
    }

    public override int GetHashCode()
    {
      return ToString().GetHashCode();
    }

    //==== implementace interface IVersionInfo ====
    public bool AlphaSupport
    {
      get
      {
        return true;
      }
    }
    public string CurrStr
    {
      get
      {
        return FullStr;
      }
    }
    public string FullStr { get; private set; }
    public IVersionInfo Parent
    {
      get
      {
        return null;
      }
    }
    public IVersionInfo SubVer
    {
      get
      {
        return null;
      }
    }
    public string this[int i]
    {
      get
      {
        if (i > 0)
          return null;
        return FullStr;
      }
    }
    public int CurNum
    {
      get
      {
        return 0;
      }
    }
    public int CurAlpha
    {
      get
      {
        return 0;
      }
    }
    public int CurSubLevel
    {
      get
      {
        return 0;
      }
    }
    public int SubLevelCnt
    {
      get
      {
        return 0;
      }
    }
    public string ToString(int toSubLevel)
    {
      return FullStr;
    }

    public string ToString(string levelSeparator)
    {
      // Replaces every '.' with the separator; there are no levels to cut at.
      return FullStr.Replace(".", levelSeparator);
    }

    public string ToString(int toSubLevel, string levelSeparator)
    {
      return FullStr.Replace(".", levelSeparator);
    }

    /// <summary>
    /// Ordering is not supported, and the Equals overloads always return false, even for identical
    /// text.
    /// </summary>
    public int CompareTo(IVersionInfo other, int toSublevel)
    {
      throw new NotSupportedException();
    }

    public bool Equals(IVersionInfo other, int toSublevel)
    {
      return false;
    }

    public int CompareTo(IVersionInfo other)
    {
      throw new NotSupportedException();
    }

    public int CompareTo(string other, int toSublevel)
    {
      throw new NotSupportedException();
    }

    public bool Equals(string other, int toSublevel)
    {
      return false;
    }

    public int CompareTo(string other)
    {
      throw new NotSupportedException();
    }
  }

}
