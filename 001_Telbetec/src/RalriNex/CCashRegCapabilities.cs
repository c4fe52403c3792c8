/*
 * Loads a cash register's capability definition, a list of text lines read from a file under the
 * Capabilities folder, and answers lookups of "Name|Value" lines by name. OpenCashRegisterList and
 * OpenCashRegisterDefinition build the file name and go through OpenDefinitionFile, which replaces
 * the shared line array. A definition opened with device info then has its "!"-prefixed lines
 * resolved by VersionFix, which CTableInfo also calls on its own tables. GetValue and the
 * enumerator read that same array, so a definition must be opened successfully before lookups find
 * anything; until then GetValue reports UnknownVariable for a non-empty name and enumeration
 * yields nothing.
 */
using System.Collections.Generic;

using System;
using System.Diagnostics;
using Telbetec.Utils;
using System.Collections;

namespace Telbetec.RalriNex
{
    //--------------------------------------------------
    [DebuggerDisplay("ECR definition file = {m_DefinitionFileName}")]
    [DebuggerTypeProxy(typeof(CCashRegCapabilities.CCashRegCapabilitiesDebuger))]
    internal sealed class CCashRegCapabilities : ICashRegList, ICapabilitiesList, ICapabilities, IEnumerable<KeyValuePair<String, String>>
    {
        /// <summary>
        /// Set to the requested name before the file is opened, so the debugger display shows it
        /// even when loading failed.
        /// </summary>
        private String m_DefinitionFileName = null;
        /// <summary>
        /// Raw lines of the last opened definition; null when nothing is loaded or the last load
        /// failed. Entries may be null after VersionFix drops a line.
        /// </summary>
        private String[] m_CapabilitiesList = null;
        //--------------------------------------------------
        private eGRetVal OpenDefinitionFile(String f_FileName)
        {
            // Validate parameters
            if (String.IsNullOrEmpty(f_FileName))
                return eGRetVal.InvalidInputZeroData;

            // Cleared first so that any failure below leaves no lines from a previous definition
            // in place.
            m_CapabilitiesList = null;
            using (CConfigFile m_ConfigFile = new CConfigFile())
            {
                m_DefinitionFileName = f_FileName;
                // Construct full file path
                String FullPath = "Capabilities\\" + f_FileName;

                // Open input file            
                eGRetVal iReturnValue = m_ConfigFile.OpenFile(FullPath);
                if (iReturnValue != eGRetVal.AllOk)
                    return iReturnValue;

                // Read info from file
                try
                {
                    // ReadWholeArray writes straight into the field; an empty result also counts
                    // as a failed open.
                    if (m_ConfigFile.ReadWholeArray(out m_CapabilitiesList) == false)
                        return eGRetVal.ErrorOpeningFile;

                    // Validate data
                    if (m_CapabilitiesList == null || m_CapabilitiesList.Length < 1)
                        return eGRetVal.ErrorOpeningFile;
                    else
                        return eGRetVal.AllOk;
                }
                finally
                {
                    m_ConfigFile.Close();
                }
            }
        }
        //--------------------------------------------------
        public eGRetVal OpenCashRegisterList(String f_CountryCode, String f_EcrTypeName)
        {
            // Construct file name
            return OpenDefinitionFile(f_EcrTypeName + '_' + f_CountryCode);
        }
        //--------------------------------------------------
        public eGRetVal OpenCashRegisterDefinition(String f_DefinitionFileName, IDeviceInfo f_DeviceInfo)
        {
            // Without device info the definition is opened by its name alone and not version-fixed.
            String FileName = f_DeviceInfo == null ? f_DefinitionFileName : f_DeviceInfo.FamilyType + "\\" + f_DefinitionFileName;
            // With device info the file is looked up in a subfolder named after the device family,
            // e.g. family "F1" and name "D" give Capabilities\F1\D.
            eGRetVal iReturn = OpenDefinitionFile(FileName);
            // Version fixing needs device info, so a definition opened without it keeps its "!"
            // lines as written.
            if (iReturn != eGRetVal.AllOk || f_DeviceInfo == null)
                return iReturn;

            // Fix capabilities - step 1.
            VersionFix(m_CapabilitiesList, f_DeviceInfo);
            return iReturn;
        }
        //--------------------------------------------------
        internal static void VersionFix(String[] f_DefinitionList, IDeviceInfo f_DeviceInfo)
        {
            // Resolves version-dependent lines in place. A line "!min/sub/value" is replaced by
            // value when the firmware version passes CompareVersion(min, sub); if the line
            // contains '#', the protocol version is checked instead. Five parts,
            // "!min/sub/min2/sub2/value", add a second firmware check on min2 and sub2. '/', '#'
            // and '@' all act as separators. A failed check or any parse error turns the line into
            // null, which later lookups skip. Example: "!2.1/0/Cap|1" becomes "Cap|1" for firmware
            // 2.1 or later and null for older firmware.
            for (int Idx = 0; Idx < f_DefinitionList.Length; Idx++)
            {
                String iLine = f_DefinitionList[Idx];

                if (String.IsNullOrEmpty(iLine))
                    continue;
                if (!iLine.StartsWith("!"))
                    continue;

                try
                {
                    // The kept value is one split segment, so it cannot itself contain '/', '#' or
                    // '@'.
                    String[] iData = iLine.Substring(1).Split(new Char[] {'/', '#', '@'});

                    Boolean iCorrectVersion = false;

                    // Firmware or protocol type
                    if (iLine.Contains("#"))
                        iCorrectVersion = CompareVersion(iData[0], iData[1], f_DeviceInfo.ProtocolVersion);
                    else
                        iCorrectVersion = CompareVersion(iData[0], iData[1], f_DeviceInfo.FirmwareVersion);

                    // Second level version check
                    if (iCorrectVersion && iData.Length > 3)
                        iCorrectVersion = CompareVersion(iData[2], iData[3], f_DeviceInfo.FirmwareVersion);

                    if (iCorrectVersion)
                    {
                        // Alternative?
                        if (iData.Length > 3)
                            f_DefinitionList[Idx] = iData[4];
                        else
                            f_DefinitionList[Idx] = iData[2];
                    }
                    else
                        f_DefinitionList[Idx] = null;
                }
                catch
                {
                    // Missing segments or unparsable numbers raise exceptions here; only this line
                    // is dropped and the rest of the list is still processed.
                    f_DefinitionList[Idx] = null;
                }
            }
        }
        //--------------------------------------------------
        private static Boolean CompareVersion(String minVersion, String subLevel, IVersionInfo compareTo)
        {
            // Int32.Parse throws on a non-numeric level, which VersionFix catches. A level above
            // zero first requires compareTo.Equals(min, level - 1) to hold; level 0 skips that
            // test and only requires compareTo to be at or above min.
            Int32 nVer2Fix = Int32.Parse(subLevel);
            IVersionInfo minIVer = new VersionInfo(minVersion, true);

            // Second (and later) - level version check
            if ((nVer2Fix > 0) && (!compareTo.Equals(minIVer, nVer2Fix - 1)))
                return false;

            return (compareTo.CompareTo(minIVer) >= 0);
        }
        //--------------------------------------------------
        public eGRetVal GetValue(String f_CapabilityName, out String f_CapabilityValue)
        {
            // Looks for the first line starting with "Name|" and returns the text after the bar,
            // e.g. line "Baud|9600" gives "9600" for "Baud". A matching line "Baud|" with nothing
            // after the bar counts as unknown, and the search stops there instead of trying later
            // lines.
            f_CapabilityValue = null;

            try
            {
                if (String.IsNullOrEmpty(f_CapabilityName))
                    return eGRetVal.InvalidInputZeroData;

                // A name containing the separator could match across it, so such names are
                // rejected.
                if (f_CapabilityName.IndexOf('|') >= 0)
                    return eGRetVal.UnknownVariable;

                f_CapabilityName += '|';
                // When no definition is loaded the list is null; the resulting exception is
                // swallowed below and UnknownVariable returned.
                foreach (String iList in m_CapabilitiesList)
                {
                    if (!String.IsNullOrEmpty(iList) && iList.StartsWith(f_CapabilityName))
                    {
                        if (iList.Length > f_CapabilityName.Length)
                            f_CapabilityValue = iList.Substring(f_CapabilityName.Length);
                        else
                            return eGRetVal.UnknownVariable;

                        return eGRetVal.AllOk;
                    }
                }
            }
            catch
            {
            }
            return eGRetVal.UnknownVariable;
        }
        //--------------------------------------------------
        public eGRetVal GetValue(String f_CapabilityName, out int f_CapabilityValue)
        {
            // Lookup failures pass through unchanged, while a value that Int32.Parse rejects is
            // also reported as UnknownVariable.
            f_CapabilityValue = 0;
            eGRetVal iReturn = GetValue(f_CapabilityName, out String iNumberAsStr);
            if (iReturn != eGRetVal.AllOk)
                return iReturn;

            try
            {
                f_CapabilityValue = Int32.Parse(iNumberAsStr);
            }
            catch
            {
                return eGRetVal.UnknownVariable;
            }
            return eGRetVal.AllOk;
        }
        //--------------------------------------------------
        public IEnumerator<KeyValuePair<string, String>> GetEnumerator()
        {
            // Each enumerator copies the lines at creation, so opening another definition later
            // does not change an enumeration in progress.
            return new CCapabilitiesEnumerator(this);
        }
        //--------------------------------------------------
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new CCapabilitiesEnumerator(this);
        }
        //--------------------------------------------------
        private class CCashRegCapabilitiesDebuger
        {
            CCashRegCapabilities m_RootClass;
            //----------
            public CCashRegCapabilitiesDebuger(CCashRegCapabilities f_RootClass)
            { m_RootClass = f_RootClass; }
            //----------
            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public String[] Capabilities
            {
                // Exposes the raw lines, including comments and nulled version lines, in the
                // debugger.
                get { return m_RootClass.m_CapabilitiesList; }
            }
        };
        //--------------------------------------------------
        private class CCapabilitiesEnumerator : IEnumerator<KeyValuePair<string, String>>
        {
            int position = 0;
            String[] data;

