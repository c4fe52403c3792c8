/*
 * Two header-item converters between stored values and user text. CProgKeyNumber turns stored key
 * codes into key names such as a prefix plus a number, and back again. It uses a substitution list
 * and key ranges read from a table property. Its CConvertKey helper caches the last converter it
 * built, keyed by data file and definition name. CStockOperation reads a stock value that has an
 * optional sign prefix or operation suffix. It keeps the chosen operation, passes only the number
 * to the numeric base class, and puts the sign or suffix back on output. Both types wrap user
 * output in the string separator when one is set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Telbetec.RalriNex
{
  #region =============== DataConvertClasses ===============

  #region ===== ReadOnlyClasses =====

  /// <summary>Zobrazení čísla key s konvertovanou hodnotou - jen pro čtení pro RAPORTy (např první sazba DPH, apd)</summary>
  [System.Diagnostics.DebuggerDisplay("Prog. Key Number{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue}{DispFixFlg, nq}")]
  internal sealed class CProgKeyNumber : CDataHeadItem
  {
    /// <summary>
    /// The separator is only added around output; it is not stripped from input.
    /// </summary>
    private string m_StringSeparator = null;
    private CConvertKey m_KeyDef = null;

    public CProgKeyNumber(string f_StringSeparator, string f_CfgString, CTableInfo f_TableInfo)
    {
      m_StringSeparator = f_StringSeparator;

      string defName;
      // The "KeyDef" option names the table property that holds the substitution and key-range
      // definition.
      eGRetVal retVal = CTableInfo.SplitDataCfg(f_CfgString, "KeyDef", out defName);
      if (retVal == eGRetVal.AllOk)
        m_KeyDef = CConvertKey.Create(defName, f_TableInfo);
    }

    public override eGRetVal SetDataFromUser(string f_UserValue)
    {
      // Checks run in order: read-only, invalid characters, then conversion.
      if (ReadOnly) return SetErrorReadOnly();

      if (CTextConvert.IsInvalidCharacter(f_UserValue))
        return SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

      // Clears any earlier detailed message before the new conversion attempt.
      m_AdvancedErrorMessage = null;
      if (m_KeyDef.ToInternalForm(f_UserValue, out m_DataValue))
        return eGRetVal.AllOk;
      else
        return SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);
    }

    public override string GetDataForUser()
    {
      string externalValue;
      // The success flag is ignored; on failure the converter hands back the stored value
      // unchanged, so the raw code is shown.
      m_KeyDef.ToExternalForm(m_DataValue, out externalValue);

      if (string.IsNullOrEmpty(m_StringSeparator))
        return externalValue;
      else
        return m_StringSeparator + externalValue + m_StringSeparator;
    }

    public override void GetDataForUser(StringBuilder f_OutputSting)
    {
      string externalValue;
      m_KeyDef.ToExternalForm(m_DataValue, out externalValue);

      if (string.IsNullOrEmpty(m_StringSeparator))
      {
        f_OutputSting.Append(externalValue);
      }
      else
      {
        f_OutputSting.Append(m_StringSeparator);
        f_OutputSting.Append(externalValue);
        f_OutputSting.Append(m_StringSeparator);
      }
    }

    #region ========== CConvertKey ==========

    /// <summary>Převáděč čísla klávesy na text (a zpět), je implemetován jako singleton (dané nastavení se vyhodnocuje vždy, jen na sady záznamu)</summary>
    private sealed class CConvertKey
    {
      /// <summary>
      /// Only one converter is cached, so alternating between two definitions rebuilds it each
      /// time.
      /// </summary>
      private static CConvertKey s_LastKeyTransform = null;

      public static CConvertKey Create(string f_DefinitionValue, CTableInfo f_TableInfo)
      {
        string identName = f_TableInfo.CurrentDataFileName;
        // The identity is the data file name and definition name joined by a tab, the same format
        // that the constructor stores in IdentStr.
        if ((s_LastKeyTransform != null) && (s_LastKeyTransform.IdentStr == identName + "\t" + f_DefinitionValue))
          return s_LastKeyTransform;

        s_LastKeyTransform = new CConvertKey(f_DefinitionValue, f_TableInfo);
        return s_LastKeyTransform;
      }

      public string IdentStr { get; private set; }
      private string[] m_SubstituteList = null;
      private CKeyListEntry[] m_KeyListDefinition = null;

      private CConvertKey(string f_DefinitionName, CTableInfo f_TableInfo)
      {
        IdentStr = f_TableInfo.CurrentDataFileName + "\t" + f_DefinitionName;

        string defValue;
        // The result of the property lookup is not checked.
        f_TableInfo.GetTableProperty(f_DefinitionName, out defValue);

        string valuePart;
        // Both the "Subst:" and "KeyList" parts come from the same property value, and either may
        // be absent, leaving its field null.
        eGRetVal retVal = CTableInfo.SplitDataCfg(defValue, "Subst:", out valuePart);
        if (retVal == eGRetVal.AllOk)
          m_SubstituteList = valuePart.Split(';');
        retVal = CTableInfo.SplitDataCfg(defValue, "KeyList", out valuePart);
        if (retVal == eGRetVal.AllOk)
          m_KeyListDefinition = CKeyListEntry.CreateList(valuePart);
      }

      public bool ToInternalForm(string f_InputExternalForm, out string f_OutInternalForm)
      {
        // The substitution list is tried first; the key ranges are used only when it gives no
        // match.
        if (CTextConvert.Substitue(f_InputExternalForm, m_SubstituteList, false, 0, out f_OutInternalForm))
          return true;

        if (m_KeyListDefinition == null) return false;
        int keyVal;
        foreach (CKeyListEntry actKeyEntry in m_KeyListDefinition)
        {
          if (actKeyEntry.GetKeyCode(f_InputExternalForm, out keyVal))
          {
            // With the entry "F:100:10", input "F3" yields code 102, stored as "102".
            f_OutInternalForm = keyVal.ToString();
            return true;
          }
        }
        return false;
      }

      public bool ToExternalForm(string f_InputInternalForm, out string f_OutExternalForm)
      {
        // Same substitution list, with the direction flag set to reverse.
        if (CTextConvert.Substitue(f_InputInternalForm, m_SubstituteList, true, 0, out f_OutExternalForm))
          return true;

        f_OutExternalForm = f_InputInternalForm;

        if (m_KeyListDefinition == null) return false;
        int inputVal;
        // A non-numeric stored value returns false with the output equal to the input.
        try { inputVal = int.Parse(f_InputInternalForm); }
        catch { return false; }
        foreach (CKeyListEntry actKeyEntry in m_KeyListDefinition)
        {
          if (actKeyEntry.GetKeyName(inputVal, out f_OutExternalForm))
            return true;
        }
        f_OutExternalForm = f_InputInternalForm;
        return false;
      }

      #region ===== CKeyListEntry =====
      /// <summary>
      /// One named range of keys mapped onto a consecutive range of key codes, parsed from
      /// "name:firstCode:count[:firstNumber]".
      /// </summary>
      [System.Diagnostics.DebuggerDisplay("KeyRange: {KeyName,nq}({FirstKeyNumber}-{LastKeyNumber}) = {FirstKeyCode}-{LastKeyCode}")]
      private class CKeyListEntry
      {
        private string KeyName;
        private int FirstKeyNumber;
        private int LastKeyNumber;
        private int FirstKeyCode;
        private int LastKeyCode;
        public static CKeyListEntry[] CreateList(string f_ListDefinition)
        {
          // Each ';'-separated part becomes one entry. A part with fewer than three fields, or a
          // non-numeric field, throws during parsing.
          string[] keyListStr = f_ListDefinition.Split(';');
          CKeyListEntry[] retVal = new CKeyListEntry[keyListStr.Length];

          for (int indx = 0; indx < keyListStr.Length; indx++)
            retVal[indx] = new CKeyListEntry(keyListStr[indx]);

          return retVal;
        }

        public CKeyListEntry(string f_KeyDefinition)
        {
          string[] valueDefinition = f_KeyDefinition.Split(':');
          // valueDefinition[0] = nazev K, F, CD, ...
          // valueDefinition[1] = prvni kod klavesy
          // valueDefinition[2] = pocet
          // valueDefinition[3] = prvni cislo klavesy (volitelne)

          KeyName = valueDefinition[0];
          FirstKeyCode = int.Parse(valueDefinition[1]);
          int cnt = int.Parse(valueDefinition[2]);
          if (valueDefinition.Length > 3)
            FirstKeyNumber = int.Parse(valueDefinition[3]);
          else
            FirstKeyNumber = 1;
          // "F:100:10" gives numbers 1–10 and codes 100–109; "K:200:5:0" gives numbers 0–4 and
          // codes 200–204.
          LastKeyNumber = FirstKeyNumber + cnt - 1;
          LastKeyCode = FirstKeyCode + cnt - 1;
        }

        public bool GetKeyCode(string f_KeyName, out int f_KeyCode)
        {
          try
          {
            // Entries are tried in list order. If name "C" meets input "CD5", the rest "D5" fails
            // to parse and is caught, so a later "CD" entry can still match.
            if (f_KeyName.StartsWith(KeyName))
            {
              int readKeyName = int.Parse(f_KeyName.Substring(KeyName.Length));
              if ((FirstKeyNumber <= readKeyName) && (readKeyName <= LastKeyNumber))
              {
                // For "F:100:10", "F3" gives 3 - 1 + 100 = 102.
                f_KeyCode = readKeyName - FirstKeyNumber + FirstKeyCode;
                return true;
              }
            }
          }
          catch { }
          f_KeyCode = -1;
          return false;
        }

        public bool GetKeyName(int f_KeyCode, out string f_KeyName)
        {
          if ((FirstKeyCode <= f_KeyCode) && (f_KeyCode <= LastKeyCode))
          {
            // Reverse of GetKeyCode: code 102 gives "F" + (102 - 100 + 1) = "F3".
            f_KeyName = KeyName + (f_KeyCode - FirstKeyCode + FirstKeyNumber).ToString();
            return true;
          }

          f_KeyName = null;
          return false;
        }

        public override string ToString()
        {
          return base.ToString() + ": " + KeyName + "(" + FirstKeyNumber + "-" + LastKeyNumber + ") = " + FirstKeyCode + "-" + LastKeyCode;
        }

        public override int GetHashCode()
        {
          return this.ToString().GetHashCode();
        }

        /// <summary>
        /// Equal when all five fields match, with the key name compared ignoring case.
        /// </summary>
        public override bool Equals(object obj)
        {
          CKeyListEntry otherIndStruct = obj as CKeyListEntry;
          if (otherIndStruct == null)
            return false;

          if (!otherIndStruct.KeyName.Equals(this.KeyName, StringComparison.InvariantCultureIgnoreCase))
            return false;

          if ((otherIndStruct.FirstKeyCode != this.FirstKeyCode) || (otherIndStruct.FirstKeyNumber != this.FirstKeyNumber))
            return false;

          return ((otherIndStruct.LastKeyCode == this.LastKeyCode) && (otherIndStruct.LastKeyNumber == this.LastKeyNumber));
        }
      }
      #endregion

    }

    #endregion

  }

  #endregion

  #region ===== ReadOnlyClasses =====

  /// <summary>Zobrazení stavu skladu s podporou operačních zápisů (+, -)</summary>
  [System.Diagnostics.DebuggerDisplay("Number{DispROflg, nq}: {EcrHeader, nq} = {GetDataForEcr(), nq}{DispFixFlg, nq}")]
  internal sealed class CStockOperation : CNumberDataHeadItem
  {
    #region ---------- Definition ----------
    /// <summary>
    /// The constructor sets this to true when the "AllowNeg" option is missing.
    /// </summary>
    private bool m_bAllowNegative = false;
    private enum eStockType
    {
      SetPositive,
      SetNegative,
      AddToStock,
      RemoveFromStock,
    }
    /// <summary>
    /// Set by each parse and kept afterwards, so output shows the form of the last parsed value.
    /// </summary>
    private eStockType m_StockType;
    #endregion

    private string m_StringSeparator;

    public CStockOperation(IIOConvNumTxt f_NumConv, string f_StringSeparator, string f_CfgString)
      : base(f_NumConv, f_StringSeparator, f_CfgString)
    {
      eGRetVal retVal = CTableInfo.SplitDataCfg(f_CfgString, "AllowNeg", out m_bAllowNegative);
      if (retVal != eGRetVal.AllOk) m_bAllowNegative = true;

      m_StockType = eStockType.SetPositive;
      bool useStrSep;
      // The separator is kept only when the "UseStrSep" option is true.
      retVal = CTableInfo.SplitDataCfg(f_CfgString, "UseStrSep", out useStrSep);
      if (useStrSep)
        m_StringSeparator = f_StringSeparator;
      else
        m_StringSeparator = null;
    }

    /// <summary>
    /// Parses an optional sign prefix and operation suffix. "5+" gives AddToStock "5", "5-" gives
    /// RemoveFromStock "5", "-5" gives SetNegative "5", "+5=" gives SetPositive "5", and "-5+" or a
    /// bare "+" is rejected. A suffix is allowed only when there is no '-' prefix.
    /// </summary>
    private eGRetVal SetStokOperation(string f_StockValueOperation, out string f_NumValue)
    {
      f_NumValue = f_StockValueOperation;
      // Empty input is accepted as is and leaves the previous stock type unchanged.
      if (string.IsNullOrEmpty(f_StockValueOperation))
        return eGRetVal.AllOk; 
      char operatChar = f_NumValue[0];

      switch (operatChar)
      {
        case '+':
          m_StockType = eStockType.SetPositive;
          f_NumValue = f_NumValue.Remove(0, 1);
          break;
        case '-':
          m_StockType = eStockType.SetNegative;
          f_NumValue = f_NumValue.Remove(0, 1);
          break;
        // Any other first character keeps the value intact and means a plain positive value.
        case ',':
        default:
          m_StockType = eStockType.SetPositive;
          break;
      }

      if (string.IsNullOrEmpty(f_NumValue))
        return eGRetVal.InvalidInputDataType;

      operatChar = f_NumValue[f_NumValue.Length - 1];
      switch (operatChar)
      {
        case '+':
          if (m_StockType != eStockType.SetPositive)
            return eGRetVal.InvalidInputDataType;
          m_StockType = eStockType.AddToStock;
          f_NumValue = f_NumValue.Remove(f_NumValue.Length - 1);
          break;
        case '-':
          if (m_StockType != eStockType.SetPositive)
            return eGRetVal.InvalidInputDataType;
          m_StockType = eStockType.RemoveFromStock;
          f_NumValue = f_NumValue.Remove(f_NumValue.Length - 1);
          break;
        case '=':
          f_NumValue = f_NumValue.Remove(f_NumValue.Length - 1);
          break;
        // A trailing ',' or any other final character leaves the value as it is.
        case ',':
          break;    // jiz nema co dělat
      }

      if (string.IsNullOrEmpty(f_NumValue))
        return eGRetVal.InvalidInputDataType;
      return eGRetVal.AllOk;
    }

    public override eGRetVal SetDataFromUser(string f_UserValue)
    {
      // Empty input falls back to the base class default before parsing.
      if (string.IsNullOrEmpty(f_UserValue) && (m_Default != null))
        f_UserValue = m_Default;

      string systemValue;
      eGRetVal retVal = SetStokOperation(f_UserValue, out systemValue);
      if (retVal != eGRetVal.AllOk)
        return SetErrorTextInvalidData(retVal, f_UserValue);

      // Only a '-' prefix is limited by the option; a "5-" removal is still accepted when
      // negatives are not allowed.
      if (!m_bAllowNegative && m_StockType == eStockType.SetNegative)
        return SetErrorTextInvalidData(eGRetVal.DataValueOutOfRange, f_UserValue);

      // The base class gets only the number, while errors quote the original user text.
      retVal = base.SetDataFromUser(systemValue);
      if (retVal == eGRetVal.AllOk)
        return eGRetVal.AllOk;
      else
        return SetErrorTextInvalidData(retVal, f_UserValue);
    }

    public override void SetDataFromEcr(string f_EcrValue)
    {
      string systemValue;
      // The parse result is not checked, so the value goes to the base class even in an unexpected
      // form.
      SetStokOperation(f_EcrValue, out systemValue);
      base.SetDataFromEcr(systemValue);
    }

    public override string GetDataForEcr()
    {
      // Puts back the form that was parsed: AddToStock "5" becomes "5+" and SetNegative becomes
      // "-5".
      switch (m_StockType)
      {
        case eStockType.AddToStock:
          return base.GetDataForEcr() + '+';
        case eStockType.RemoveFromStock:
          return base.GetDataForEcr() + '-';
        case eStockType.SetNegative:
          return '-' + base.GetDataForEcr();
        case eStockType.SetPositive:
        default:
          return base.GetDataForEcr();
      }
    }

    /// <summary>
    /// The separator encloses the sign or suffix too, for example "|5+|" with separator "|".
    /// </summary>
    public override string GetDataForUser()
    {
      switch (m_StockType)
      {
        case eStockType.AddToStock:
          if (string.IsNullOrEmpty(m_StringSeparator))
            return base.GetDataForUser() + '+';
          else
            return m_StringSeparator + base.GetDataForUser() + '+' + m_StringSeparator;
        case eStockType.RemoveFromStock:
          if (string.IsNullOrEmpty(m_StringSeparator))
            return base.GetDataForUser() + '-';
          else
            return m_StringSeparator + base.GetDataForUser() + '-' + m_StringSeparator;
        case eStockType.SetNegative:
          if (string.IsNullOrEmpty(m_StringSeparator))
            return '-' + base.GetDataForUser();
          else
            return m_StringSeparator + '-' + base.GetDataForUser() + m_StringSeparator;
        case eStockType.SetPositive:
        default:
          if (string.IsNullOrEmpty(m_StringSeparator))
            return base.GetDataForUser();
          else
            return m_StringSeparator + base.GetDataForUser() + m_StringSeparator;
      }
    }

    /// <summary>
    /// Builder form of the method above, with the same separators, signs and suffixes.
    /// </summary>
    public override void GetDataForUser(StringBuilder f_OutputSting)
    {
      if (!string.IsNullOrEmpty(m_StringSeparator))
        f_OutputSting.Append(m_StringSeparator);
      switch (m_StockType)
      {
        case eStockType.AddToStock:
          f_OutputSting.Append(base.GetDataForUser());
          f_OutputSting.Append('+');
          break;
        case eStockType.RemoveFromStock:
          f_OutputSting.Append(base.GetDataForUser());
          f_OutputSting.Append('-');
          break;
        case eStockType.SetNegative:
          f_OutputSting.Append('-');
          f_OutputSting.Append(base.GetDataForUser());
          break;
        case eStockType.SetPositive:
        default:
          f_OutputSting.Append(base.GetDataForUser());
          break;
      }
      if (!string.IsNullOrEmpty(m_StringSeparator))
        f_OutputSting.Append(m_StringSeparator);
    }
  }

  #endregion

  #endregion
}
