/*
 * Holds the data items for numbers, IP values, list names, list indexes, dates, times and
 * substitutions, each derived from CDataHeadItem. Each constructor reads its settings from a
 * config string through CTableInfo.SplitDataCfg and uses a fixed fallback for any key whose lookup
 * does not return AllOk. User input goes through SetDataFromUser, which returns SetErrorReadOnly
 * or SetErrorTextInvalidData on rejection; on success it stores the accepted text in m_DataValue
 * and clears m_AdvancedErrorMessage. GetDataForUser returns that text, in most classes enclosed by
 * the string separator, while SetDataFromEcr and GetDataForEcr, where overridden, convert between
 * the stored form and the ECR form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// interne Klasse für einen Zahlenein- u ausgabe.
    /// </summary>
    [DebuggerDisplay("Number{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq}{DispFixFlg, nq}")]
    internal class CNumberDataHeadItem : CDataHeadItem
    {
        /// <summary>
        /// Upper bound, lower bound and default that are passed to UserStrToNum on each user input
        /// and on each config change; each falls back to 0 when its key is not found.
        /// </summary>
        private decimal m_MaxNum;
        private decimal m_MinNum;
        private decimal m_DefNumVal;
        /// <summary>
        /// Decimal count read from the "Dec" key, 4 when the key is not found; ChangeConfigValues
        /// can replace it.
        /// </summary>
        private int m_MaxDecimalCount;
        /// <summary>
        /// Text used in place of an empty user input; null means empty input is rejected with
        /// InvalidInputZeroData.
        /// </summary>
        protected string m_Default;
        /// <summary>
        /// Converter used for every text/number step of this item, for user values and ECR values
        /// alike.
        /// </summary>
        private IIOConvNumTxt m_NumConv;

        /// <summary>
        /// A config string without any of these keys gives min 0, max 0, default 0, 4 decimals and
        /// no default text. f_StringSeparator is not stored, so number values are never enclosed by
        /// a separator.
        /// </summary>
        public CNumberDataHeadItem(IIOConvNumTxt f_NumConv, string f_StringSeparator, string f_CfgString)
        {
            m_NumConv = f_NumConv;

            eGRetVal l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Max", out m_MaxNum);
            if (l_RetVal != eGRetVal.AllOk)
                m_MaxNum = 0;

            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Min", out m_MinNum);
            if (l_RetVal != eGRetVal.AllOk)
                m_MinNum = 0;

            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Def", out m_DefNumVal);
            if (l_RetVal != eGRetVal.AllOk)
                m_DefNumVal = 0;

            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Dec", out m_MaxDecimalCount);
            if (l_RetVal != eGRetVal.AllOk)
                m_MaxDecimalCount = 4;

            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "DefStr", out m_Default);
            if (l_RetVal != eGRetVal.AllOk)
                m_Default = null;
        }

        /// <summary>
        /// Setzt den Inhalt über einen textuellen Wert
        /// </summary>
        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            // The read-only check comes first, so a read-only item keeps its stored value
            // untouched.
            if (this.ReadOnly)
                return this.SetErrorReadOnly();

            string l_Value = f_UserValue;
            // Null or empty input is replaced by m_Default when one is configured; for example,
            // with DefStr set to 0 the empty input is converted as "0".
            if (String.IsNullOrEmpty(f_UserValue))
            { // Empty --> Default oder Error
                if (m_Default == null)
                    return this.SetErrorTextInvalidData(eGRetVal.InvalidInputZeroData);
                else
                    l_Value = m_Default;
            }
            decimal l_Value2;
            // UserStrToNum receives the current min, max and default and gives the parsed decimal;
            // the stored text is built from that number, not from the raw input.
            eGRetVal l_RetVal = m_NumConv.UserStrToNum(l_Value, out l_Value2, m_MinNum, m_MaxNum, m_DefNumVal);
            // The old value is cleared before the result is checked, so a rejected input leaves
            // m_DataValue null rather than keeping the previous number.
            m_DataValue = null;
            if (l_RetVal == eGRetVal.AllOk)
                m_DataValue = m_NumConv.NumToStr(l_Value2);
            else
            { // Error: wenn Wert leer, dann extra Fehlermeldung anzeigen
                // When an empty input was swapped for m_Default and that default is rejected, the
                // error is still reported as missing data instead of naming the default text.
                if (String.IsNullOrEmpty(f_UserValue))
                    return this.SetErrorTextInvalidData(eGRetVal.InvalidInputZeroData);
                return this.SetErrorTextInvalidData(l_RetVal, f_UserValue);
            }
            m_AdvancedErrorMessage = null;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Liefert den textuellen Wert des Inhalts
        /// </summary>
        public override string GetDataForUser()
        {
            // Converts the stored internal text to user form through the converter; no separator
            // is added.
            return m_NumConv.ConvNumToUser(m_DataValue);
        }

        /// <summary>
        /// Appends the same text that the string overload returns.
        /// </summary>
        public override void GetDataForUser(StringBuilder f_OutputSting)
        {
            string l_Value = m_NumConv.ConvNumToUser(m_DataValue);
            f_OutputSting.Append(l_Value);
        }

        /// <summary>
        /// Setzt den Inhalt über einen Wert, der vom ECR kommt
        /// </summary>
        public override void SetDataFromEcr(string f_EcrValue)
        {
            // The ECR value is converted and stored without any range check and without looking at
            // ReadOnly.
            m_DataValue = m_NumConv.ConvNumFromEcr(f_EcrValue);
        }

        /// <summary>
        /// Liefert den Wert des Inhalts auf eine Anfrage des ECR
        /// </summary>
        public override string GetDataForEcr()
        {
            // Converts the stored internal text to the ECR form through the converter.
            return m_NumConv.ConvNumToEcr(m_DataValue);
        }

        /// <summary>
        /// Ändert die Konfigurationsparameter für den Wertebereich der Datenklasse
        /// </summary>
        /// <param name="f_NewConfigValues">String mit den neuen Konfigurationsparametern im bereits gewohnten Format</param>
        public override eGRetVal ChangeConfigValues(string f_NewConfigValues, IGetValueByType f_RefValues)
        {
            // Each key missing from the new config keeps the current setting, so a string holding
            // only a new Max changes only that bound. DefStr is not read here, so m_Default stays
            // as it was.
            decimal l_MaxNum;
            eGRetVal l_RetVal = CTableInfo.SplitDataCfg(f_NewConfigValues, "Max", out l_MaxNum);
            if (l_RetVal != eGRetVal.AllOk)
                l_MaxNum = m_MaxNum;

            decimal l_MinNum;
            l_RetVal = CTableInfo.SplitDataCfg(f_NewConfigValues, "Min", out l_MinNum);
            if (l_RetVal != eGRetVal.AllOk)
                l_MinNum = m_MinNum;

            decimal l_DefNumVal;
            l_RetVal = CTableInfo.SplitDataCfg(f_NewConfigValues, "Def", out l_DefNumVal);
            if (l_RetVal != eGRetVal.AllOk)
                l_DefNumVal = m_DefNumVal;

            int l_MaxDecimalCount;
            l_RetVal = CTableInfo.SplitDataCfg(f_NewConfigValues, "Dec", out l_MaxDecimalCount);
            if (l_RetVal != eGRetVal.AllOk)
                l_MaxDecimalCount = m_MaxDecimalCount;

            // danach Check, ob der Wert noch immer OK ist.
            // wenn nicht, dann Fehlermeldung, sonst Werte eintragen
            decimal l_Value;
            // The current value, in user form, is run through UserStrToNum again with the new
            // bounds. If it is rejected, an error is returned and none of the new settings is
            // applied.
            string l_OldValue = GetDataForUser();
            l_RetVal = m_NumConv.UserStrToNum(l_OldValue, out l_Value, l_MinNum, l_MaxNum, l_DefNumVal);

            if (l_RetVal != eGRetVal.AllOk)
                return this.SetErrorTextInvalidData(l_RetVal, l_OldValue);

            // The fields are written only after the check passes, so a rejected change leaves all
            // four settings as they were.
            m_MaxNum = l_MaxNum;
            m_MinNum = l_MinNum;
            m_DefNumVal = l_DefNumVal;
            m_MaxDecimalCount = l_MaxDecimalCount;
            m_AdvancedErrorMessage = null;
            return l_RetVal;
        }

    }

    /// <summary>
    /// interne Klasse für einen IP-Adresseingabe. 
    /// </summary>
    [DebuggerDisplay("IP{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq}{DispFixFlg, nq}")]
    internal sealed class CIP_DataHeadItem : CDataHeadItem
    {
        /// <summary>
        /// Text placed before and after the value in user output; null or empty means no enclosing.
        /// </summary>
        private string m_StringSeparator;

        /// <summary>
        /// The config string is not read, so this item has no range or default settings.
        /// </summary>
        public CIP_DataHeadItem(string f_StringSeparator, string f_CfgString)
        {
            m_StringSeparator = f_StringSeparator;
        }

        /// <summary>
        /// Setzt den Inhalt über einen textuellen Wert
        /// </summary>
        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if (this.ReadOnly)
                return this.SetErrorReadOnly();
            if (String.IsNullOrEmpty(f_UserValue))
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputZeroData);

            // The result of GetIPv4str is stored directly. A null result is reported as a wrong
            // data type and leaves m_DataValue null.
            m_DataValue = CTextConvert.GetIPv4str(f_UserValue);
            if (m_DataValue == null)
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataType, f_UserValue);

            m_AdvancedErrorMessage = null;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Liefert den textuellen Wert des Inhalts
        /// </summary>
        public override string GetDataForUser()
        {
            // With separator "'" and stored value "abc", the result is "'abc'"; without a
            // separator the raw value is returned.
            if (String.IsNullOrEmpty(m_StringSeparator))
                return m_DataValue;
            else
                return m_StringSeparator + m_DataValue + m_StringSeparator;
        }

        /// <summary>
        /// Appends the same text that the string overload returns, in three pieces so that no
        /// joined string is built.
        /// </summary>
        public override void GetDataForUser(StringBuilder f_OutputSting)
        {
            if (String.IsNullOrEmpty(m_StringSeparator))
                f_OutputSting.Append(m_DataValue);
            else
            {
                f_OutputSting.Append(m_StringSeparator);
                f_OutputSting.Append(m_DataValue);
                f_OutputSting.Append(m_StringSeparator);
            }
        }
    }

    /// <summary>
    /// interne Klasse für einen Listeeingabe (trivial, nicht beschleunigt). So was sollte eigentlich nicht vorkommen müssen!
    /// </summary>
    [DebuggerDisplay("Text_List{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq}{DispFixFlg, nq}")]
    internal class CListDataHeadItem : CDataHeadItem
    {
        /// <summary>
        /// Entries of the "List" key split at ';'. It stays null when the key is not found, and
        /// every lookup then fails.
        /// </summary>
        protected string[] m_ValuesList;
        protected string m_StringSeparator;

        public CListDataHeadItem(string f_StringSeparator, string f_CfgString)
        {
            m_StringSeparator = f_StringSeparator;

            string l_Value;
            // For example, "Red;Green;Blue" gives three entries with indexes 0 to 2. A trailing
            // ';' would add an empty final entry.
            eGRetVal l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "List", out l_Value);
            if (l_RetVal == eGRetVal.AllOk)
                m_ValuesList = l_Value.Split(';');
        }

        /// <summary>
        /// Linear search that returns the index of the first entry equal to the name, ignoring
        /// case, so "green" finds "Green" at 1. A null list, a null name, no match or any exception
        /// gives -1.
        /// </summary>
        protected int GetIDfromList(string f_ListName)
        {
            try
            {
                if (m_ValuesList == null || f_ListName == null)
                    return -1;
                for (int i = 0; i < m_ValuesList.Length; i++)
                {
                    string l_ListValue = m_ValuesList[i];
                    if (l_ListValue != null && l_ListValue.Equals(f_ListName, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }
            catch
            { }
            return -1;
        }

        /// <summary>
        /// Reverse of GetIDfromList: it parses the text as an index and returns that entry, so "1"
        /// gives "Green". An index that cannot be resolved is returned unchanged, for example "7"
        /// for a three-entry list, non-numeric text, or a negative number whose array access
        /// throws.
        /// </summary>
        protected string GetTextFromList(string f_ListID)
        {
            try
            {
                if (m_ValuesList == null || f_ListID == null || f_ListID == "")
                    return f_ListID;
                int l_ListID = Int32.Parse(f_ListID);
                if (l_ListID >= m_ValuesList.Length)
                    return f_ListID;
                return m_ValuesList[l_ListID];
            }
            catch
            {
                return f_ListID;
            }
        }

        /// <summary>
        /// Setzt den Inhalt über einen textuellen Wert
        /// </summary>
        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if (this.ReadOnly)
                return this.SetErrorReadOnly();
            // Text rejected by IsInvalidCharacter is refused before the list lookup.
            if( CTextConvert.IsInvalidCharacter(f_UserValue) )
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            // Matching ignores case, but the stored value is the entry as configured, so input
            // "green" stores "Green".
            int l_Value = this.GetIDfromList(f_UserValue);
            if (l_Value < 0)
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            m_DataValue = m_ValuesList[l_Value];
            m_AdvancedErrorMessage = null;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Liefert den textuellen Wert des Inhalts
        /// </summary>
        public override string GetDataForUser()
        {
            // Encloses the stored entry in the separator when one is set.
            if (String.IsNullOrEmpty(m_StringSeparator))
                return m_DataValue;
            else
                return m_StringSeparator + m_DataValue + m_StringSeparator;
        }

        /// <summary>
        /// Appends the same text that the string overload returns.
        /// </summary>
        public override void GetDataForUser(StringBuilder f_OutputSting)
        {
            if (String.IsNullOrEmpty(m_StringSeparator))
                f_OutputSting.Append(m_DataValue);
            else
            {
                f_OutputSting.Append(m_StringSeparator);
                f_OutputSting.Append(m_DataValue);
                f_OutputSting.Append(m_StringSeparator);
            }
        }
    }

    /// <summary>
    /// interne Klasse für einen Listeeingabe (!) mit internen Zahlen (trivial, nicht beschleunigt).
    /// </summary>
    [DebuggerDisplay("ID_List{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq}{DispFixFlg, nq}")]
    internal sealed class CIdListDataHeadItem : CListDataHeadItem
    {
        /// <summary>
        /// When true, a number may be entered instead of a list name.
        /// </summary>
        private Boolean m_AllowID;
        /// <summary>
        /// Range for numbers entered under AllowID, read with f_RefValues passed to SplitDataCfg.
        /// </summary>
        private int m_MaxID;
        private int m_MinID;

        /// <summary>
        /// The base constructor has already split the "List" key. This constructor adds the AllowID
        /// flag and the ID range.
        /// </summary>
        public CIdListDataHeadItem(IGetValueByType f_RefValues, string f_StringSeparator, string f_CfgString)
            : base(f_StringSeparator, f_CfgString)
        {
            m_StringSeparator = f_StringSeparator;

            m_AllowID = false;
            string l_Value;
            eGRetVal l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "AllowID", out l_Value);
            if (l_RetVal == eGRetVal.AllOk)
                m_AllowID = CIOConvNumTxt.IsTrue(l_Value);

            // Min falls back to 0 when its lookup fails.
            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Min", out m_MinID, f_RefValues);
            if (l_RetVal != eGRetVal.AllOk)
                m_MinID = 0;
            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Max", out m_MaxID, f_RefValues);
            if (l_RetVal != eGRetVal.AllOk)
            {
                // Without "Max", the upper bound is the last entry counted from m_MinID. With Min 0
                // and three entries this gives 2.
                if (m_ValuesList != null)
                    m_MaxID = m_MinID + m_ValuesList.Length - 1;
                else
                    m_MaxID = 0;
            }
        }

        /// <summary>
        /// Setzt den Inhalt über einen textuellen Wert
        /// </summary>
        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if( this.ReadOnly )
                return this.SetErrorReadOnly();
            if( CTextConvert.IsInvalidCharacter(f_UserValue) )
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            //List-werung ist immer Name!!!
            int l_IntValue = this.GetIDfromList(f_UserValue);

            // The numeric path is tried only when AllowID is set and no name matched, so a name
            // always takes precedence. With "Red;Green", input "Green" gives 1, and with AllowID
            // set, input "5" is passed to GetID.
            if (m_AllowID && l_IntValue < 0)
            {
                l_IntValue = CIOConvNumTxt.GetID(f_UserValue);
                // The range is applied only when at least one bound is above 0. With Min 0 and Max
                // 2, the value 5 becomes -1 and is rejected. With a one-entry list and no Max,
                // both bounds are 0, so numbers are not range-checked.
                if (m_MinID > 0 || m_MaxID > 0)
                    if (l_IntValue < m_MinID || l_IntValue > m_MaxID)
                        l_IntValue = -1;
            }

            if (l_IntValue < 0)
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            // Unlike the base class, the index is stored as decimal text, for example "1" for
            // "Green". GetTextFromList maps it back for display.
            m_DataValue = l_IntValue.ToString();
            m_AdvancedErrorMessage = null;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Liefert den textuellen Wert des Inhalts
        /// </summary>
        public override string GetDataForUser()
        {
            // The stored index is mapped back to its name. An index outside the list, such as an
            // AllowID number 5 with three entries, is shown as the number itself.
            string l_Value = GetTextFromList(m_DataValue);
            if (String.IsNullOrEmpty(m_StringSeparator))
                return l_Value;
            else
                return m_StringSeparator + l_Value + m_StringSeparator;
        }

        /// <summary>
        /// Calls GetTextFromList in each branch and appends the same text that the string overload
        /// returns.
        /// </summary>
        public override void GetDataForUser(StringBuilder f_OutputSting)
        {
            if (String.IsNullOrEmpty(m_StringSeparator))
                f_OutputSting.Append(GetTextFromList(m_DataValue));
            else
            {
                f_OutputSting.Append(m_StringSeparator);
                f_OutputSting.Append(GetTextFromList(m_DataValue));
                f_OutputSting.Append(m_StringSeparator);
            }
        }
    }

    /// <summary>
    /// interne Klasse für einen Datumseingabe
    /// </summary>
    [DebuggerDisplay("Date{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq}{DispFixFlg, nq}")]
    internal sealed class CDateDataHeadItem : CDataHeadItem
    {
        /// <summary>
        /// Year bounds, 2000 to 2099 when the keys are not found. User input is checked against
        /// them, and m_MinYear also anchors the century for six-digit ECR dates.
        /// </summary>
        private int m_MaxYear;
        private int m_MinYear;
        /// <summary>
        /// Only the value 6 changes ECR output, by dropping the century; the fallback is 8.
        /// </summary>
        private int m_InternalLength; // Ausgabe-Länge
        /// <summary>
        /// (char)0 means no separator is configured, and ECR values then pass without separator
        /// handling.
        /// </summary>
        private char m_EcrDateSeparator;  // Trennzeichen beim Umwandeln
        private string m_StringSeparator;  // Trennzeichen zwischen mehren Werten

        public CDateDataHeadItem(string f_StringSeparator, string f_CfgString)
            : base()
        {
            m_StringSeparator = f_StringSeparator;

            eGRetVal l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Max", out m_MaxYear);
            if (l_RetVal != eGRetVal.AllOk)
                m_MaxYear = 2099;

            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Min", out m_MinYear);
            if (l_RetVal != eGRetVal.AllOk)
                m_MinYear = 2000;

            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Len", out m_InternalLength);
            if (l_RetVal != eGRetVal.AllOk)
                m_InternalLength = 8; // 8

            // The sentinel (char)0 stays unless "Sep" gives exactly one character; longer or empty
            // values are ignored.
            m_EcrDateSeparator = (char)0;
            // A one-character "Sep" value is the register's date separator. The incoming
            // f_StringSeparator parameter is reused as the out variable, and m_StringSeparator has
            // already been copied from it above.
            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Sep", out f_StringSeparator);
            if (l_RetVal == eGRetVal.AllOk)
                if (f_StringSeparator != null)
                    if (f_StringSeparator.Length == 1)
                        m_EcrDateSeparator = f_StringSeparator[0];
        }

        /// <summary>
        /// Prüft einen Tag auf Richtigkeit des Datums.
        /// </summary>
        public static eGRetVal TestValidDate(int f_Day, int f_Month, int f_Year)
        {
            // Day 1..31 is checked first, then the month's own limit. A month of 0 or above 12 is
            // rejected in the default branch.
            if( f_Day < 1 || f_Day > 31 )
                return eGRetVal.InvalidInputDataValue;

            int l_Maxday = 0;
            switch (f_Month)   // https://pl.wikipedia.org/wiki/Rok_przest%C4%99pny
            {
                case 1:   // wszystkie -----
                case 3:   // ------------
                case 5:   // instytucje ---
                case 7:   // używają -----
                case 8:   // ------------
                case 10:  // kalendarza ---
                case 12:  // gregoriańskiego
                    l_Maxday = 31;
                    break;
                case 4:
                case 6:
                case 9:
                case 11:
                    l_Maxday = 30;
                    break;
                // February has 29 days in a year divisible by 4, unless the year is divisible by
                // 100 but not by 400: 2024 gives 29, 1900 gives 28, 2000 gives 29.
                case 2:
                    l_Maxday = 28;
                    if (f_Year % 4 == 0)
                        if (f_Year % 100 != 0)  // to jes tak, że rok z zasady nie jest przestępny,
                            l_Maxday = 29;      // ale jeżeli jest podzielny przez 4...
                        else if (f_Year % 400 != 0) // ...to jeżeli jest także podzielny przez 100,
                            l_Maxday = 28;           // to nie jest, chyba ze przez 400
                        else
                            l_Maxday = 29;
                    break;
                default:
                    return eGRetVal.InvalidInputDataValue;
            }
            // For example, 31 April gives a maximum of 30 and is rejected here.
            if (f_Day > l_Maxday)
                return eGRetVal.InvalidInputDataValue;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Convert DD.MM.YY bzw. MM.DD.RRRR to DDMMYYYY bzw. MMDDRRRR
        /// </summary>
        public static String RemoveDateSeparator(String f_Date, char f_DateSeparator)
        {
            // Splits at the separator into exactly three parts and pads day and month to two
            // digits: "5.3.2024" with '.' gives "05032024", and "15.03.24" gives "150324". Parts
            // are not checked for digits. Null or empty input is returned unchanged; any other
            // shape gives null.
            if (f_Date == null || f_Date == "")
                return f_Date;

            String[] l_DateArray = f_Date.Split(f_DateSeparator);
            if (l_DateArray.Length != 3)
                return null;

            if (l_DateArray[0].Length > 2 || l_DateArray[1].Length > 2 || l_DateArray[2].Length > 4)
                return null;

            if (l_DateArray[0].Length < 1 || l_DateArray[1].Length < 1 || l_DateArray[2].Length < 1)
                return null;

            if (l_DateArray[0].Length == 1)
                f_Date = "0" + l_DateArray[0];
            else
                f_Date = l_DateArray[0];

            if (l_DateArray[1].Length == 1)
                f_Date = f_Date + "0" + l_DateArray[1];
            else
                f_Date = f_Date + l_DateArray[1];

            // A three-digit year such as "202" passes the length checks above but is rejected
            // here, because only two or four digits are kept.
            if (l_DateArray[2].Length == 2 || l_DateArray[2].Length == 4)
                f_Date = f_Date + l_DateArray[2];
            else
                return null;

            return f_Date;
        }

        /// <summary>
        /// Convert DDMMYYYY bzw. MMDDYYYY to DD.MM.RRRR pr. MM.DD.YYYY
        /// </summary>
        public static String AddDateSeparator(String f_Date, String f_DateSeparator)
        {
            // Inserts the separator after the second and fourth characters: "15032024" with "."
            // gives "15.03.2024", and "150324" gives "15.03.24". Input shorter than 6 characters,
            // or a null separator, returns the input unchanged.
            if (f_Date == null || f_Date.Length < 6 || f_DateSeparator == null)
                return f_Date;

            return f_Date.Substring(0, 2) + f_DateSeparator + f_Date.Substring(2, 2) + f_DateSeparator + f_Date.Substring(4);
        }

        /// <summary>
        /// Setzt den Inhalt über einen textuellen Wert
        /// </summary>
        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            // User input must be exactly eight characters in day, month, year order; separated
            // forms are not accepted here.
            if (this.ReadOnly)
                return this.SetErrorReadOnly();

            // Cleared first, so every rejected input leaves the item without a value.
            m_DataValue = null;
            if (f_UserValue.Length != 8)
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            eGRetVal l_RetVal = CIOConvNumTxt.TestBarcode(f_UserValue, 8);
            if (l_RetVal != eGRetVal.AllOk)
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            try
            {
                int l_Day = Int32.Parse(f_UserValue.Substring(0, 2));
                int l_Month = Int32.Parse(f_UserValue.Substring(2, 2));
                int l_Year = Int32.Parse(f_UserValue.Substring(4, 4));
                // The year range is checked before the calendar, so "31022101" with Max 2099
                // reports out of range rather than an invalid day.
                if (l_Year > m_MaxYear || l_Year < m_MinYear)
                    l_RetVal = eGRetVal.InvalidInputValueOutOfRange;
                else
                    l_RetVal = TestValidDate(l_Day, l_Month, l_Year);

                if (l_RetVal == eGRetVal.AllOk)
                {
                    m_DataValue = f_UserValue;
                    m_AdvancedErrorMessage = null;
                    return eGRetVal.AllOk;
                }
            }
            catch
            {
                // Parse failures, such as non-digit text, are reported as invalid data.
                l_RetVal = eGRetVal.InvalidInputDataValue;
            }

            m_DataValue = null;
            return this.SetErrorTextInvalidData(l_RetVal, f_UserValue);
        }

        /// <summary>
        /// Liefert den textuellen Wert des Inhalts
        /// </summary>
        public override string GetDataForUser()
        {
            if (String.IsNullOrEmpty(m_StringSeparator))
                return m_DataValue;
            else
                return m_StringSeparator + m_DataValue + m_StringSeparator;
        }

        public override void GetDataForUser(StringBuilder f_OutputSting)
        {
            if (String.IsNullOrEmpty(m_StringSeparator))
                f_OutputSting.Append(m_DataValue);
            else
            {
                f_OutputSting.Append(m_StringSeparator);
                f_OutputSting.Append(m_DataValue);
                f_OutputSting.Append(m_StringSeparator);
            }
        }

        public override void SetDataFromEcr(string f_EcrValue)
        {
            // convert Format <TT.MM.YY> with optional separator to <TTMMYYYY> if separator exist:
            if (m_EcrDateSeparator != (char)0)
                f_EcrValue = RemoveDateSeparator(f_EcrValue, m_EcrDateSeparator);
            // RemoveDateSeparator gives null for a malformed separated value, and that clears the
            // item.
            if (f_EcrValue == null)
            {
                m_DataValue = null;
                return;
            }

            // special case Null-Date - same in 4 and 8.
            if (f_EcrValue == "000000")
            {
                // Widened to eight zeros directly, because the century logic below would store the
                // six zeros unchanged.
                m_DataValue = "00000000";
                return;
            }

            // A six-character DDMMYY value gets a four-digit year from a window starting at
            // m_MinYear. With Min 2000, "150324" becomes "15032024". With Min 1950, "150349"
            // becomes 2049 and "150351" becomes 1951.
            if (f_EcrValue.Length == 6)
            {
                try
                {
                    m_DataValue = f_EcrValue.Substring(0, 4);
                    int l_TmpInt = Int32.Parse(m_DataValue);
                    // The century is added only when both the day part and the month part of the
                    // first four digits are non-zero. For "150024" the number is 1500, whose last
                    // two digits are 0, so the six characters are stored unchanged.
                    if (l_TmpInt / 100 > 0 && l_TmpInt % 100 > 0)
                    {
                        l_TmpInt = Int32.Parse(f_EcrValue.Substring(4));
                        if (l_TmpInt >= m_MinYear % 100)
                            l_TmpInt = l_TmpInt + m_MinYear / 100 * 100;
                        else
                            l_TmpInt = l_TmpInt + (m_MinYear / 100 + 1) * 100;
                        // "D4" pads the year to four digits, keeping the stored value at eight
                        // characters.
                        m_DataValue = m_DataValue + l_TmpInt.ToString("D4");
                    }
                    else
                        m_DataValue = f_EcrValue;
                }
                catch
                {
                    // Text that does not parse is stored as received.
                    m_DataValue = f_EcrValue;
                }
            }
            else
                m_DataValue = f_EcrValue;
        }

        /// <summary>
        /// Liefert den Wert des Inhalts auf eine Anfrage des ECR
        /// </summary>
        public override string GetDataForEcr()
        {
            string l_returnValue;
            // For length 6 the century digits are dropped, so "15032024" goes out as "150324".
            // This assumes m_DataValue already has 8 characters; a shorter value would throw. No
            // value gives null.
            if (m_DataValue == null)
                return null;
            if (m_InternalLength == 6)
                l_returnValue = m_DataValue.Substring(0, 4) + m_DataValue.Substring(6);
            else
                l_returnValue = m_DataValue;

            // After any shortening, the separator is inserted by AddDateSeparator, so "150324"
            // with '.' is sent as "15.03.24".
            if (m_EcrDateSeparator == (char)0)
                return l_returnValue;
            else
                return AddDateSeparator(l_returnValue, m_EcrDateSeparator.ToString());
        }
    }

    /// <summary>
    /// interne Klasse für einen Zeiteingabe
    /// </summary>
    [DebuggerDisplay("Time{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue, nq}{DispFixFlg, nq}")]
    internal sealed class CTimeDataHeadItem : CDataHeadItem
    {
        /// <summary>
        /// Device length for ECR output; the fallback is 6, and only 4 and 6 change the output.
        /// </summary>
        private int m_InternalLength; // Ausgabe-Länge
        private char m_EcrTimeSeparator;      // Trennzeichen beim Umwandeln
        private string m_StringSeparator;    // Trennzeichen zwischen mehren Werten

        public CTimeDataHeadItem(string f_StringSeparator, string f_CfgString)
            : base()
        {
            m_StringSeparator = f_StringSeparator;

            // Without "Len" the ECR side uses HHMMSS.
            eGRetVal l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Len", out m_InternalLength);
            if (l_RetVal != eGRetVal.AllOk)
                m_InternalLength = 6;

            m_EcrTimeSeparator = (char)0;
            // A one-character "Sep" value is the register's time separator. The parameter is
            // reused as the out variable after m_StringSeparator has been set from it.
            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Sep", out f_StringSeparator);
            if (l_RetVal == eGRetVal.AllOk)
                if (f_StringSeparator != null)
                    if (f_StringSeparator.Length == 1)
                        m_EcrTimeSeparator = f_StringSeparator[0];
        }

        /// <summary>
        /// Prüft eine Zeit auf Richtigkeit
        /// </summary>
        public static eGRetVal TestValidTime(int f_Hour, int f_Min, int f_Sec)
        {
            // Hours must be 0..23, and minutes and seconds 0..59; "2360" fails on the minutes.
            if (f_Hour < 0 || f_Hour > 23)
                return eGRetVal.InvalidInputDataValue;
            if (f_Min < 0 || f_Min > 59)
                return eGRetVal.InvalidInputDataValue;
            if (f_Sec < 0 || f_Sec > 59)
                return eGRetVal.InvalidInputDataValue;
            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Convert HH:MM:SS (with char-separator) to HHMMSS 
        /// </summary>
        public static String RemoveTimeSeparator(String f_Time, char f_TimeSeparator)
        {
            // Accepts two or three parts of one or two characters each and pads each to two: "9:5"
            // gives "0905", and "12:30:7" gives "123007". Other part counts or lengths give null;
            // null or empty input is returned unchanged.
            if (f_Time == null || f_Time == "")
                return f_Time;

            String[] l_TimeArray = f_Time.Split(f_TimeSeparator);

            switch (l_TimeArray.Length)
            {
                case 3:
                    if (l_TimeArray[2].Length > 2 || l_TimeArray[2].Length < 1)
                        return null;
                    // Falls through so that three-part input also gets the hour and minute length
                    // checks.
                    goto case 2;
                case 2:
                    if (l_TimeArray[0].Length > 2 || l_TimeArray[1].Length > 2)
                        return null;
                    break;
                default:
                    return null;
            }
            if (l_TimeArray[0].Length < 1 || l_TimeArray[1].Length < 1)
                return null;

            if (l_TimeArray[0].Length == 1)
                f_Time = "0" + l_TimeArray[0];
            else
                f_Time = l_TimeArray[0];

            if (l_TimeArray[1].Length == 1)
                f_Time = f_Time + "0" + l_TimeArray[1];
            else
                f_Time = f_Time + l_TimeArray[1];

            if (l_TimeArray.Length == 3)
            {
                if (l_TimeArray[2].Length == 1)
                    f_Time = f_Time + "0" + l_TimeArray[2];
                else
                    f_Time = f_Time + l_TimeArray[2];
            }

            return f_Time;
        }

        /// <summary>
        /// Convert HHMMSS (HHMM) to HH:MM:SS
        /// </summary>
        public static String AddTimeSeparator(String f_Time, String f_TimeSeparator)
        {
            // "1230" gives "12:30" and "123007" gives "12:30:07". Any other length, or a null
            // separator, returns the input unchanged.
            if (f_Time == null || f_Time.Length < 4 || f_TimeSeparator == null)
                return f_Time;

            if( f_Time.Length == 4 )
                return f_Time.Substring(0, 2) + f_TimeSeparator + f_Time.Substring(2);
            if( f_Time.Length != 6 )
                return f_Time;
            return f_Time.Substring(0, 2) + f_TimeSeparator + f_Time.Substring(2, 2) + f_TimeSeparator + f_Time.Substring(4);

        }

        /// <summary>
        /// Setzt den Inhalt über einen textuellen Wert
        /// </summary>
        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if( this.ReadOnly )
                return this.SetErrorReadOnly();
 
            m_DataValue = null;
            // User input is HHMM or HHMMSS without separators; any other length is rejected.
            if (f_UserValue.Length != 6 && f_UserValue.Length != 4)
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            eGRetVal l_RetVal = CIOConvNumTxt.TestBarcode(f_UserValue, 6);
            if (l_RetVal != eGRetVal.AllOk)
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            try
            {
                int l_Hour = Int32.Parse(f_UserValue.Substring(0, 2));
                int l_Min = Int32.Parse(f_UserValue.Substring(2, 2));
                int l_Sec;
                // Four-character input is checked with 0 seconds, but the stored value keeps its
                // four characters.
                if (f_UserValue.Length == 6) l_Sec = Int32.Parse(f_UserValue.Substring(4, 2));
                else l_Sec = 0;
                l_RetVal = TestValidTime(l_Hour, l_Min, l_Sec);
                if (l_RetVal == eGRetVal.AllOk)
                {
                    // The text is stored as entered, so "1230" stays four characters and
                    // GetDataForEcr pads it when six are required.
                    m_DataValue = f_UserValue;
                    m_AdvancedErrorMessage = null;
                    return eGRetVal.AllOk;
                }
            }
            catch
            {
                l_RetVal = eGRetVal.InvalidInputDataValue;
            }

            // Reached after a failed range check or a parse exception.
            m_DataValue = null;
            return this.SetErrorTextInvalidData(l_RetVal, f_UserValue);
        }

        public override string GetDataForUser()
        {
            // Encloses the stored time in the separator when one is set.
            if (String.IsNullOrEmpty(m_StringSeparator))
                return m_DataValue;
            else
                return m_StringSeparator + m_DataValue + m_StringSeparator;
        }

        public override void GetDataForUser(StringBuilder f_OutputSting)
        {
            if (String.IsNullOrEmpty(m_StringSeparator))
                f_OutputSting.Append(m_DataValue);
            else
            {
                f_OutputSting.Append(m_StringSeparator);
                f_OutputSting.Append(m_DataValue);
                f_OutputSting.Append(m_StringSeparator);
            }
        }

        public override string GetDataForEcr()
        {
            // The time is adapted to the configured device length: HHMMSS is cut to HHMM, and HHMM
            // is padded with "00" seconds. No value gives null.
            if (m_DataValue == null)
                return null;
            // With length 4, "123007" is sent as "1230"; every other combination of stored and
            // device length passes unchanged.
            if (m_InternalLength == 4 && m_DataValue.Length == 6)
                return m_DataValue.Substring(0, 4);
            if (m_InternalLength == 6 && m_DataValue.Length == 4)
                return m_DataValue + "00";
            return m_DataValue;
        }
    }

    /// <summary>
    /// interne Klasse für die Substitution von Werten
    /// </summary>
    [DebuggerDisplay("Substitution{DispROflg, nq}: {EcrHeader, nq} = {m_DataValue}{DispFixFlg, nq}")]
    internal sealed class CSubstDataHeadItem : CDataHeadItem
    {
        // Spezielle Werte
        private string[] m_SubstituteList;  // String-Array mit 1er, 3er oder 4er Gruppen: "<KeyTxt1>;<KeyInt2>;<UserText3>;"
        /// <summary>
        /// Text placed before and after the displayed value; null or empty means no enclosing.
        /// </summary>
        private string m_StringSeparator;
        /// <summary>
        /// Length limit passed to Substitue; 0 when "Len" is not found.
        /// </summary>
        private int m_MaxLen;
        /// <summary>
        /// True when "Type" is 1 or is not found; input that Substitue cannot map is then rejected.
        /// Any other Type accepts such input.
        /// </summary>
        private bool m_OneOfList;

        /// <summary>
        /// Initialisier die Datenklasse
        /// </summary>
        /// <param name="f_StringSeparator">der Stringzeichen-Konvertierfunktion vom Drucker zum ECR</param>
        public CSubstDataHeadItem(string f_StringSeparator, string f_CfgString)
        {
            m_StringSeparator = f_StringSeparator;

            // Konfigurationsparameter
            eGRetVal l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Len", out m_MaxLen);
            if (l_RetVal != eGRetVal.AllOk)
                m_MaxLen = 0;
            string l_SubstituteString;
            // The key is looked up with its colon. Its value is split at ';', and the list stays
            // null when the key is not found.
            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Subst:", out l_SubstituteString);
            if (l_RetVal == eGRetVal.AllOk)
                m_SubstituteList = l_SubstituteString.Split(';');
            int l_SubstValue;
            l_RetVal = CTableInfo.SplitDataCfg(f_CfgString, "Type", out l_SubstValue);
            if (l_RetVal == eGRetVal.AllOk)
                m_OneOfList = (l_SubstValue == 1);
            else
                m_OneOfList = true;
        }

        /// <summary>
        /// Setzt den Inhalt über einen textuellen Wert
        /// </summary>
        public override eGRetVal SetDataFromUser(string f_UserValue)
        {
            if( this.ReadOnly )
                return this.SetErrorReadOnly();
            if( CTextConvert.IsInvalidCharacter(f_UserValue) )
                return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            m_AdvancedErrorMessage = null;
            // Substitue writes m_DataValue through its out parameter before the result is checked,
            // so even a rejected input has already replaced the stored value, and with m_OneOfList
            // false the call returns AllOk.
            if (!CTextConvert.Substitue(f_UserValue, m_SubstituteList, false, m_MaxLen, out m_DataValue))
                if (m_OneOfList)
                    return this.SetErrorTextInvalidData(eGRetVal.InvalidInputDataValue, f_UserValue);

            return eGRetVal.AllOk;
        }

        /// <summary>
        /// Liefert den textuellen Wert des Inhalts
        /// </summary>
        public override string GetDataForUser()
        {
            // Display text comes from Substitue called with true over the same list, where
            // SetDataFromUser passed false, and it is then enclosed in the separator when one is
            // set.
            string l_Value = CTextConvert.Substitue(m_DataValue, m_SubstituteList, true);
            if (String.IsNullOrEmpty(m_StringSeparator))
                return l_Value;
            else
                return m_StringSeparator + l_Value + m_StringSeparator;
        }

        /// <summary>
        /// Appends the same text that the string overload returns.
        /// </summary>
        public override void GetDataForUser(StringBuilder f_OutputSting)
        {
            if (String.IsNullOrEmpty(m_StringSeparator))
                f_OutputSting.Append(CTextConvert.Substitue(m_DataValue, m_SubstituteList, true));
            else
            {
                f_OutputSting.Append(m_StringSeparator);
                f_OutputSting.Append(CTextConvert.Substitue(m_DataValue, m_SubstituteList, true));
                f_OutputSting.Append(m_StringSeparator);
            }
        }
    }
}
