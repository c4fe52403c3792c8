/*
 * Loads one table, report or sale-mode definition file at a time and answers typed queries against
 * its lines. LoadTable, LoadReport and LoadSaleMode build a path and share LoadDataFile, which
 * keeps the lines, runs CCashRegCapabilities.VersionFix on them and skips reloading a path already
 * loaded. Lines are read as "Name|Value" properties, "Name|Type|Cfg" header lines whose Cfg is a
 * comma-separated "Key=Value" list, and "a=b" name mappings. The static SplitDataCfg,
 * ProcessVariableValue and ProcessVariableCondition parse values, resolving "$Name" and "*"
 * through an IGetValueByType. GetFirstTableValueCfg and GetNextTableValueCfg walk header lines
 * with a shared cursor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Telbetec.Utils;

namespace Telbetec.RalriNex
{
    [DebuggerDisplay("CTableInfo: Table = {CurrentDataFileName}, Transform = {!m_bDisableTransformation}")]
    internal sealed class CTableInfo : IDisposable
    {
        /// <summary>
        /// Reused for every load; each LoadDataFile opens its file through this one instance.
        /// </summary>
        private CConfigFile m_ConfigFile = null;
        /// <summary>
        /// Lines of the loaded file after version fixing; null when nothing is loaded. Individual
        /// entries may be null.
        /// </summary>
        private String[] m_TableInfo = null;
        /// <summary>
        /// Concatenated directly between the folder and the file name, so it must carry its own
        /// trailing separator, e.g. "Sub\" and "T1" give Tables\Sub\T1.
        /// </summary>
        private String m_DefaultPath;
        /// <summary>
        /// Cursor for GetFirstTableValueCfg and GetNextTableValueCfg, holding the 1-based position
        /// of the last line examined.
        /// </summary>
        private int m_CurrentPosition;
        private bool m_bDisableTransformation;
        public String CurrentDataFileName { get; private set; }

        public CTableInfo(String f_DefaultPath)
        {
            m_ConfigFile = new CConfigFile();
            m_DefaultPath = f_DefaultPath;
            CurrentDataFileName = null;
        }
        //--------------------------------------------------
        public eGRetVal LoadTable(String f_TableName, IDeviceInfo f_DeviceInfo)
        {
            // A missing or unreadable file surfaces as NotSupportedTable; other errors from
            // opening pass through unchanged.
            if (String.IsNullOrEmpty(f_TableName))
                return eGRetVal.InvalidInputZeroData;

            eGRetVal iReturnValue;
            if (String.IsNullOrEmpty(m_DefaultPath))
                iReturnValue = LoadDataFile("Tables\\" + f_TableName, f_DeviceInfo);
            else
                iReturnValue = LoadDataFile("Tables\\" + m_DefaultPath + f_TableName, f_DeviceInfo);

            if (iReturnValue == eGRetVal.NotSupportedOperationParam)
                return eGRetVal.NotSupportedTable;
            else
                return iReturnValue;
        }
        //--------------------------------------------------
        private eGRetVal LoadDataFile(String f_DataName, IDeviceInfo f_DeviceInfo)
        { 
            // Kindof same file
            if (f_DataName.Equals(CurrentDataFileName))
                return eGRetVal.AllOk;

            // Reached only for a path other than the one loaded; the same path returns AllOk above
            // without re-reading, so VersionFix is not rerun for different device info. A failed
            // open leaves the previous lines and name in place.
            eGRetVal iReturnValue = m_ConfigFile.OpenFile(f_DataName);
            // ErrorOpeningFile becomes NotSupportedOperationParam, which each Load method turns
            // into its own not-supported code.
            if (iReturnValue == eGRetVal.ErrorOpeningFile)
                return eGRetVal.NotSupportedOperationParam;
            else if (iReturnValue != eGRetVal.AllOk)
                return iReturnValue;

            // Save file name only when we can read the file
            CurrentDataFileName = f_DataName;

            // Read file
            if (m_ConfigFile.ReadWholeArray(out m_TableInfo))
            {
                // Null lines left by the fix are skipped by the lookups below.
                CCashRegCapabilities.VersionFix(m_TableInfo, f_DeviceInfo);
                return eGRetVal.AllOk;
            }
            else
            {
                // Clearing the name as well lets the next request for the same path try again
                // instead of hitting the cached-name shortcut.
                m_TableInfo = null;
                CurrentDataFileName = null;
                return eGRetVal.NotSupportedOperationParam;
            }
        }
        //--------------------------------------------------
        public eGRetVal LoadReport(String f_ReportName, IDeviceInfo f_DeviceInfo)
        {
            // Same as LoadTable under the Reports folder; an unopenable or unreadable file becomes
            // ReportNotSupported.
            if (String.IsNullOrEmpty(f_ReportName))
                return eGRetVal.InvalidInputZeroData;
            
            eGRetVal iReturnValue;
            if (String.IsNullOrEmpty(m_DefaultPath))
                iReturnValue = LoadDataFile("Reports\\" + f_ReportName, f_DeviceInfo);
            else
                iReturnValue = LoadDataFile("Reports\\" + m_DefaultPath + f_ReportName, f_DeviceInfo);

            if (iReturnValue == eGRetVal.NotSupportedOperationParam)
                return eGRetVal.ReportNotSupported;
            else
                return iReturnValue;
        }
        //--------------------------------------------------
        public eGRetVal LoadSaleMode(String f_ReportName, IDeviceInfo f_DeviceInfo)
        {
            // Same as LoadTable under the Sale folder; an unopenable or unreadable file becomes
            // ReceiptNotSupported.
            if (String.IsNullOrEmpty(f_ReportName))
                return eGRetVal.InvalidInputZeroData;

            eGRetVal iReturnValue;
            if (String.IsNullOrEmpty(m_DefaultPath))
                iReturnValue = LoadDataFile("Sale\\" + f_ReportName, f_DeviceInfo);
            else
                iReturnValue = LoadDataFile("Sale\\" + m_DefaultPath + f_ReportName, f_DeviceInfo);

            if (iReturnValue == eGRetVal.NotSupportedOperationParam)
                return eGRetVal.ReceiptNotSupported;
            else
                return iReturnValue;
        }
        //--------------------------------------
        public void Close()
        {
            // Dropping the name as well as the lines makes IsOpen false and forces the next load
            // of the same path to read the file again.
            m_TableInfo = null;
            CurrentDataFileName = null;
        }
        //--------------------------------------------------
        public bool DisableTransformHead
        {
            // Read by GetMapping, which returns every name unchanged while this is true.
            get { return m_bDisableTransformation; }
            set { m_bDisableTransformation = value; }
        }
        //--------------------------------------------------
        public eGRetVal GetItemByName(String f_Name, out String f_Value)
        {
            // Returns the whole first line starting with "Name|", not just the value after the
            // bar; GetTableProperty and GetTableValueCfg split it further. Names containing '|'
            // are rejected because they could match across the separator.
            f_Value = null;
            // Validate parameters
            if (String.IsNullOrEmpty(f_Name))
                return eGRetVal.InvalidInputZeroData;

            if (m_TableInfo == null)
                return eGRetVal.InternalErrorTableInfo;

            if (f_Name.IndexOf('|') >= 0)
                return eGRetVal.UnknownVariable;

            f_Name += '|';
            for (int i = 0; i < m_TableInfo.Length; i++)
            {
                if ((!String.IsNullOrEmpty(m_TableInfo[i])) && (m_TableInfo[i].StartsWith(f_Name)==true))
                {
                    f_Value = m_TableInfo[i];
                    return eGRetVal.AllOk;
                }
            }
            return eGRetVal.UnknownVariable;
        }
        //--------------------------------------------------
        public eGRetVal GetMapping(String f_SrcName, out String f_DstName, Boolean f_FromUser)
        {
            // Disabled transformation: no mapping.
            if (DisableTransformHead)
            {
                // This returns before validation, so a null name comes back as null with AllOk.
                f_DstName = f_SrcName;
                return eGRetVal.AllOk;
            }

            f_DstName = null;
            // Validate parameters
            if (f_SrcName == null)
                return eGRetVal.InvalidInputZeroData;

            if (m_TableInfo == null)
                return eGRetVal.InternalErrorTableInfo;
            if (f_SrcName.IndexOf('|') >= 0)
                return eGRetVal.UnknownVariable;


            // From user: find a line without '|' that ends in "=Name" and return what precedes
            // '='. Otherwise: find a line starting with "Name=" and return the rest. Example: for
            // line "Qty=Amount", user name "Amount" maps to "Qty", and "Qty" maps to "Amount".
            if (f_FromUser)
            {
                f_SrcName = '=' + f_SrcName;
                foreach (String iList in m_TableInfo)
                {
                    if ((!String.IsNullOrEmpty(iList)) && (iList.IndexOf('|') < 0) && (iList.EndsWith(f_SrcName)))
                    {
                        f_DstName = iList.Substring(0, iList.Length - f_SrcName.Length);
                        return eGRetVal.AllOk;
                    }
                }
            }
            else
            {
                f_SrcName += '=';
                foreach (String iList in m_TableInfo)
                {
                    if ((!String.IsNullOrEmpty(iList)) && (iList.StartsWith(f_SrcName)))
                    {
                        f_DstName = iList.Substring(f_SrcName.Length);
                        return eGRetVal.AllOk;
                    }
                }
            }
            return eGRetVal.UnknownVariable;
        }
        //--------------------------------------------------
        public eGRetVal GetItemByPos(Int32 f_ID, out String f_Value)
        {
            // Positions are 1-based: 1 returns the first line and Count the last. The returned
            // line may be null.
            f_Value = null;

            if (m_TableInfo == null)
                return eGRetVal.InternalErrorTableInfo;

            if (f_ID < 1 || f_ID > m_TableInfo.Length)
                return eGRetVal.IntReqValueOutOfRange;

            f_Value = m_TableInfo[f_ID - 1];
            return eGRetVal.AllOk;
        }
        //--------------------------------------------------
        // get header values and types
        public eGRetVal GetTableProperty(String f_Name, out String f_Value)
        {
            // Only two-part lines count as properties: "Width|40" yields "40", while a three-part
            // header line such as "A|Num|Len=4" yields UnknownVariable.
            eGRetVal iReturn = GetItemByName(f_Name, out f_Value);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            // Transform data
            String[] splitedData = f_Value.Split(new Char[] {'|'});

            // Default value. If something goes wrong return this one
            f_Value = null;

            // Return an error unless we get exactly 1 value!
            if (splitedData.Length != 2)
                return eGRetVal.UnknownVariable;

            f_Value = splitedData[1];
            return eGRetVal.AllOk;
        }
        //--------------------------------------------------
        public eGRetVal GetTableProperty(String f_Name, out Int32 f_nValue)
        {
            f_nValue = 0;
            String iNumberAsStr;

            // Get value from table
            eGRetVal iReturn = GetTableProperty(f_Name, out iNumberAsStr);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            try
            {
                // A parse failure is reported as InvalidValue, unlike a missing name, which keeps
                // GetItemByName's code.
                f_nValue = Int32.Parse(iNumberAsStr);
            }
            catch
            {
                return eGRetVal.InvalidValue;
            }
            return eGRetVal.AllOk;
        }
        //--------------------------------------------------
        public eGRetVal GetTableProperty(String f_Name, out Int32 f_nValue, Int32 f_nReferenceValue)
        {
            return GetTableProperty(f_Name, out f_nValue, new CGetIntValueExt(f_nReferenceValue));
        }
        //--------------------------------------------------
        public eGRetVal GetTableProperty(String f_Name, out Int32 f_nValue, IGetValueByType f_Reference)
        {
            // The property value may use the variable syntax of ProcessVariableValue, e.g.
            // "2*$Rows" or a "min,expr,max" range.
            String iNumberAsStr;

            // Get value from table
            eGRetVal iReturn = GetTableProperty(f_Name, out iNumberAsStr);
            if (iReturn != eGRetVal.AllOk)
            {
                f_nValue = 0;
                return iReturn;
            }

            // Process with variables
            return ProcessVariableValue(iNumberAsStr, out f_nValue, f_Reference);
        }
        //--------------------------------------------------
        public eGRetVal GetTableProperty(String f_Name, out Boolean f_bValue)
        {
            String iNumberAsStr;

            f_bValue = false;
            // Get value from table
            eGRetVal iReturn = GetTableProperty(f_Name, out iNumberAsStr);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            try
            {
                // Text-to-bool conversion is left to CIOConvNumTxt.IsTrue; an exception from it is
                // reported as InvalidValue.
                f_bValue = CIOConvNumTxt.IsTrue(iNumberAsStr);
            }
            catch
            {
                return eGRetVal.InvalidValue;
            }
            return eGRetVal.AllOk;
        }
        //--------------------------------------------------
        public eGRetVal GetTableProperty(String f_Name, out Boolean f_bValue, IGetValueByType f_Reference)
        {
            String iName;

            // The property text is evaluated as a condition, e.g. "$Cols>2"; text without '$'
            // falls back to IsTrue.
            f_bValue = false;
            // Get value from table
            eGRetVal iReturn = GetTableProperty(f_Name, out iName);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            // Process with variables
            return ProcessVariableCondition(iName, out f_bValue, f_Reference);
        }
        //--------------------------------------------------
        public eGRetVal GetTableValueCfg(String f_ItemName, out String f_ValuesList, out eDataTypes f_DataType)
        {
            // f_ValuesList first receives the whole line, then is overwritten with only the Cfg
            // part; the header name is discarded. Example: "Price|Num|Len=8,Dec=2" gives
            // "Len=8,Dec=2" and Number.
            f_DataType = eDataTypes.Unknown;
            eGRetVal iReturn = GetItemByName(f_ItemName, out f_ValuesList);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            return SplitTableLineListToCfg(f_ValuesList, out String f_TableLine_Name, out f_ValuesList, out f_DataType);
        }

        //--------------------------------------------------
        public eGRetVal GetTableValueCfg(String f_ItemName, String f_ValueType, out int f_Value)
        {
            // Looks up one key inside the item's Cfg, e.g. "Dec" in "Len=8,Dec=2" gives 2.
            f_Value = 0;
            eGRetVal iReturn = GetTableValueCfg(f_ItemName, out String iCfg, out eDataTypes f_UnknownType);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            return SplitDataCfg(iCfg, f_ValueType, out f_Value);
        }
        //--------------------------------------------------
        public eGRetVal GetTableValueCfg(String f_ItemName, String f_ValueType, out Int32 f_Value, IGetValueByType f_Reference)
        {
            // Same as the plain integer form, but the value may use the variable syntax of
            // ProcessVariableValue.
            f_Value = 0;
            eGRetVal iReturn = GetTableValueCfg(f_ItemName, out String iCfg, out eDataTypes f_UnknownType);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            return SplitDataCfg(iCfg, f_ValueType, out f_Value, f_Reference);
        }
        //--------------------------------------------------
        public eGRetVal GetTableValueCfg(String f_ItemName, String f_ValueType, out UInt32 f_Value)
        {
            f_Value = 0;
            eGRetVal iReturn = GetTableValueCfg(f_ItemName, out String iCfg, out eDataTypes f_UnknownType);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            return SplitDataCfg(iCfg, f_ValueType, out f_Value);
        }
        //--------------------------------------------------
        public static eGRetVal SplitDataCfg(String f_Cfg, String f_ValueType, out String f_Value)
        {
            // Extracts the value of "Key=" from a comma-separated list. The key matches at the
            // very start or right after a comma, so "Len" does not match "MaxLen=". The value runs
            // to the next comma or the end; an empty value before a comma is InvalidValue, while a
            // trailing "Key=" yields an empty string with AllOk.
            f_Value = null;

            if (String.IsNullOrEmpty(f_Cfg) || String.IsNullOrEmpty(f_ValueType))
                return eGRetVal.InvalidInputZeroData;

            f_ValueType +='=';
            
            // Special workaround for headers!
            int Pos;
            if (f_Cfg.StartsWith(f_ValueType))
                Pos = 0;
            else
            {
                f_ValueType = ',' + f_ValueType;
                // Example: for "Len=8,Dec=2" and key "Dec" the search string is ",Dec=", found at
                // 5, and the text after its 5 characters is "2".
                Pos = f_Cfg.IndexOf(f_ValueType);
            }
            
            if (Pos < 0)
                return eGRetVal.InvalidValue;

            // Remove prefix
            f_Cfg = f_Cfg.Substring(Pos + f_ValueType.Length);
            // Because the value is cut at the first comma, values from here never contain ',', so
            // the range forms of ProcessVariableValue are reachable only through GetTableProperty.
            Pos = f_Cfg.IndexOf(',');

            // Length is 0!
            if (Pos == 0)
                return eGRetVal.InvalidValue;

            if (Pos > 0)
                f_Cfg = f_Cfg.Substring(0, Pos);

            f_Value = f_Cfg;
            return eGRetVal.AllOk;
        }

        public static eGRetVal SplitDataCfg(String f_Cfg, String f_ValueType, out Int32 f_Value)
        {
            f_Value = 0;

            eGRetVal iReturnValue = SplitDataCfg(f_Cfg, f_ValueType, out String iValue);
            if (iReturnValue != eGRetVal.AllOk)
                return iReturnValue;

            // Convert to a number
            try
            {
                // Parse failures, including an empty value, become InvalidValue.
                f_Value = Int32.Parse(iValue);
                return eGRetVal.AllOk;
            }
            catch
            {
                return eGRetVal.InvalidValue;
            }

        }

        public static eGRetVal SplitDataCfg(String f_Cfg, String f_ValueType, out Int32 f_Value, IGetValueByType f_Reference)
        {
            eGRetVal iReturnValue = SplitDataCfg(f_Cfg, f_ValueType, out String iValue);
            if (iReturnValue != eGRetVal.AllOk)
            {
                f_Value = 0;
                return iReturnValue;
            }

            return ProcessVariableValue(iValue, out f_Value, f_Reference);
        }

        public static eGRetVal SplitDataCfg(String f_Cfg, String f_ValueType, out UInt32 f_Value)
        {
            f_Value = 0;

            eGRetVal iReturnValue = SplitDataCfg(f_Cfg, f_ValueType, out String iValue);
            if (iReturnValue != eGRetVal.AllOk)
                return iReturnValue;

            // Convert to a number
            try
            {
                // UInt32.Parse rejects negative text, which also ends as InvalidValue.
                f_Value = UInt32.Parse(iValue);
                return eGRetVal.AllOk;
            }
            catch
            {
                return eGRetVal.InvalidValue;
            }
        }

        public static eGRetVal SplitDataCfg(String f_Cfg, String f_ValueType, out Decimal f_Value)
        {
            f_Value = 0;

            eGRetVal iReturnValue = SplitDataCfg(f_Cfg, f_ValueType, out String iValue);
            if (iReturnValue != eGRetVal.AllOk)
                return iReturnValue;

            // Decimal conversion and its return code are left entirely to
            // CIOConvNumTxt.IntStrToDecNum.
            return CIOConvNumTxt.IntStrToDecNum(iValue, out f_Value);
        }
        //--------------------------------------------------
        public static eGRetVal SplitDataCfg(String f_Cfg, String f_ValueType, out Boolean f_Value)
        {
            f_Value = false;
            eGRetVal iReturnValue = SplitDataCfg(f_Cfg, f_ValueType, out String iValue);
            if (iReturnValue != eGRetVal.AllOk)
                return iReturnValue;

            // Convert to a number
            f_Value = CIOConvNumTxt.IsTrue(iValue);
            return eGRetVal.AllOk;
        }
        //--------------------------------------------------
        public static eGRetVal SplitDataCfg(String f_Cfg, String f_ValueType, out Boolean f_Value, IGetValueByType f_Reference)
        {
            // GetNextTableValueCfg calls this with key "Condition"; the value goes through
            // ProcessVariableCondition.
            f_Value = false;
            eGRetVal iReturnValue = SplitDataCfg(f_Cfg, f_ValueType, out String iValue);
            if (iReturnValue != eGRetVal.AllOk)
                return iReturnValue;

            return ProcessVariableCondition(iValue, out f_Value, f_Reference);
        }
        //--------------------------------------------------
        public static eGRetVal ProcessVariableValue(String StrValue, out Int32 f_nValue, IGetValueByType f_Reference)
        {
            // Evaluates "[min,]expr[,max]", where expr is a base optionally followed by one "+n"
            // or "-n". Bases: "*" is f_Reference.GetValue(), "$Name" is GetValue(Name), "k*$Name"
            // and "k*" multiply those by k, anything else is an integer. A negative base is
            // InvalidValue; the adjusted result is clamped to max, then to min, and a limit of 0
            // means none. Any exception, including one from null text or a null f_Reference, gives
            // 0 and InvalidValue.
            Boolean iPlus;
            Int32 MinValue, MaxValue;

            try
            {
                // No limits
                if ((StrValue.Contains("*") == false) && (StrValue.Contains("$") == false))
                {
                    // Without '*' or '$' the text must be a single integer; commas are not treated
                    // as limits here, so "4,10" fails to parse.
                    f_nValue = Int32.Parse(StrValue);
                    return eGRetVal.AllOk;
                }

                // Check for limits
                String[] Values = StrValue.Split(',');

                switch (Values.Length)
                {
                    case 1:
                        StrValue = Values[0];

                        MinValue = 0;
                        MaxValue = 0;
                        break;

                    case 2:
                        StrValue = Values[1];

                        MinValue = Int32.Parse(Values[0]);
                        MaxValue = 0;
                        break;

                    case 3:
                        StrValue = Values[1];

                        MinValue = Int32.Parse(Values[0]);
                        MaxValue = Int32.Parse(Values[2]);
                        break;

                    default:
                        f_nValue = 0;
                        return eGRetVal.InvalidValue;
                }

                // Sanity checks
                if (StrValue.Length < 1)
                {
                    f_nValue = 0;
                    return eGRetVal.InvalidValue;
                }

                // Plus or minus
                iPlus = StrValue.Contains("+");

                // Special value
                Values = StrValue.Split(new Char[] { '+', '-' });
                // Splitting on both signs means a leading sign, as in "-5", leaves an empty base
                // and is rejected, and an expr with two modifiers has too many parts.
                if ((Values.Length < 1) || (Values[0].Length < 1) || (Values.Length > 2))
                {
                    f_nValue = 0;
                    return eGRetVal.InvalidValue;
                }

                StrValue = Values[0];
                if (StrValue == "*")
                {
                    f_nValue = f_Reference.GetValue();
                }
                else if ((StrValue[0] == '$'))
                {
                    f_nValue = f_Reference.GetValue(StrValue.Substring(1));
                }
                else if (StrValue.Contains("*$"))
                {
                    // For "3*$Cols" the split gives "3" and "$Cols"; the '$' is removed before the
                    // lookup.
                    String[] iRef = StrValue.Split(new Char[] { '*' });
                    f_nValue = Int32.Parse(iRef[0]) * f_Reference.GetValue(iRef[1].Substring(1));
                }
                else if (StrValue.EndsWith("*"))
                {
                    StrValue = StrValue.Remove(StrValue.Length - 1);
                    f_nValue = Int32.Parse(StrValue) * f_Reference.GetValue();
                }
                else
                {
                    f_nValue = Int32.Parse(StrValue);
                }

                // The check applies to the base alone, before the modifier is added or subtracted.
                if (f_nValue < 0)
                    return eGRetVal.InvalidValue;

                // Check for modification
                if (Values.Length == 2)
                {
                    if (iPlus)
                        f_nValue += Int32.Parse(Values[1]);
                    else
                        f_nValue -= Int32.Parse(Values[1]);
                }

                // Limit result
                if ((MaxValue > 0) && (f_nValue > MaxValue))
                    f_nValue = MaxValue;

                // Min is applied last, so when min exceeds max the result is min.
                if ((MinValue > 0) && (f_nValue < MinValue))
                    f_nValue = MinValue;
                return eGRetVal.AllOk;
            }
            catch
            {
                f_nValue = 0;
                return eGRetVal.InvalidValue;
            }
        }
        //--------------------------------------------------
        public static eGRetVal ProcessVariableCondition(String StrValue, out Boolean f_bValue, IGetValueByType f_Reference)
        {
            // Evaluates comparisons like "$Cols>2" joined by '&' (all must hold) or '|' (any may
            // hold); mixing both is InvalidValue. Each side is "$Name", looked up through
            // f_Reference, or an integer. Empty text, text without '$' or a null reference falls
            // back to CIOConvNumTxt.IsTrue.
            Int32 iValue1, iValue2;
            Boolean? iCondition = null;
            Boolean iBool;
            String[] iComparisons;

            try
            {
                // No variables here
                if (String.IsNullOrEmpty(StrValue) || !StrValue.Contains("$") || (f_Reference == null))
                {
                    f_bValue = CIOConvNumTxt.IsTrue(StrValue);
                    return eGRetVal.AllOk;
                }

                // Check for exclusive operator.
                iBool = StrValue.Contains("&");
                if (StrValue.Contains("|"))
                {
                    if (iBool)
                    {
                        f_bValue = false;
                        return eGRetVal.InvalidValue;
                    }
                }

                // Check the condition
                iComparisons = StrValue.Split(new Char[] { '|', '&' });
                // Example: "$Cols>2&$Rows<10" with Cols = 3 and Rows = 12 gives true and false,
                // combined by AND into false, returned with AllOk.
                foreach (String iCompare in iComparisons)
                {
                    if (String.IsNullOrEmpty(iCompare))
                        continue;

                    try
                    {
                        // First compare with only comparison operator
                        Boolean iMore = iCompare.Contains(">");
                        Boolean iLess = iCompare.Contains("<");

                        // With equals
                        String[] iValuesAsStr = iCompare.Split(new Char[] { '<', '>', '=' });
                        // Exactly one operator character is allowed, so ">=" or "<=" splits into
                        // three parts and that comparison is skipped, as is one with no operator.
                        // '>' takes precedence over '<', and '=' alone means equality.
                        if (iValuesAsStr.Length != 2)
                            continue;

                        // Cleanup data
                        iValuesAsStr[0] = iValuesAsStr[0].Trim();
                        iValuesAsStr[1] = iValuesAsStr[1].Trim();

                        // Get integer values
                        if (iValuesAsStr[0].StartsWith("$"))
                            iValue1 = f_Reference.GetValue(iValuesAsStr[0].Substring(1));
                        else
                            iValue1 = Int32.Parse(iValuesAsStr[0]);

                        if (iValuesAsStr[1].StartsWith("$"))
                            iValue2 = f_Reference.GetValue(iValuesAsStr[1].Substring(1));
                        else
                            iValue2 = Int32.Parse(iValuesAsStr[1]);

                        // Compare
                        Boolean iCurCondition;
                        if (iMore)
                            iCurCondition = iValue1 > iValue2;
                        else if (iLess)
                            iCurCondition = iValue1 < iValue2;
                        else
                            iCurCondition = iValue1 == iValue2;


                        // take into account the operator
                        if (!iCondition.HasValue)
                            iCondition = iCurCondition;
                        else if (iBool)
                            // AND operator
                            iCondition = iCurCondition ? iCondition : false;
                        else
                            // OR operator
                            iCondition = iCurCondition ? true : iCondition;
                    }
                    catch
                    {
                        // No problem. One assembled condition failed.
                    }
                }

                // Return the end result
                if (iCondition.HasValue)
                {
                    // A result exists only if at least one comparison was evaluated; otherwise the
                    // method ends with false and InvalidValue.
                    f_bValue = iCondition.Value;
                    return eGRetVal.AllOk;
                }
            }
            catch
            {
                // Protective catch
            }
            f_bValue = false;
            return eGRetVal.InvalidValue;
        }
        //--------------------------------------------------
        public Boolean IsOpen
        {
            get { return (m_TableInfo != null); }
        }
        //--------------------------------------------------
        public Int32 Count
        {
            get 
            {
                // -1 marks nothing loaded, distinct from a loaded file with zero lines.
                if (m_TableInfo == null)
                    return -1;
                return m_TableInfo.Length;
            }
        }
        //--------------------------------------------------
        public Boolean GetFirstTableValueCfg(IGetValueByType f_RefValues, out String f_HeaderName, out String f_ValuesList,
            out eDataTypes f_DataType)
        {
            // Resets the shared cursor; loading a new file does not, so a walk over a new file
            // must start here.
            m_CurrentPosition = 0;
            return GetNextTableValueCfg(f_RefValues, out f_HeaderName, out f_ValuesList, out f_DataType);
        }
        //--------------------------------------------------
        public Boolean GetNextTableValueCfg(IGetValueByType f_RefValues, out String f_HeaderName, out String f_ValuesList,
            out eDataTypes f_DataType)
        {
            // Returns the next header line whose condition holds, filling name, Cfg list and type.
            // A line without a "Condition=" key, or whose condition cannot be evaluated, is
            // returned as well; only a condition that evaluates to false skips it. False means the
            // lines are exhausted or nothing is loaded.
            f_DataType = eDataTypes.Unknown;
            f_HeaderName = null;
            f_ValuesList = null;
            if (m_TableInfo == null)
                return false;

            while (m_CurrentPosition < m_TableInfo.Length) 
            {
                // Incrementing first turns the cursor into the 1-based position GetItemByPos
                // expects and leaves it on the returned line for the next call.
                m_CurrentPosition++;

                eGRetVal iReturn = GetItemByPos(m_CurrentPosition, out f_ValuesList);
                if (iReturn != eGRetVal.AllOk)
                    return false;

                iReturn = SplitTableLineListToCfg(f_ValuesList, out f_HeaderName, out f_ValuesList, out f_DataType);
                switch (iReturn)
                {
                    case eGRetVal.AllOk:
                        {
                            iReturn = SplitDataCfg(f_ValuesList, "Condition", out Boolean iCondition, f_RefValues);
                            if ((iReturn != eGRetVal.AllOk) || iCondition)
                                return true;
                        }
                        break;

                    // Lines that are not three-part "Name|Type|Cfg" lines come back as
                    // UnknownVariable, nulls left by the version fix as InvalidInputZeroData; both
                    // are skipped.
                    case eGRetVal.InvalidInputZeroData:
                    case eGRetVal.UnknownVariable:
                        // skipp empty lines
                        break;

                    default:
                        return false;
                }
            }
            return false;       // Not found / end of list.
        }
        //--------------------------------------------------
        //  HeaderName|HeaderType|*HeaderCfgList
        private eGRetVal SplitTableLineListToCfg(String f_Line, out String f_HeaderName, out String f_CfgValueList, out eDataTypes f_DataType)
        {
            // The header name is set even when the line is not three-part, though callers skip
            // such lines on UnknownVariable. A Cfg containing '|' adds parts and is rejected the
            // same way.
            f_HeaderName = null;
            f_CfgValueList = null;
            f_DataType = eDataTypes.Unknown;

            if (f_Line == null)
                return eGRetVal.InvalidInputZeroData;

            String[] splitedData = f_Line.Split(new Char[] { '|' });
            f_HeaderName = splitedData[0];
            f_CfgValueList = null;
            if (splitedData.Length != 3)
                return eGRetVal.UnknownVariable;

            f_CfgValueList = splitedData[2];
            f_DataType = DecodeDataType(splitedData[1]);
            return eGRetVal.AllOk;
        }
        //--------------------------------------------------
        public static eDataTypes DecodeDataType(String f_DataTypeText)
        {
            // Matching is exact and case-sensitive, so "Bool" or "num" decode as Unknown.
            switch (f_DataTypeText)
            {
                case "ID":
                    return eDataTypes.ID;

                case "IP":
                    return eDataTypes.IP;

                case "BC":
                    return eDataTypes.BarCode;

                case "Date":
                    return eDataTypes.Date;

                case "Time":
                    return eDataTypes.Time;

                case "Num":
                    return eDataTypes.Number;

                case "Str":
                    return eDataTypes.String;

                case "bool":
                    return eDataTypes.Bool;

                case "Subst":
                    return eDataTypes.SubstituteTexts;

                case "ListID":
                    return eDataTypes.ListID;

                case "List":
                    return eDataTypes.ItemList;

                case "KeyNum":
                    return eDataTypes.ProgKeyNumber;

                case "Stock":
                    return eDataTypes.Stock;

                default:
                    return eDataTypes.Unknown;
            }
        }
        //--------------------------------------------------
        public void Dispose()
        {
            // Disposal only drops the loaded lines and name through Close.
            this.Close();
        }
        //--------------------------------------------------
    }
}
