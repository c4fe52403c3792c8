/*
 * Builds and holds the typed cells of a table header row, one object per column.
 * CreateHeaderItemClass resolves the ECR and user names of a column through CTableInfo, reads the
 * column's configuration string and creates the matching subclass. It then copies the read-only,
 * empty-allowed and fixed-value flags onto the new item. Each subclass checks and converts text
 * typed by the user in SetDataFromUser and formats it back in GetDataForUser, while m_DataValue
 * holds the ECR-side text that GetDataForEcr returns. Failed input leaves a user-readable message
 * that GetAdvancedErrorMessage returns.
 */
using System;
using System.Text;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Abstraktní položka hlavičky tabulky
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("HeaderItem{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue}{DispFixFlg, nq}")]
    abstract class CDataHeadItem
    {
        /// <summary>
        /// Stored value in the ECR form; a Fixed entry in the configuration preloads it, and each
        /// subclass rewrites it only after its input checks pass.
        /// </summary>
        protected string m_DataValue;
        /// <summary>
        /// Text for the last error, built as the user header alone or as "header = value"; several
        /// subclasses reset it to null after a successful set.
        /// </summary>
        protected string m_AdvancedErrorMessage;
        protected bool m_CanBeEmpty;

        public abstract eGRetVal SetDataFromUser(string f_UserValue);
        public abstract string GetDataForUser();

        /// <summary>
        /// Adds " RO" to the debugger display of read-only items; DispFixFlg below adds " Fix" the
        /// same way for fixed items.
        /// </summary>
        private string DispROflg
        {
            get
            {
                if (ReadOnly)
                {
                    return " RO";
                }
                return "";
            }
        }

        private string DispFixFlg
        {
            get
            {
                if (IsFixed)
                {
                    return " Fix";
                }
                return "";
            }
        }

        //Vytvoří položku hlavičky podle typu z konfigurace tabulky
        public static eGRetVal CreateHeaderItemClass(string f_Header, CTableInfo f_TableInfo, bool f_HeaderFromUser, IIOConvNumTxt f_NumConv, string f_StringSeparator, IGetValueByType f_RefValues, out CDataHeadItem f_DataHeadItemClass)
        {
            eGRetVal Error;
            string CfgString;
            eDataTypes DataType;
            string UserHeader;
            string EcrHeader;

            // A header typed by the user is looked up to get its ECR name. An ECR header is looked
            // up the other way, and the header text itself becomes the user name when no mapping
            // is returned.
            if (f_HeaderFromUser)
            {
                UserHeader = f_Header;
                Error = f_TableInfo.GetMapping(f_Header, out EcrHeader, f_HeaderFromUser);
                if (EcrHeader == null)
                {
                    Error = f_TableInfo.GetMapping(f_Header, out EcrHeader, f_HeaderFromUser);
                    if (EcrHeader != null)
                    {
                        EcrHeader = null;
                    }
                    else
                    {
                        EcrHeader = f_Header;
                    }
                }
            }
            else
            {
                EcrHeader = f_Header;
                Error = f_TableInfo.GetMapping(f_Header, out UserHeader, f_HeaderFromUser);
                if (UserHeader == null)
                {
                    UserHeader = f_Header;
                }
            }

            // If the column has no usable configuration, a bare CUnknownDataHeadItem is still
            // returned through the out parameter, with all flags false and no fixed value,
            // together with the lookup error.
            Error = f_TableInfo.GetTableValueCfg(EcrHeader, out CfgString, out DataType);
            if (Error != eGRetVal.AllOk)
            {
                f_DataHeadItemClass = new CUnknownDataHeadItem();
                f_DataHeadItemClass.Type = DataType;
                f_DataHeadItemClass.UserHeader = UserHeader;
                f_DataHeadItemClass.EcrHeader = EcrHeader;
                f_DataHeadItemClass.ReadOnly = false;
                f_DataHeadItemClass.m_CanBeEmpty = false;
                f_DataHeadItemClass.IsFixed = false;
                return Error;
            }

            // A configuration string that begins with "RO" marks the column read-only; subclasses
            // then refuse SetDataFromUser with CanNotSetReadOnlyValue.
            bool IsReadOnly = CfgString.StartsWith("RO");
            bool Condition;
            // A Condition key that is present and evaluates to false, with f_RefValues as the
            // reference values, turns the column into Unknown. When the key is absent the
            // configured type is kept.
            Error = CTableInfo.SplitDataCfg(CfgString, "Condition", out Condition, f_RefValues);
            if (Error == eGRetVal.AllOk && Condition == false)
            {
                DataType = eDataTypes.Unknown;
            }

            // Each configured data type is mapped to its own subclass, and every subclass reads
            // its limits out of the same CfgString. Unknown and any type not listed fall through
            // to CUnknownDataHeadItem.
            switch (DataType)
            {
                case eDataTypes.BarCode:
                    f_DataHeadItemClass = new CBarCodeDataHeadItem(f_RefValues, f_StringSeparator, CfgString);
                    break;
                case eDataTypes.Date:
                    f_DataHeadItemClass = new CDateDataHeadItem(f_StringSeparator, CfgString);
                    break;
                case eDataTypes.Time:
                    f_DataHeadItemClass = new CTimeDataHeadItem(f_StringSeparator, CfgString);
                    break;
                case eDataTypes.Bool:
                    f_DataHeadItemClass = new CBoolDataHeadItem(f_NumConv, CfgString);
                    break;
                case eDataTypes.String:
                    f_DataHeadItemClass = new CStringDataHeadItem(f_RefValues, f_StringSeparator, CfgString);
                    break;
                case eDataTypes.ID:
                    f_DataHeadItemClass = new CIndexDataHeadItem(f_RefValues, f_NumConv, CfgString);
                    break;
                case eDataTypes.Number:
                    f_DataHeadItemClass = new CNumberDataHeadItem(f_NumConv, f_StringSeparator, CfgString);
                    break;
                case eDataTypes.SubstituteTexts:
                    f_DataHeadItemClass = new CSubstDataHeadItem(f_StringSeparator, CfgString);
                    break;
                case eDataTypes.ItemList:
                    f_DataHeadItemClass = new CListDataHeadItem(f_StringSeparator, CfgString);
                    break;
                case eDataTypes.ListID:
                    f_DataHeadItemClass = new CIdListDataHeadItem(f_RefValues, f_StringSeparator, CfgString);
                    break;
                case eDataTypes.IP:
                    f_DataHeadItemClass = new CIP_DataHeadItem(f_StringSeparator, CfgString);
                    break;
                case eDataTypes.ProgKeyNumber:
                    f_DataHeadItemClass = new CProgKeyNumber(f_StringSeparator, CfgString, f_TableInfo);
                    break;
                case eDataTypes.Stock:
                    f_DataHeadItemClass = new CStockOperation(f_NumConv, f_StringSeparator, CfgString);
                    break;
                case eDataTypes.Unknown:
                default:
                    f_DataHeadItemClass = new CUnknownDataHeadItem();
                    break;
            }

            f_DataHeadItemClass.Type = DataType;
            f_DataHeadItemClass.UserHeader = UserHeader;
            f_DataHeadItemClass.EcrHeader = EcrHeader;
            f_DataHeadItemClass.ReadOnly = IsReadOnly;
            // The return code of the Empty lookup is not checked; SetEmptyUserData later relies on
            // m_CanBeEmpty.
            CTableInfo.SplitDataCfg(CfgString, "Empty", out f_DataHeadItemClass.m_CanBeEmpty);

            string FixedValue;
            // A Fixed entry preloads the stored value and sets IsFixed, and this applies even when
            // the column became Unknown. Without the entry the stored value is left unset.
            Error = CTableInfo.SplitDataCfg(CfgString, "Fixed", out FixedValue);
            if (Error == eGRetVal.AllOk)
            {
                f_DataHeadItemClass.m_DataValue = FixedValue;
                f_DataHeadItemClass.IsFixed = true;
            }
            else
            {
                f_DataHeadItemClass.IsFixed = false;
            }

            // An Unknown item is still fully configured and handed back; only the return code
            // tells the caller that the column type was not recognised.
            if (f_DataHeadItemClass is CUnknownDataHeadItem)
            {
                return eGRetVal.UnknownHeaderItem;
            }
            return eGRetVal.AllOk;
        }

        public string EcrHeader { get; protected set; }
        public string UserHeader { get; protected set; }
        public eDataTypes Type { get; protected set; }
        public bool ReadOnly { get; protected set; }
        public bool IsFixed { get; protected set; }

        public bool CanBeEmpty
        {
            get { return m_CanBeEmpty; }
        }

        /// <summary>
        /// Values that come from EDF bypass user validation and the read-only check; the raw text
        /// is stored through SetDataFromEcr and AllOk is always returned.
        /// </summary>
        public virtual eGRetVal SetDataFromEDF(string f_UserValue)
        {
            SetDataFromEcr(f_UserValue);
            return eGRetVal.AllOk;
        }

        public virtual void GetDataForUser(System.Text.StringBuilder f_OutputSting)
        {
            f_OutputSting.Append(GetDataForUser());
        }

        public virtual void SetDataFromEcr(string f_EcrValue)
        {
            m_DataValue = f_EcrValue;
        }

        /// <summary>
        /// Clearing is refused when the configuration did not allow an empty value; otherwise the
        /// stored value becomes "" and the method returns true.
        /// </summary>
        public virtual bool SetEmptyUserData()
        {
            if (m_CanBeEmpty == false)
            {
                return false;
            }
            m_DataValue = "";
            return true;
        }

        public virtual string GetDataForEcr()
        {
            return m_DataValue;
        }

        public string GetAdvancedErrorMessage()
        {
            return m_AdvancedErrorMessage;
        }

        public eGRetVal SetErrorReadOnly()
        {
            m_AdvancedErrorMessage = UserHeader;
            return eGRetVal.CanNotSetReadOnlyValue;
        }

        /// <summary>
        /// Example: with user header "Price" and value "abc" the message is "Price = abc". With
        /// InvalidInputZeroData, or with a null or empty value, it is just "Price". The given error
        /// code is passed straight back so callers can return it directly.
        /// </summary>
        protected eGRetVal SetErrorTextInvalidData(eGRetVal f_ErrorType, string f_DataValue)
        {
            if (f_ErrorType == eGRetVal.InvalidInputZeroData || string.IsNullOrEmpty(f_DataValue))
            {
                m_AdvancedErrorMessage = UserHeader;
            }
            else
            {
                m_AdvancedErrorMessage = UserHeader + " = " + f_DataValue;
            }
            return f_ErrorType;
        }

        protected eGRetVal SetErrorTextInvalidData(eGRetVal f_ErrorType)
        {
            return SetErrorTextInvalidData(f_ErrorType, null);
        }

        /// <summary>
        /// Builds the message from the current user-formatted value with AnyError, so a String
        /// column with a separator shows the quoted value.
        /// </summary>
        public void SetErrorTextInvalidData()
        {
            SetErrorTextInvalidData(eGRetVal.AnyError, GetDataForUser());
        }

        /// <summary>
        /// The base rejects reconfiguration; among the classes here only CIndexDataHeadItem
        /// overrides this method.
        /// </summary>
        public virtual eGRetVal ChangeConfigValues(string f_NewConfigValues, IGetValueByType f_RefValues)
        {
            return eGRetVal.NotSupportedOperation;
        }
    }

    /// <summary>
    /// Boolean column whose user text BoolStrToByte converts, stored as the decimal text of the
    /// resulting byte.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Bool{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq}{DispFixFlg, nq}")]
    class CBoolDataHeadItem : CDataHeadItem
    {
        private IIOConvNumTxt m_NumConv;

        public CBoolDataHeadItem(IIOConvNumTxt f_NumConv, string f_CfgString)
        {
            m_NumConv = f_NumConv;
        }

        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if (ReadOnly)
            {
                return SetErrorReadOnly();
            }
            byte Value;
            // On a conversion error the previous stored value is left unchanged and the message
            // records the rejected input.
            eGRetVal Error = m_NumConv.BoolStrToByte(f_UserValue, out Value);
            if (Error != eGRetVal.AllOk)
            {
                return SetErrorTextInvalidData(Error, f_UserValue);
            }
            m_DataValue = Value.ToString();
            return Error;
        }

        public override string GetDataForUser()
        {
            return m_DataValue;
        }

        public override void GetDataForUser(System.Text.StringBuilder f_OutputSting)
        {
            f_OutputSting.Append(m_DataValue);
        }
    }

    /// <summary>
    /// Text column with an optional maximum length; the string separator wraps the value only on
    /// output to the user.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("String{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue} ({m_MaxLen}){DispFixFlg, nq}")]
    class CStringDataHeadItem : CDataHeadItem
    {
        private string m_StringSeparator;
        protected int m_MaxLen;

        public CStringDataHeadItem(IGetValueByType f_RefValues, string f_StringSeparator, string f_CfgString)
        {
            m_StringSeparator = f_StringSeparator;
            // A missing or unreadable Len entry gives 0, and 0 means no length limit.
            eGRetVal Error = CTableInfo.SplitDataCfg(f_CfgString, "Len", out m_MaxLen, f_RefValues);
            if (Error != eGRetVal.AllOk)
            {
                m_MaxLen = 0;
            }
        }

        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if (ReadOnly)
            {
                return SetErrorReadOnly();
            }
            // Text with characters rejected by CTextConvert fails with InvalidInputDataValue and
            // keeps the old value.
            if (CTextConvert.IsInvalidCharacter(f_UserValue))
            {
                return SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);
            }
            // Over-long text is cut rather than rejected: with m_MaxLen 5, "ABCDEFG" is stored as
            // "ABCDE".
            if (f_UserValue.Length > m_MaxLen && m_MaxLen > 0)
            {
                m_DataValue = f_UserValue.Substring(0, m_MaxLen);
            }
            else
            {
                m_DataValue = f_UserValue;
            }
            m_AdvancedErrorMessage = null;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Example: with separator "\"" a stored abc is returned as "abc" wrapped in quotes. An
        /// empty or null separator returns the value bare.
        /// </summary>
        public override string GetDataForUser()
        {
            if (string.IsNullOrEmpty(m_StringSeparator))
            {
                return m_DataValue;
            }
            return m_StringSeparator + m_DataValue + m_StringSeparator;
        }

        public override void GetDataForUser(System.Text.StringBuilder f_OutputSting)
        {
            if (string.IsNullOrEmpty(m_StringSeparator))
            {
                f_OutputSting.Append(m_DataValue);
                return;
            }
            f_OutputSting.Append(m_StringSeparator);
            f_OutputSting.Append(m_DataValue);
            f_OutputSting.Append(m_StringSeparator);
        }
    }

    /// <summary>
    /// Bar-code column that reuses the string Len limit but validates through
    /// CIOConvNumTxt.TestBarcode instead of truncating.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Bar-code{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq} ({m_MaxLen}){DispFixFlg, nq}")]
    sealed class CBarCodeDataHeadItem : CStringDataHeadItem
    {
        public CBarCodeDataHeadItem(IGetValueByType f_RefValues, string f_StringSeparator, string f_CfgString)
            : base(f_RefValues, f_StringSeparator, f_CfgString)
        {
        }

        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if (ReadOnly)
            {
                return SetErrorReadOnly();
            }
            if (CTextConvert.IsInvalidCharacter(f_UserValue))
            {
                return SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);
            }
            // The stored value and the message are cleared before the test result is used, so a
            // rejected code leaves the item holding null.
            eGRetVal Error = CIOConvNumTxt.TestBarcode(f_UserValue, m_MaxLen);
            m_AdvancedErrorMessage = null;
            m_DataValue = null;
            if (Error != eGRetVal.AllOk)
            {
                return SetErrorTextInvalidData(Error, f_UserValue);
            }
            m_DataValue = f_UserValue;
            return Error;
        }
    }

    /// <summary>
    /// Fallback column that accepts any text without checks, including on read-only items, since
    /// this override does not look at ReadOnly.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Unknown{DispROflg, nq}: {UserHeader, nq} = {m_DataValue}{DispFixFlg, nq}")]
    sealed class CUnknownDataHeadItem : CDataHeadItem
    {
        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            m_DataValue = f_UserValue;
            m_AdvancedErrorMessage = null;
            return eGRetVal.AllOk;
        }

        public override string GetDataForUser()
        {
            return m_DataValue;
        }

        public override void GetDataForUser(System.Text.StringBuilder f_OutputSting)
        {
            f_OutputSting.Append(m_DataValue);
        }
    }

    /// <summary>
    /// Integer ID column limited by Min, Max and Def from the configuration; each of these is 0
    /// when its key is missing.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Index{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq} ({m_MinID} ÷ {m_MaxID}){DispFixFlg, nq}")]
    sealed class CIndexDataHeadItem : CDataHeadItem
    {
        private int m_MaxID;
        private int m_MinID;
        private int m_DefIdVal;
        private IIOConvNumTxt m_NumConv;

        public CIndexDataHeadItem(IGetValueByType f_RefValues, IIOConvNumTxt f_NumConv, string f_CfgString)
        {
            m_NumConv = f_NumConv;
            eGRetVal Error = CTableInfo.SplitDataCfg(f_CfgString, "Max", out m_MaxID, f_RefValues);
            if (Error != eGRetVal.AllOk)
            {
                m_MaxID = 0;
            }
            Error = CTableInfo.SplitDataCfg(f_CfgString, "Min", out m_MinID, f_RefValues);
            if (Error != eGRetVal.AllOk)
            {
                m_MinID = 0;
            }
            Error = CTableInfo.SplitDataCfg(f_CfgString, "Def", out m_DefIdVal, f_RefValues);
            if (Error != eGRetVal.AllOk)
            {
                m_DefIdVal = 0;
            }
        }

        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if (ReadOnly)
            {
                return SetErrorReadOnly();
            }
            int Value;
            // StrToID gets the range and the default. An IntValueOutOfRange result is reported as
            // DataValueOutOfRange, and any failure clears the stored value to null.
            eGRetVal Error = m_NumConv.StrToID(f_UserValue, out Value, m_MinID, m_MaxID, m_DefIdVal, false);
            if (Error != eGRetVal.AllOk)
            {
                if (Error == eGRetVal.IntValueOutOfRange)
                {
                    Error = eGRetVal.DataValueOutOfRange;
                }
                m_DataValue = null;
                return SetErrorTextInvalidData(Error, f_UserValue);
            }
            m_DataValue = Value.ToString();
            m_AdvancedErrorMessage = null;
            return eGRetVal.AllOk;
        }

        public override string GetDataForUser()
        {
            return m_DataValue;
        }

        public override void GetDataForUser(System.Text.StringBuilder f_OutputSting)
        {
            f_OutputSting.Append(m_DataValue);
        }

        /// <summary>
        /// New limits replace the old ones only where the new configuration gives them. They are
        /// stored only if the current value still passes them.
        /// </summary>
        public override eGRetVal ChangeConfigValues(string f_NewConfigValues, IGetValueByType f_RefValues)
        {
            int MaxID;
            eGRetVal Error = CTableInfo.SplitDataCfg(f_NewConfigValues, "Max", out MaxID, f_RefValues);
            if (Error != eGRetVal.AllOk)
            {
                MaxID = m_MaxID;
            }
            int MinID;
            Error = CTableInfo.SplitDataCfg(f_NewConfigValues, "Min", out MinID, f_RefValues);
            if (Error != eGRetVal.AllOk)
            {
                MinID = m_MinID;
            }
            int DefIdVal;
            Error = CTableInfo.SplitDataCfg(f_NewConfigValues, "Def", out DefIdVal, f_RefValues);
            if (Error != eGRetVal.AllOk)
            {
                DefIdVal = m_DefIdVal;
            }

            int Value;
            // The current value is checked again against the candidate limits before any of them
            // is stored. Example: a current value of 50 with a new Max of 40 gives
            // DataValueOutOfRange if StrToID reports it out of range, and all three old limits
            // stay.
            string CurrentValue = GetDataForUser();
            Error = m_NumConv.StrToID(CurrentValue, out Value, MinID, MaxID, DefIdVal, false);
            if (Error == eGRetVal.IntValueOutOfRange)
            {
                Error = eGRetVal.DataValueOutOfRange;
            }
            if (Error != eGRetVal.AllOk)
            {
                return SetErrorTextInvalidData(Error, CurrentValue);
            }
            m_MaxID = MaxID;
            m_MinID = MinID;
            m_DefIdVal = DefIdVal;
            m_AdvancedErrorMessage = null;
            return Error;
        }
    }
}
