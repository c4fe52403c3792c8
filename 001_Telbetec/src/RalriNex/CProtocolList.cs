/*
 * Loads a per-country table of cash register entries from a config file and answers lookups on it.
 * Initialize has to succeed before any lookup can find an entry. It upper-cases the code, returns
 * early if that country is already loaded, and otherwise clears state and calls LoadProtocolList.
 * Each entry is a pipe-separated string with four fields: a register UID, a protocol ID, a display
 * name and an identification file name. Lookups find an entry by its 1-based position, by its UID
 * or by its fourth field.
 */
using System;
using System.Diagnostics;
using Telbetec.Utils;

namespace Telbetec.RalriNex
{
    [DebuggerDisplay("CProtocolList: {m_CurrentCountry}")]
    internal class CProtocolList
    {
        /// <summary>
        /// Set only after a successful load, so after a failed load it stays null and the next
        /// Initialize tries again.
        /// </summary>
        protected string m_CurrentCountry;
        /// <summary>
        /// Null means no country is loaded, and every lookup checks for that first.
        /// </summary>
        protected string[] m_CashRegisterList;

        public eGRetVal Initialize(string f_CntrCode)
        {
            if (string.IsNullOrEmpty(f_CntrCode))
            {
                m_CashRegisterList = null;
                m_CurrentCountry = null;
                return eGRetVal.InvalidInputZeroData;
            }
            f_CntrCode = f_CntrCode.ToUpperInvariant();
            // The comparison runs after upper-casing, so the same code in lower case reuses the
            // loaded list without reading the file again.
            if (f_CntrCode.Equals(m_CurrentCountry))
                return eGRetVal.AllOk;

            // Clearing before the length check means an invalid code also drops the list that was
            // loaded before.
            m_CashRegisterList = null;
            m_CurrentCountry = null;

            if (f_CntrCode.Length != 2)
                return eGRetVal.InvalidInputDataValue;

            return LoadProtocolList(f_CntrCode);
        }
        
        public int GetProtocolCount()
        {
            if (m_CashRegisterList == null)
                return 0;

            return m_CashRegisterList.Length;
        }

        public eGRetVal GetProtocolName(int f_TypeID, out eCashRegisterUID f_UniqueID, out string f_EcrName)
        {
            f_EcrName = null;
            f_UniqueID = eCashRegisterUID.NotSupported;

            if (m_CashRegisterList == null)
                return eGRetVal.CountryListNotInitialized;

            // Values above the list length are taken as a UID and replaced by that entry's
            // position. For example, with 5 entries, 7 is looked up as UID 7 and becomes its
            // position, or 0 if it is absent. Values up to 5 are always read as positions.
            if (f_TypeID > m_CashRegisterList.Length)
                f_TypeID = GetProtocolPosFromEcrUID((eCashRegisterUID)f_TypeID);

            if (f_TypeID < 1)
                return eGRetVal.NotSupportedEcrType;

            // Converts the 1-based position into an array index.
            f_TypeID--;

            string list = m_CashRegisterList[f_TypeID];
            string[] props = list.Split('|');

            if (props.Length != 4)
                return eGRetVal.ConfigDataError;

            try {
                f_UniqueID = (eCashRegisterUID)int.Parse(props[0]);
            }
            catch {
                return eGRetVal.ConfigDataError;
            }

            f_EcrName = props[2];
            return eGRetVal.AllOk;
        }

        public eGRetVal GetProtocolName(string f_TypeName, out eCashRegisterUID f_UniqueID, out string f_EcrName)
        {
            if (string.IsNullOrEmpty(f_TypeName) || (m_CashRegisterList == null))
            {
                f_EcrName = null;
                f_UniqueID = eCashRegisterUID.NotSupported;

                if (m_CashRegisterList == null)
                    return eGRetVal.CountryListNotInitialized;

                return eGRetVal.NotSupportedEcrType;
            }

            foreach (var list in m_CashRegisterList)
            {
                string[] props = list.Split('|');
                // Matches the fourth field case-sensitively, and the first matching entry wins.
                if ((props.Length == 4) && (string.Equals(f_TypeName, props[3])))
                {
                    try {
                        f_UniqueID = (eCashRegisterUID)int.Parse(props[0]);
                    }
                    catch {
                        f_EcrName = null;
                        f_UniqueID = eCashRegisterUID.NotSupported;
                        return eGRetVal.ConfigDataError;
                    }
                    f_EcrName = props[2];
                    return eGRetVal.AllOk;
                }
            }

            f_EcrName = null;
            f_UniqueID = eCashRegisterUID.NotSupported;
            return eGRetVal.NotSupportedEcrType;
        }

        public eProtocolUID GetAppProtocolID(eCashRegisterUID f_TypeID, out string f_IdentFileName)
        {
            f_IdentFileName = null;

            if (m_CashRegisterList == null)
                return eProtocolUID.NotSupported;

            int pos = GetProtocolPosFromEcrUID(f_TypeID);
            if (pos < 1)
                return eProtocolUID.NotSupported;

            pos--;

            string list = m_CashRegisterList[pos];
            string[] props = list.Split('|');

            if (props.Length != 4)
                return eProtocolUID.NotSupported;

            int dllID;
            try {
                // The second field holds the protocol ID, and it is cast to eProtocolUID on
                // return.
                dllID = int.Parse(props[1]);
            }
            catch {
                return eProtocolUID.NotSupported;
            }
            f_IdentFileName = props[3];

            return (eProtocolUID)dllID;
        }

        protected int GetProtocolPosFromEcrUID(eCashRegisterUID f_TypeUID)
        {
            // Callers must check that the list is loaded, because this loop does not check for
            // null. Entries whose first field does not parse are skipped rather than treated as
            // errors.
            for (int p=0; p < m_CashRegisterList.Length; p++)
            {
                string list = m_CashRegisterList[p];
                string[] props = list.Split('|');

                int ecrUID;
                try {
                    ecrUID = int.Parse(props[0]);
                }
                catch {
                    continue;
                }

                if (f_TypeUID == (eCashRegisterUID)ecrUID)
                    return (p+1);
            }

            return 0;
        }

        protected eGRetVal LoadProtocolList(string f_CntrCode)
        {
            using (CConfigFile cfgFile = new CConfigFile()) {
                // The file name is the fixed prefix plus the country code, for example
                // ProtocolListTable_DE.
                eGRetVal retVal = cfgFile.OpenFile("ProtocolListTable_" + f_CntrCode);
                // A file that cannot be opened is reported as an unsupported country, and other
                // open errors are passed through unchanged.
                if (retVal == eGRetVal.ErrorOpeningFile)
                    return eGRetVal.NotSupportedCountry;
                else if (retVal != eGRetVal.AllOk)
                    return retVal;

                if (!cfgFile.ReadWholeArray(out m_CashRegisterList))
                    return eGRetVal.NotSupportedCountry;

                m_CurrentCountry = f_CntrCode;
                return eGRetVal.AllOk;
            }
        }
    }
}
