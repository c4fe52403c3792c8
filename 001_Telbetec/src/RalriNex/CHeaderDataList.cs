using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Records an error code with its detail text in the owner's error history.
    /// </summary>
    internal delegate eGRetVal SetLastErrorCallback(eGRetVal f_Error, string f_AddDescription);

    /// <summary>
    /// The header and the current record of an open table, converted between the user's side
    /// (user names, items joined by the item separator, strings in the string separator) and the
    /// register's side (register names, items joined by TAB). One item a column, in header order.
    /// </summary>
    [DebuggerDisplay("CHeaderDataList: Items = {m_Items.Count}, Table = {m_TableInfo != null ? m_TableInfo.CurrentDataFileName : null}")]
    internal sealed class CHeaderDataList
    {
        private const char c_DefaultItemSeparator = '\t';
        private const char c_EcrSeparator = '\t';

        private readonly IIOConvNumTxt m_NumConv;
        private readonly SetLastErrorCallback m_SetLastError;
        private char m_ItemSeparator = c_DefaultItemSeparator;
        private char m_StringSeparator = '\0';
        private bool m_DisableTransformation;

        private CTableInfo m_TableInfo;
        private readonly List<CDataHeadItem> m_Items = new List<CDataHeadItem>();

        public CHeaderDataList(IIOConvNumTxt f_NumConv, SetLastErrorCallback f_SetLastError)
        {
            m_NumConv = f_NumConv;
            m_SetLastError = f_SetLastError;
        }

        /// <summary>
        /// A new list with the settings of f_Source (separators, converter, transformation, error
        /// history), no table and no header.
        /// </summary>
        public CHeaderDataList(CHeaderDataList f_Source)
        {
            m_NumConv = f_Source.m_NumConv;
            m_SetLastError = f_Source.m_SetLastError;
            m_ItemSeparator = f_Source.m_ItemSeparator;
            m_StringSeparator = f_Source.m_StringSeparator;
            m_DisableTransformation = f_Source.m_DisableTransformation;
        }

        /// <summary>
        /// The register names of the items defined in a loaded definition, joined by TAB. Only
        /// lower case names are items; other "Name|Type|Cfg" lines (such as Record_ID) are table
        /// properties.
        /// </summary>
        public static eGRetVal GetHeaderFromTableInfo(IGetValueByType f_RefValues, CTableInfo f_TableInfo, out string f_Header)
        {
            f_Header = null;
            if (f_TableInfo == null || !f_TableInfo.IsOpen)
                return eGRetVal.InternalErrorTableInfo;

            StringBuilder l_Header = new StringBuilder(200);
            bool l_Found = f_TableInfo.GetFirstTableValueCfg(f_RefValues, out string l_Name, out string l_Cfg, out eDataTypes l_Type);
            while (l_Found)
            {
                if (!string.IsNullOrEmpty(l_Name) && l_Name == l_Name.ToLower())
                {
                    if (l_Header.Length > 0)
                        l_Header.Append(c_EcrSeparator);
                    l_Header.Append(l_Name);
                }
                l_Found = f_TableInfo.GetNextTableValueCfg(f_RefValues, out l_Name, out l_Cfg, out l_Type);
            }
            f_Header = l_Header.ToString();
            return (l_Header.Length > 0) ? eGRetVal.AllOk : eGRetVal.ConfigDataError;
        }

        #region User-side settings
        public char GetUserItemSeparator()
        {
            return m_ItemSeparator;
        }

        public eGRetVal SetUserItemSeparator(char f_Separator)
        {
            if (f_Separator == '\0')
                return eGRetVal.InvalidInputZeroData;
            if (f_Separator == m_StringSeparator)
                return eGRetVal.InvalidInputDuplicateData;
            m_ItemSeparator = f_Separator;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// '\0' means that strings are not enclosed.
        /// </summary>
        public char GetStringSeparator()
        {
            return m_StringSeparator;
        }

        public eGRetVal SetStringSeparator(char f_Separator)
        {
            if (f_Separator != '\0' && f_Separator == m_ItemSeparator)
                return eGRetVal.InvalidInputDuplicateData;
            m_StringSeparator = f_Separator;
            return eGRetVal.AllOk;
        }

        public void ResetUserConfigValues()
        {
            m_ItemSeparator = c_DefaultItemSeparator;
            m_StringSeparator = '\0';
        }

        /// <summary>
        /// With the transformation disabled, user names are the register names.
        /// </summary>
        public eGRetVal DisableTransformationState(bool f_Disable)
        {
            m_DisableTransformation = f_Disable;
            if (m_TableInfo != null)
                m_TableInfo.DisableTransformHead = f_Disable;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Splits a user line on the item separator. A part enclosed in the string separator may hold
        /// item separators; the enclosing characters are removed unless f_KeepStringSeparators.
        /// </summary>
        public eGRetVal SplitUserInput(string f_Input, out string[] f_Items, bool f_KeepStringSeparators)
        {
            f_Items = null;
            if (f_Input == null)
                return eGRetVal.InvalidInputZeroData;

            List<string> l_Items = new List<string>();
            StringBuilder l_Item = new StringBuilder(f_Input.Length);
            bool l_InString = false;
            foreach (char l_Char in f_Input)
            {
                if (m_StringSeparator != '\0' && l_Char == m_StringSeparator)
                {
                    l_InString = !l_InString;
                    if (f_KeepStringSeparators)
                        l_Item.Append(l_Char);
                }
                else if (!l_InString && l_Char == m_ItemSeparator)
                {
                    l_Items.Add(l_Item.ToString());
                    l_Item.Length = 0;
                }
                else
                    l_Item.Append(l_Char);
            }
            l_Items.Add(l_Item.ToString());
            f_Items = l_Items.ToArray();
            if (l_InString)
                return SetError(eGRetVal.InvalidInputDataMismatch, f_Input);
            return eGRetVal.AllOk;
        }
        #endregion

        #region Table and header
        /// <summary>
        /// Attaches a loaded definition and drops the header. f_EmptyRecordIndex, the text after ':'
        /// in the table name, does not change how records are converted. Gives TableIsReadOnly when
        /// every item of the definition is read-only.
        /// </summary>
        public eGRetVal OpenTable(CTableInfo f_TableInfo, string f_EmptyRecordIndex)
        {
            m_Items.Clear();
            m_TableInfo = f_TableInfo;
            if (m_TableInfo == null || !m_TableInfo.IsOpen)
                return eGRetVal.InternalErrorTableInfo;
            m_TableInfo.DisableTransformHead = m_DisableTransformation;

            if (GetHeaderFromTableInfo(null, m_TableInfo, out string l_Header) != eGRetVal.AllOk)
                return eGRetVal.AllOk;
            foreach (string l_Name in l_Header.Split(c_EcrSeparator))
            {
                m_TableInfo.GetTableValueCfg(l_Name, out string l_Cfg, out eDataTypes l_Type);
                if (!l_Cfg.StartsWith("RO"))
                    return eGRetVal.AllOk;
            }
            return eGRetVal.TableIsReadOnly;
        }

        public void CloseData()
        {
            m_Items.Clear();
            m_TableInfo = null;
        }

        /// <summary>
        /// Sets the header from register names. Names the definition does not know stay in the
        /// header and pass their data unchanged; they give UnknownSomeHeaderItems unless
        /// f_IgnoreUnknown, and UnknownAllHeaderItems when no name is known.
        /// </summary>
        public eGRetVal SetNewHeader(string[] f_EcrHeader, bool f_IgnoreUnknown, IGetValueByType f_RefValues)
        {
            return SetHeader(f_EcrHeader, false, f_IgnoreUnknown, f_RefValues);
        }

        /// <summary>
        /// Sets the header from user names joined by the item separator.
        /// </summary>
        public eGRetVal SetUserHeader(string f_UserHeader, IGetValueByType f_RefValues)
        {
            eGRetVal l_RetVal = SplitUserInput(f_UserHeader, out string[] l_Names, false);
            if (l_RetVal != eGRetVal.AllOk)
                return l_RetVal;
            return SetHeader(l_Names, true, false, f_RefValues);
        }

        private eGRetVal SetHeader(string[] f_Names, bool f_FromUser, bool f_IgnoreUnknown, IGetValueByType f_RefValues)
        {
            m_Items.Clear();
            if (m_TableInfo == null)
                return eGRetVal.TableNotOpen;
            if (f_Names == null)
                return eGRetVal.InvalidInputZeroData;

            string l_StringSeparator = (m_StringSeparator == '\0') ? null : m_StringSeparator.ToString();
            StringBuilder l_Unknown = new StringBuilder();
            foreach (string l_Name in f_Names)
            {
                if (string.IsNullOrEmpty(l_Name))
                    continue;
                eGRetVal l_RetVal = CDataHeadItem.CreateHeaderItemClass(l_Name, m_TableInfo, f_FromUser, m_NumConv,
                    l_StringSeparator, f_RefValues, out CDataHeadItem l_Item);
                if (l_RetVal != eGRetVal.AllOk)
                {
                    if (l_Unknown.Length > 0)
                        l_Unknown.Append(", ");
                    l_Unknown.Append(l_Name);
                }
                m_Items.Add(l_Item);
            }
            if (m_Items.Count == 0)
                return SetError(eGRetVal.InvalidInputZeroData, null);
            if (l_Unknown.Length == 0 || f_IgnoreUnknown)
                return eGRetVal.AllOk;
            if (m_Items.TrueForAll(i => i is CUnknownDataHeadItem))
                return SetError(eGRetVal.UnknownAllHeaderItems, l_Unknown.ToString());
            return SetError(eGRetVal.UnknownSomeHeaderItems, l_Unknown.ToString());
        }

        /// <summary>
        /// The header for the register (SETHEAD): register names joined by TAB.
        /// </summary>
        public string GetEcrHeader()
        {
            return string.Join(c_EcrSeparator.ToString(), m_Items.Select(i => i.EcrHeader));
        }

        public string GetHeaderForUser()
        {
            return string.Join(m_ItemSeparator.ToString(), m_Items.Select(i => i.UserHeader));
        }

        /// <summary>
        /// Converts a register header (TAB separated) to user names joined by the item separator,
        /// by the mapping of the attached definition.
        /// </summary>
        public eGRetVal ConvertHeaderForUser(string f_EcrHeader, out string f_UserHeader)
        {
            return ConvertHeaderForUser(f_EcrHeader, out f_UserHeader, 0, 0, true);
        }

        /// <summary>
        /// As above for the parameters of a command taking f_Min to f_Max of them: the header is cut
        /// to f_Max names, and a header of fewer than f_Min names is a definition error. With
        /// f_IgnoreLimits the whole header is converted.
        /// </summary>
        public eGRetVal ConvertHeaderForUser(string f_EcrHeader, out string f_UserHeader, int f_Min, int f_Max, bool f_IgnoreLimits)
        {
            f_UserHeader = null;
            if (f_EcrHeader == null)
                return eGRetVal.InvalidInputZeroData;

            string[] l_Names = f_EcrHeader.Split(c_EcrSeparator);
            if (!f_IgnoreLimits)
            {
                if (l_Names.Length < f_Min)
                    return SetError(eGRetVal.ConfigDataError, f_EcrHeader);
                if (f_Max > 0 && l_Names.Length > f_Max)
                    Array.Resize(ref l_Names, f_Max);
            }
            StringBuilder l_Header = new StringBuilder(f_EcrHeader.Length + 20);
            for (int i = 0; i < l_Names.Length; i++)
            {
                string l_UserName = null;
                if (m_TableInfo != null && m_TableInfo.IsOpen)
                    m_TableInfo.GetMapping(l_Names[i], out l_UserName, false);
                if (i > 0)
                    l_Header.Append(m_ItemSeparator);
                l_Header.Append(l_UserName ?? l_Names[i]);
            }
            f_UserHeader = l_Header.ToString();
            return eGRetVal.AllOk;
        }
        #endregion

        #region Records
        /// <summary>
        /// Takes a record from the register: values joined by TAB, in header order.
        /// </summary>
        public eGRetVal SetDataFromEcr(string f_EcrData)
        {
            if (m_Items.Count == 0)
                return eGRetVal.HeaderNotSet;
            if (f_EcrData == null)
                return eGRetVal.InvalidInputZeroData;

            string[] l_Values = f_EcrData.Split(c_EcrSeparator);
            for (int i = 0; i < m_Items.Count; i++)
                m_Items[i].SetDataFromEcr(i < l_Values.Length ? l_Values[i] : null);
            if (l_Values.Length != m_Items.Count)
                return eGRetVal.IncorectEcrReply;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// The record for the user: values joined by the item separator, without the record index.
        /// </summary>
        public string GetDataForUser(string f_RecordIndex)
        {
            return string.Join(m_ItemSeparator.ToString(), m_Items.Select(i => i.GetDataForUser()));
        }

        /// <summary>
        /// Takes a record from the user: one value an item of the header. Missing trailing values
        /// count as empty; fixed items keep their value.
        /// </summary>
        public eGRetVal SetDataFromUser(string f_UserData)
        {
            eGRetVal l_RetVal = SplitUserInput(f_UserData, out string[] l_Values, false);
            if (l_RetVal != eGRetVal.AllOk)
                return l_RetVal;
            if (m_Items.Count == 0)
                return eGRetVal.HeaderNotSet;
            if (l_Values.Length > m_Items.Count)
                return SetError(eGRetVal.InvalidInputTooMuchData, f_UserData);
            for (int i = 0; i < m_Items.Count; i++)
            {
                l_RetVal = SetItemFromUser(m_Items[i], i < l_Values.Length ? l_Values[i] : "");
                if (l_RetVal != eGRetVal.AllOk)
                    return l_RetVal;
            }
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Takes the parameters of a command: f_Min to f_Max values for the first items of the
        /// header. f_Defined tells how many are given, up to the last one that is not empty.
        /// </summary>
        public eGRetVal SetDataFromUser(string f_UserData, int f_Min, int f_Max, out int f_Defined)
        {
            f_Defined = 0;
            string[] l_Values = new string[0];
            if (!string.IsNullOrEmpty(f_UserData))
            {
                eGRetVal l_Split = SplitUserInput(f_UserData, out l_Values, false);
                if (l_Split != eGRetVal.AllOk)
                    return l_Split;
            }
            int l_Defined = l_Values.Length;
            while (l_Defined > 0 && l_Values[l_Defined - 1].Length == 0)
                l_Defined--;
            int l_Max = (f_Max > 0 && f_Max < m_Items.Count) ? f_Max : m_Items.Count;
            if (l_Defined > l_Max)
                return SetError(eGRetVal.InvalidInputTooMuchData, f_UserData);
            for (int i = 0; i < l_Defined; i++)
            {
                eGRetVal l_RetVal = SetItemFromUser(m_Items[i], l_Values[i]);
                if (l_RetVal != eGRetVal.AllOk)
                    return l_RetVal;
            }
            f_Defined = l_Defined;
            return eGRetVal.AllOk;
        }

        private eGRetVal SetItemFromUser(CDataHeadItem f_Item, string f_Value)
        {
            if (f_Item.IsFixed)
                return eGRetVal.AllOk;
            if (f_Value.Length == 0 && f_Item.SetEmptyUserData())
                return eGRetVal.AllOk;
            eGRetVal l_RetVal = f_Item.SetDataFromUser(f_Value);
            if (l_RetVal != eGRetVal.AllOk)
                return SetError(l_RetVal, f_Item.GetAdvancedErrorMessage());
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// The record for the register (SETREC): values joined by TAB.
        /// </summary>
        public string GetDataForEcr()
        {
            return GetDataForEcr(m_Items.Count);
        }

        /// <summary>
        /// The first f_Count values for the register, joined by TAB.
        /// </summary>
        public string GetDataForEcr(int f_Count)
        {
            return string.Join(c_EcrSeparator.ToString(), m_Items.Take(f_Count).Select(i => i.GetDataForEcr()));
        }

        /// <summary>
        /// Sets the register value of the header item with the register name f_EcrName; a name
        /// that is not in the header is ignored.
        /// </summary>
        public void SetData(string f_EcrName, string f_Value)
        {
            foreach (CDataHeadItem l_Item in m_Items)
                if (l_Item.EcrHeader == f_EcrName)
                    l_Item.SetDataFromEcr(f_Value);
        }

        /// <summary>
        /// Sets register values by name: f_EcrHeader names the values of f_EcrData, both split on
        /// f_Separator (TAB when null).
        /// </summary>
        public void SetDataWithHeader(string f_EcrHeader, string f_EcrData, string f_Separator)
        {
            if (f_EcrHeader == null || f_EcrData == null)
                return;
            char[] l_Separator = string.IsNullOrEmpty(f_Separator) ? new char[] { c_EcrSeparator } : f_Separator.ToCharArray();
            string[] l_Names = f_EcrHeader.Split(l_Separator);
            string[] l_Values = f_EcrData.Split(l_Separator);
            for (int i = 0; i < l_Names.Length && i < l_Values.Length; i++)
                SetData(l_Names[i], l_Values[i]);
        }

        /// <summary>
        /// The user value of the item named f_Name (user or register name) followed by the item
        /// separator, or null for a name that is not in the header.
        /// </summary>
        public string GetHeaderCsvDataForUser(string f_Name)
        {
            foreach (CDataHeadItem l_Item in m_Items)
                if (l_Item.UserHeader == f_Name || l_Item.EcrHeader == f_Name)
                    return l_Item.GetDataForUser() + m_ItemSeparator;
            return null;
        }

        /// <summary>
        /// Checks the current values against the conditions of a definition's "Error" property: a
        /// condition that holds (e.g. "$qty=0") is an error. "$name" is the value of the header
        /// item with that register name, else a value of f_RefValues.
        /// </summary>
        public eGRetVal TestError(string[] f_Conditions, IGetValueByType f_RefValues)
        {
            if (f_Conditions == null)
                return eGRetVal.AllOk;
            CItemValues l_Values = new CItemValues(this, f_RefValues);
            foreach (string l_Condition in f_Conditions)
            {
                if (string.IsNullOrEmpty(l_Condition))
                    continue;
                if (CTableInfo.ProcessVariableCondition(l_Condition, out bool l_IsError, l_Values) != eGRetVal.AllOk)
                    return SetError(eGRetVal.ConfigDataError, l_Condition);
                if (l_IsError)
                    return SetError(eGRetVal.InvalidInputDataMismatch, l_Condition);
            }
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Header item values as whole numbers for conditions.
        /// </summary>
        private sealed class CItemValues : IGetValueByType
        {
            private readonly CHeaderDataList m_List;
            private readonly IGetValueByType m_RefValues;

            public CItemValues(CHeaderDataList f_List, IGetValueByType f_RefValues)
            {
                m_List = f_List;
                m_RefValues = f_RefValues;
            }

            public int? Value { get { return (m_RefValues != null) ? m_RefValues.Value : null; } }

            public int GetValue()
            {
                return (m_RefValues != null) ? m_RefValues.GetValue() : 0;
            }

            public int GetValue(string f_Name)
            {
                foreach (CDataHeadItem l_Item in m_List.m_Items)
                {
                    if (l_Item.EcrHeader != f_Name)
                        continue;
                    decimal.TryParse(m_List.m_NumConv.ConvNumFromEcr(l_Item.GetDataForEcr()), NumberStyles.Number,
                        CultureInfo.InvariantCulture, out decimal l_Value);
                    return (int)l_Value;
                }
                return (m_RefValues != null) ? m_RefValues.GetValue(f_Name) : 0;
            }
        }
        #endregion

        private eGRetVal SetError(eGRetVal f_Error, string f_Description)
        {
            if (m_SetLastError != null)
                m_SetLastError(f_Error, f_Description);
            return f_Error;
        }
    }
}