            //--------------------------------------------------
            public CCapabilitiesEnumerator(CCashRegCapabilities rootClass)
            {
                // A null list gives an empty enumeration.
                int n = rootClass.m_CapabilitiesList == null ? 0 : rootClass.m_CapabilitiesList.Length;
                data = new String[n];
                for (int i = 0; i < n; i++)
                    data[i] = rootClass.m_CapabilitiesList[i];

                Current = new KeyValuePair<String, String>();
                Reset();
            }
            //--------------------------------------------------
            public KeyValuePair<string, String> Current { get; private set; }
            //--------------------------------------------------
            public void Dispose()
            {
            }
            //--------------------------------------------------
            Object System.Collections.IEnumerator.Current { get { return Current; } }
            //--------------------------------------------------
            public bool MoveNext()
            {
                // Resumes from position and skips null or empty lines, ';' comment lines, and
                // lines whose first '|' is at the start or at the end, so every yielded pair has a
                // non-empty key and value. The key stops at the first bar, so "A|B|C" yields key
                // "A" and value "B|C".
                for (; position < data.Length; position++)
                {
                    String iCurLine = data[position];

                    // Data line?
                    if (
                        (!String.IsNullOrEmpty(iCurLine)) &&
                        (!iCurLine.StartsWith(";"))
                        )
                    {
                        int index = iCurLine.IndexOf('|');
                        if ((index >= 1) && (index <= iCurLine.Length - 2))
                        {
                            Current = new KeyValuePair<string, string>(iCurLine.Substring(0, index), iCurLine.Substring(index + 1));
                            // Advanced past the returned line so the next call continues after it.
                            position++;
                            return true;
                        }
                    }
                }
                return false;
            }
            //--------------------------------------------------
            public void Reset()
            {
                position = 0;
            }
        }
    }
}
