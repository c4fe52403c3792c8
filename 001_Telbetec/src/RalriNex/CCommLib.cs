using System;
using System.Runtime.InteropServices;

namespace Telbetec.RalriNex
{
    [Guid("7EAA3E8B-B7BD-338A-B5F2-7BC820D5A04A")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    /// <summary>
    /// Main class for communication, containing all functions for communication
    /// with electronic cash registers.  Use this class to get all of the cash
    /// register and the computer information and to send the values
    /// to the cash registers.
    /// </summary>
    public sealed class CCommLib : ICommLib, IDisposable
    {

        #region Internal Constants

        /// <summary>
        /// MinimumLibrary version that the configuration file must have.
        /// </summary>
        internal const int s_MIN_CONFIG_VERSION = 7;
        /// <summary>
        /// Maximal LIbrary version that the configuration file must have
        /// </summary>
        internal const int s_MAX_CONFIG_VERSION = 9;

        #endregion

        /// <summary>
        /// Find the specified language description of the cash register with all additional information
        /// </summary>
        /// <param name="f_DeviceInfo">Information of the cash register</param>
        /// <returns>Name of the online cash register in the specified language.</returns>
        internal static string GetEcrName(IDeviceInfo f_DeviceInfo)
        {
            // The name is looked up in three steps, each returning the best name found so far on
            // failure: the raw EcrType if the protocol list fails, the protocol name if the
            // definition file cannot be read, and the definition's "ecr_name" only when every step
            // succeeds.
            eGRetVal l_Result;
            string l_EcrName;
            CProtocolList l_ProtocolList = new CProtocolList();

            // The protocol list is built for the device's own country, not for the country set on
            // this instance, so this static helper needs no CCommLib object.
            l_Result = l_ProtocolList.Initialize(f_DeviceInfo.Country);
            if (l_Result != eGRetVal.AllOk)
            {
                return f_DeviceInfo.EcrType;
            }
            eCashRegisterUID l_UID;
            l_Result = l_ProtocolList.GetProtocolName(f_DeviceInfo.EcrType, out l_UID, out l_EcrName);
            if (l_Result != eGRetVal.AllOk)
            {
                return f_DeviceInfo.EcrType;
            }


            CCashRegCapabilities l_CashRegCapabilities = new CCashRegCapabilities();
            // If the cash register list cannot be opened the protocol name is returned without
            // reading any definition file.
            if (l_CashRegCapabilities.OpenCashRegisterList(f_DeviceInfo.Country, f_DeviceInfo.EcrType) ==
                eGRetVal.AllOk)
            {
                string l_CashRegDefFile;
                // The definition file is chosen by the device's version load string, so different
                // firmware versions of one model can map to different definitions.
                l_Result = l_CashRegCapabilities.GetValue(f_DeviceInfo.GetVersionLoadStr(), out l_CashRegDefFile);
                if (l_Result != eGRetVal.AllOk)
                {
                    return l_EcrName;
                }

                l_Result = l_CashRegCapabilities.OpenCashRegisterDefinition(l_CashRegDefFile, f_DeviceInfo);
                if (l_Result != eGRetVal.AllOk)
                {
                    return l_EcrName;
                }

                string l_Name;
                // "ecr_name" in the definition takes priority over the protocol name when it is
                // present.
                l_Result = l_CashRegCapabilities.GetValue("ecr_name", out l_Name);
                if (l_Result == eGRetVal.AllOk)
                {
                    return l_Name;
                }
            }
            return l_EcrName;
        }

        #region Member Variables

        /// <summary>
        /// This is the object handling all communication with the cash register. This member
        /// needs to be created by opening a valid cash register id.
        /// </summary>
        private CAppProtocol m_AppProtocol;
        /// <summary>
        /// This object handles all loading and changing of cash register configuration file.
        /// </summary>
        private CCashRegister m_CashRegister;
        /// <summary>
        /// This object provides a map of available protocols.
        /// </summary>
        private CProtocolList m_ProtocolList;
        /// <summary>
        /// This is the object to use for logging all library based API calls from the client software
        /// </summary>
        private ICallInterfaceLog m_Log;
        /// <summary>
        /// This object is used for storing additional information about activities that
        /// had encountered error. This information is used to diagnose errors.
        /// </summary>
        private IErrorLoging m_ErrInfo;
        #endregion


        #region Constructor/Destructor
        /// <summary>
        /// Default constructor for communication class.
        /// </summary>
        public CCommLib()
        {
            // The protocol stays null until SetActiveCashRegister, and every public call checks
            // this before use.
            m_AppProtocol = null;
            // The cash register and protocol list are created up front so configuration and the
            // register list work before any register is chosen.
            m_CashRegister = new CCashRegister();
            m_ProtocolList = new CProtocolList();
        }

        /// <summary>
        /// Releases all resources held by the communication class
        /// </summary>
        public void Dispose()
        {
            // The protocol is wound down in this order, stopping any running transfer, closing an
            // open table and dropping the link, before its own resources are released, so no step
            // runs against a disposed object.
            if (m_AppProtocol != null)
            {
                m_AppProtocol.Abort();
                m_AppProtocol.CloseTable();
                m_AppProtocol.Disconnect();
                m_AppProtocol.Dispose();
            }

            // Clearing the reference makes every public call after Dispose return
            // EcrNotInitialised instead of reaching a disposed protocol.
            m_AppProtocol = null;
            // The cash register object is disposed but its reference is kept, so only the protocol
            // side is reset here.
            if (m_CashRegister != null)
            {
                m_CashRegister.Dispose();
            }
        }

        #endregion

        #region Private entry/leave logging functions

        /// <summary>
        /// This function will attach the log class to the library.
        /// </summary>
        /// <param name="f_CallLog">The log class to attach</param>
        internal void SetAppCallLog(ICallInterfaceLog f_CallLog)
        {
            m_Log = f_CallLog;
        }
        /// <summary>
        /// This function will attach the log class to the library.
        /// </summary>
        /// <param name="f_ErrInfo">The log class to attach</param>
        private void SetErrLogClass(IErrorLoging f_ErrInfo)
        {
            m_ErrInfo = f_ErrInfo;
        }
        /// <summary>
        /// This function is called by the function logging algorithm to log all function entries.
        /// </summary>
        /// <param name="f_FunctionName">Name of the function that was entered</param>
        /// <param name="f_Params">List of the parameters passed to the function</param>
        private void EnterFunction(string f_FunctionName, params string[] f_Params)
        {
            // Logging is optional; every entry and exit helper does nothing while no logger is
            // attached.
            if (m_Log != null)
            {
                m_Log.EnterFunction(f_FunctionName, f_Params);
            }
        }
        /// <summary>
        /// This function is called by the function logging algorithm to log all function exits.
        /// </summary>
        private void LeaveFunction()
        {
            if (m_Log != null)
            {
                m_Log.LeaveFunction();
            }
        }
        /// <summary>
        /// This function is used by the function logger algorithm to handle proper return values
        /// </summary>
        /// <param name="f_GlobalErrorType">Return value of the function</param>
        /// <returns>return the value to the caller of the function</returns>
        private eGRetVal LeaveFunction(eGRetVal f_GlobalErrorType)
        {
            // Each overload returns its argument unchanged, so "return LeaveFunction(x)" logs and
            // returns in one step.
            if (m_Log != null)
            {
                m_Log.LeaveFunction(f_GlobalErrorType.ToString());
            }
            return f_GlobalErrorType;
        }
        /// <summary>
        /// This function is used by the function logger algorithm to handle proper return values
        /// </summary>
        /// <param name="f_ErrorLevel">Return value of the function</param>
        /// <returns>return the value to the caller of the function</returns>
        private eErrLevel LeaveFunction(eErrLevel f_ErrorLevel)
        {
            if (m_Log != null)
            {
                m_Log.LeaveFunction(f_ErrorLevel.ToString());
            }
            return f_ErrorLevel;
        }
        /// <summary>
        /// This function is used by the function logger algorithm to handle proper return values
        /// </summary>
        /// <param name="f_ErrorLevel">Return value of the function</param>
        /// <returns>return the value to the caller of the function</returns>
        private eErrTypes LeaveFunction(eErrTypes f_ErrorLevel)
        {
            if (m_Log != null)
            {
                m_Log.LeaveFunction(f_ErrorLevel.ToString());
            }
            return f_ErrorLevel;
        }

        /// <summary>
        /// This function is used by the function logger algorithm to handle proper return values
        /// </summary>
        /// <param name="f_GlobalErrorType">Return value of the function</param>
        /// <param name="f_Params">List of the parameters passed to the function</param>
        /// <returns>return the value to the caller of the function</returns>
        private eGRetVal LeaveFunction(eGRetVal f_GlobalErrorType, params string[] f_Params)
        {
            if (m_Log != null)
            {
                m_Log.LeaveFunction(f_GlobalErrorType, f_Params);
            }
            return f_GlobalErrorType;
        }

        /// <summary>
        /// This function is used by the function logger algorithm to handle proper return values
        /// </summary>
        /// <param name="f_ReturnValue">Return value of the function</param>
        /// <param name="f_GlobalErrorType">Global Error Code</param>
        /// <returns>return the value to the caller of the function</returns>
        private bool LeaveFunction(bool f_ReturnValue, eGRetVal f_GlobalErrorType)
        {
            // Both arguments logged are the return value; the global error code is stored through
            // SetLastError instead, so bool and int results still leave an error code for
            // GetErrorText.
            if (m_Log != null)
            {
                m_Log.LeaveFunction(f_ReturnValue.ToString(), f_ReturnValue.ToString());
            }
            // The error is recorded after logging and before returning, so a caller that checks
            // the error right after a false result sees this call's code.
            SetLastError(f_GlobalErrorType);
            return f_ReturnValue;
        }
        /// <summary>
        /// This function is used by the function logger algorithm to handle proper return values
        /// </summary>
        /// <param name="f_ReturnValue">Return value of the function</param>
        /// <param name="f_GlobalErrorType">Global Error Code</param>
        /// <returns>return the value to the caller of the function</returns>
        private int LeaveFunction(int f_ReturnValue, eGRetVal f_GlobalErrorType)
        {
            // Same rule as the bool overload: the int result is logged and the error code is
            // stored for later lookup.
            if (m_Log != null)
            {
                m_Log.LeaveFunction(f_ReturnValue.ToString(), f_ReturnValue.ToString());
            }
            SetLastError(f_GlobalErrorType);
            return f_ReturnValue;
        }
        /// <summary>
        /// This function is used by the function logger algorithm to handle proper return values
        /// </summary>
        /// <param name="f_ReturnValue">Return value of the function</param>
        /// <returns>return the value to the caller of the function</returns>
        private int LeaveFunction(int f_ReturnValue)
        {
            if (m_Log != null)
            {
                m_Log.LeaveFunction(f_ReturnValue.ToString());
            }
            return f_ReturnValue;
        }
        /// <summary>
        /// This function is used by the function logger algorithm to handle proper return values
        /// </summary>
        /// <param name="f_ReturnValue">Return value of the function</param>
        /// <returns>return the value to the caller of the function</returns>
        private eEcrState LeaveFunction(eEcrState f_ReturnValue)
        {
            if (m_Log != null)
            {
                // The enum type name is added to the logged value so states can be told apart from
                // result codes in the log.
                m_Log.LeaveFunction("eEcrState." + f_ReturnValue.ToString());
            }
            return f_ReturnValue;
        }
        /// <summary>
        /// This function is used to set the detailed error infromation in the process of detailed
        /// error gathering. This data must be set before exiting a functions that are approached
        /// by the executing application.
        /// </summary>
        /// <param name="f_Error">Precompiled error message</param>
        /// <param name="f_Description">More detailed description of the error code (unrestricted string)</param>
        private void SetLastError(eGRetVal f_Error, params string[] f_Description)
        {
            // With no error logger attached the detail is dropped, and GetErrorText then returns
            // only the base text.
            if (m_ErrInfo != null)
            {
                m_ErrInfo.SetError(f_Error, f_Description);
            }
        } 
        #endregion


        #region Private utility functions

        /// <summary>
        /// This function checks whether the communication with the cash register is idle,
        /// so that operations that change the library setup can be performed.
        /// </summary>
        /// <returns>Success of the function call</returns>
        private eGRetVal EnterOperationFunctions()
        {
            if (m_AppProtocol == null)
            {
                return eGRetVal.EcrNotInitialised;
            }

            // Setup changes are allowed only while no link is open; any state that means a session
            // is running reports CommunicationInProgress so the caller can disconnect first.
            switch (m_AppProtocol.GetState())
            {
                case eEcrState.NotConnected:
                    return eGRetVal.AllOk;

                case eEcrState.Connected:
                case eEcrState.TableOpen:
                case eEcrState.ReceiptOpen:
                case eEcrState.Abort:
                    return eGRetVal.CommunicationInProgress;
                // A state added to eEcrState but not listed here ends up as UnknownError, so new
                // states must be sorted into one of the groups above.
                default:
                    return eGRetVal.UnknownError;
            }
        }
        #endregion
        #region Public workflow functions

        /// <summary>
        /// This function is used to initialize the communication support. This function
        /// will create a list of all supported cash register in the library
        /// </summary>
        /// <param name="f_CntrCode">Country code for loading specific communication protocol 
        /// (if one is available)</param>
        /// <returns>Success of this function</returns>
        public eGRetVal Initialize(string f_CntrCode)
        {
            this.EnterFunction("Initialize", f_CntrCode);
            // A null or empty country cannot select a protocol list, so it is rejected before any
            // state changes.
            if (string.IsNullOrEmpty(f_CntrCode))
            {
                return LeaveFunction(eGRetVal.InvalidInputZeroData);
            }


            eGRetVal l_Result = eGRetVal.AllOk;
            // With no active cash register there is no session that could be disturbed, so the
            // country can be changed freely; once a register is set, this is allowed only while it
            // is not connected.
            if ((m_AppProtocol != null))
            {
                l_Result = EnterOperationFunctions();
            }

            // The country code is upper-cased so that, for example, "de" and "DE" load the same
            // protocol list and cash register settings.
            f_CntrCode = f_CntrCode.ToUpperInvariant();
            if (l_Result == eGRetVal.AllOk)
            {
                // The protocol list and the cash register receive the same upper-cased country,
                // keeping register lookups and configuration in step; both are skipped together
                // while a session is open.
                l_Result = m_ProtocolList.Initialize(f_CntrCode);
                m_CashRegister.SetCountry(f_CntrCode);
            }

            return LeaveFunction(l_Result);
        }
        /// <summary>
        /// This function will query the number of cash registers supported by this library.
        /// </summary>
        /// <returns>Number of supported protocols</returns>
        public int GetCashRegisterCount()
        {
            this.EnterFunction("GetCashRegisterCount");

            // The count is reported as AllOk even before Initialize, in which case it reflects the
            // empty list.
            return LeaveFunction(m_ProtocolList.GetProtocolCount(), eGRetVal.AllOk);
        }
        /// <summary>
        /// This function will return the information (the name and UID) of the cash register
        /// on the specified index in the order by which they are loaded from the configuration
        /// file.
        /// </summary>
        /// <param name="f_Position">List position of the cash register for which the information is requested.</param>
        /// <param name="f_UniqueID">UID of the specified cash register</param>
        /// <param name="f_Name">Name of the specific cash register</param>
        /// <returns>Success of the function</returns>
        public eGRetVal GetCashRegisterName(System.Int32 f_Position, 
                                            out eCashRegisterUID f_UniqueID, 
                                            out System.String f_Name)
        {
            this.EnterFunction("GetCashRegisterName", f_Position.ToString());

            // The position is a zero-based or one-based index into the order the protocols were
            // loaded, as defined by the protocol list; an out-of-range position is reported by its
            // result code.
            eGRetVal l_Return = m_ProtocolList.GetProtocolName(f_Position, out f_UniqueID, out f_Name);

            // The UID and name are logged even when the lookup fails, showing whatever values the
            // list left in them.
            return LeaveFunction(l_Return, f_UniqueID.ToString(), f_Name);
        }
        /// <summary>
        /// This function will set up the internal protocol stack for the 
        /// specified cash register. This function MUST be called before interraction
        /// with cash register.
        /// </summary>
        /// <param name="f_UniqueID">UID of the desired cash register</param>
        /// <returns>Success of the function</returns>
        public eGRetVal SetActiveCashRegister(eCashRegisterUID f_UniqueID)
        {
            this.EnterFunction("SetActiveCashRegister", f_UniqueID.ToString());

            string l_Name;
            eProtocolUID l_AppProtocolID;
            try
            {
                // An unknown UID makes the lookup throw, and this is turned into
                // InvalidInputDataType so that no exception crosses the COM boundary.
                l_AppProtocolID = m_ProtocolList.GetAppProtocolID(f_UniqueID, out l_Name);
            }
            catch
            {
                return LeaveFunction(eGRetVal.InvalidInputDataType);
            }

            // The protocol field is written through the out parameter, so on failure it may be
            // replaced; an earlier protocol is disposed (disconnected) first.
            if (m_AppProtocol != null)
                m_AppProtocol.Dispose();
            eGRetVal l_Return = m_CashRegister.GenerateAppProtocol(l_AppProtocolID,
                                                                   l_Name,
                                                                   out m_AppProtocol);

            return LeaveFunction(l_Return);
        }

        /// <summary>
        /// This function will query the value stored in the library configuration file.
        /// </summary>
        /// <param name="f_Name">Name of the configuration parameter to query</param>
        /// <param name="f_Value">Value of the paramter</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal GetConfigValue(string f_Name, out string f_Value)
        {
            this.EnterFunction("GetConfigValue", f_Name);
            // The output is set to null on this early return because out parameters must be
            // assigned.
            if (string.IsNullOrEmpty(f_Name))
            {
                f_Value = null;
                return LeaveFunction(eGRetVal.InvalidInputZeroData);
            } 
            // Configuration names are case-insensitive here: "CALL_LOG" and "call_log" reach the
            // same branch, and other names are passed on in lower case.
            f_Name = f_Name.ToLower();
            eGRetVal l_Result;
            switch (f_Name)
            {
                // The call log setting is held by this class rather than by the configuration
                // file; with no log attached it returns a null value but still reports AllOk.
                case "call_log":
                    if (m_Log == null)
                        f_Value = null;
                    else
                        f_Value = m_Log.GetCurrentConfig();
                    l_Result = eGRetVal.AllOk;
                    break;
                default:
                    l_Result = m_CashRegister.GetConfigValue(f_Name, out f_Value);
                    break;
            }
            return LeaveFunction(l_Result,f_Value);
        }
        /// <summary>
        /// This function will reset all the value in the library configuration file
        /// to the default ones.
        /// </summary>
        /// <returns>Success of the function call</returns>
        public eGRetVal ResetConfigValues()
        {
            this.EnterFunction("ResetConfigValues");

            eGRetVal l_Result = m_CashRegister.ResetConfigValues();

            return LeaveFunction(l_Result);
        }
        /// <summary>
        /// This function will set the value of the library configuration parameter.
        /// </summary>
        /// <param name="f_Name">Name of the parameter</param>
        /// <param name="f_Value">Value of the parameter (string)</param>
        /// <returns>Success of the funciton</returns>
        public eGRetVal SetConfigValue(string f_Name, string f_Value)
        {
            this.EnterFunction("SetConfigValue", f_Name, f_Value);
            // Rejected before lower-casing, which would otherwise throw on null.
            if (string.IsNullOrEmpty(f_Name))
            {
                return LeaveFunction(eGRetVal.InvalidInputZeroData);
            }
            // The name is lower-cased so that the "call_log" switch and the configuration store
            // both see one spelling.
            f_Name = f_Name.ToLower();
            eGRetVal l_Result;
            switch (f_Name)
            {
                case "call_log":
                    // Setting "call_log" replaces the attached logger with whatever the factory
                    // returns, which may be null; after that, entry and exit logging is silently
                    // skipped.
                    m_Log = CGeneralLog.GenerateLogClass(f_Value, out l_Result);
                    break;
                default:
                    l_Result = m_CashRegister.SetConfigValue(f_Name, f_Value);
                    break;
            }

            return LeaveFunction(l_Result);
        }
        /// <summary>
        /// This function initiates communication with ECR
        /// </summary>
        /// <param name="f_Name">Name (login) credentials to succeeded telecom routines</param>
        /// <param name="f_Password">Password credentials to succeeded telecom routines</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal Connect(string f_Name, string f_Password)
        {
            // The password is masked before logging, and a null password is logged as null so the
            // log still shows whether one was given.
            this.EnterFunction("Connect", f_Name, f_Password == null ? null : "*****");
            // Every session call needs SetActiveCashRegister first; until then it returns
            // EcrNotInitialised.
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            return LeaveFunction(m_AppProtocol.Connect(f_Name, f_Password));
        }
        /// <summary>
        /// This function closes the connection to the ECR device
        /// </summary>
        /// <returns>Success of the function call</returns>
        public eGRetVal Disconnect()
        {
            this.EnterFunction("Disconnect");
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            return LeaveFunction(m_AppProtocol.Disconnect());
        }
        /// <summary>
        /// This function is used to abort running communication with ECR device.
        /// </summary>
        /// <returns>Success of the function call</returns>
        public eGRetVal Abort()
        {
            this.EnterFunction("Abort");
            if (m_AppProtocol == null)
            {
                return LeaveFunction( eGRetVal.EcrNotInitialised );
            }

            return LeaveFunction(m_AppProtocol.Abort());
        }
        /// <summary>
        /// This function is used for ESC/POS commands support
        /// </summary>
        /// <param name="f_Header">Request string to ECR device that starts with command name</param>
        /// <param name="f_ReceivedData">Received data (including the header) sent by ECR device</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal ReceiveDeviceInfo(string f_Header, out string f_ReceivedData)
        {
            this.EnterFunction("ReceiveDeviceInfo", f_Header);
            // The output is cleared first so it is null on every early return.
            f_ReceivedData = null;
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            eGRetVal l_Result = m_AppProtocol.ReceiveDeviceInfo(f_Header, out f_ReceivedData);

            return LeaveFunction(l_Result, f_ReceivedData);
        }
        /// <summary>
        /// This function returns the cash register device information
        /// </summary>
        /// <param name="f_PropertyName">Name of the property to query</param>
        /// <param name="f_PropertyValue">Value of the property</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal GetDeviceInfo(string f_PropertyName, out string f_PropertyValue)
        {
            this.EnterFunction("GetDeviceInfo", f_PropertyName);
            // The output is cleared before the checks, so both error paths return a null value.
            f_PropertyValue = null;
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            if (string.IsNullOrEmpty(f_PropertyName))
            {
                return LeaveFunction(eGRetVal.InvalidInputZeroData);
            }

            // Property names are lower-cased before the query so that lookups ignore case.
            eGRetVal l_Result = m_AppProtocol.GetDeviceInfo(f_PropertyName.ToLower(), out f_PropertyValue);

            return LeaveFunction(l_Result, f_PropertyValue);
        }


        /// <summary>
        /// This function will check if the given table is supported on the ECR device
        /// </summary>
        /// <param name="f_TableName">Table ID to check</param>
        /// <returns>Support (true) or no support (false)</returns>
        public bool IsTableSupported(string f_TableName)
        {
            this.EnterFunction("IsTableSupported", f_TableName);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(false, eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.IsTableSupported(f_TableName),eGRetVal.AllOk);
        }
        /// <summary>
        /// This function opens the given table.
        /// </summary>
        /// <param name="f_TableName">Table to open</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal OpenTable(string f_TableName)
        {
            // This is the only table call wrapped in a catch: any exception from the protocol
            // comes back as UnknownError rather than being thrown to the COM client.
            try
            {
                this.EnterFunction("OpenTable", f_TableName);
                if (m_AppProtocol == null)
                {
                    return LeaveFunction(eGRetVal.EcrNotInitialised);
                }
                // Table names are upper-cased for the protocol; a null name is passed through for
                // the protocol to reject.
                if(f_TableName != null)
                    f_TableName = f_TableName.ToUpper();

                return LeaveFunction(m_AppProtocol.OpenTable(f_TableName));
            }
            catch
            {
                return LeaveFunction(eGRetVal.UnknownError);
            }
        }
        /// <summary>
        /// This function sets the table parameters (if any)
        /// </summary>
        /// <param name="f_Name">Name of the parameter</param>
        /// <param name="f_Value">Value of the parameter (if any)</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal SetTableParam(string f_Name, string f_Value)
        {
            this.EnterFunction("SetTableParam");
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.SetTableParam(f_Name, f_Value));
        }
        /// <summary>
        /// This function closes the currently open table
        /// </summary>
        /// <returns>Success of the function call</returns>
        public eGRetVal CloseTable()
        {
            this.EnterFunction("CloseTable");
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.CloseTable());
        }
        /// <summary>
        /// This function flushes the table to the database, leaving it open.
        /// </summary>
        /// <returns>Success of the function</returns>
        public eGRetVal FlushRecords()
        {
            this.EnterFunction("FlushRecords");
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.FlushRecords());
        }
        /// <summary>
        /// This function clears the table with the given name.
        /// </summary>
        /// <param name="f_TableName">Name of the table to clear</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal ClearTable(string f_TableName)
        {
            this.EnterFunction("ClearTable",f_TableName);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.ClearTable(f_TableName));
        }

        /// <summary>
        /// This function queries the info about the table
        /// </summary>
        /// <param name="f_PropertyName">Name of the property to query</param>
        /// <param name="f_PropertyValue">Value of the table property</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal GetTableInfo(string f_PropertyName, out string f_PropertyValue)
        {
            this.EnterFunction("GetTableInfo", f_PropertyName);
            // Cleared first, as in GetDeviceInfo.
            f_PropertyValue = null;
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            if (string.IsNullOrEmpty(f_PropertyName))
            {
                return LeaveFunction(eGRetVal.InvalidInputZeroData);
            }

            // Table property names are lower-cased the same way as device properties.
            eGRetVal l_Result = m_AppProtocol.GetTableInfo(f_PropertyName.ToLower(), out f_PropertyValue);

            return LeaveFunction(l_Result, f_PropertyValue);
        }


        /// <summary>
        /// This function will return the current table header structure
        /// </summary>
        /// <param name="f_Header">Header list of the current table record</param>
        /// <returns>Success of the function (in any case when this function
        /// is called during the table open/close period it will return an error because
        /// of programming practices)</returns>
        public eGRetVal GetHeader(out string f_Header)
        {
            this.EnterFunction("GetHeader");
            // The result starts as EcrNotInitialised and is overwritten only when a protocol
            // exists, so the header path and the null-header path both end at one logged exit.
            eGRetVal l_Result = eGRetVal.EcrNotInitialised;
            if(m_AppProtocol == null)
            {
                f_Header = null;
            }
            else
            { 
                l_Result = m_AppProtocol.GetHeader(out f_Header);
            }
            // Headers are returned in upper case, while SetHeader sends them in lower case, so
            // field names are matched without regard to case.
            if (f_Header != null)
            {
                f_Header = f_Header.ToUpper();
            }

            return LeaveFunction(l_Result, f_Header);
        }
        /// <summary>
        /// This function sets the new header structure in the table
        /// </summary>
        /// <param name="f_Header">New header to set</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal SetHeader(string f_Header)
        {
            // This entry has no call logging, so header writes do not show up in the call log.
            if (m_AppProtocol == null)
            {
                return eGRetVal.EcrNotInitialised;
            }
            // A null header is passed on unchanged so the protocol decides how to handle it.
            if (f_Header != null)
            {
                f_Header = f_Header.ToLower();
            }

            return m_AppProtocol.SetHeader(f_Header);
        }



        /// <summary>
        /// This function will clear the records in the range [f_LowerRecordIndex,
        /// f_UpperrecordIndex]. To clear all entries of the table both lower and upper bounds
        /// must be set to null (or "").
        /// </summary>
        /// <param name="f_LowerRecordIndex">Lower index of the record */For scale related tables (like PLU) all index marks are the same</param>
        /// <param name="f_UpperRecordIndex">Upper index of the record */For scale related tables (like PLU) all index marks are the same</param>
        /// <param name="f_DeleteMode">If true the data will be hard-deleted, 
        /// otherwise they will just be hidden from the programming interface.</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal ClearRecords(string f_LowerRecordIndex, 
                                     string f_UpperRecordIndex,
                                     eClearRecord f_DeleteMode)
        {
            this.EnterFunction("ClearRecords:" + f_DeleteMode.ToString(), f_LowerRecordIndex, f_UpperRecordIndex);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.ClearRecords(f_LowerRecordIndex, 
                                                            f_UpperRecordIndex, 
                                                            f_DeleteMode));
        }
        /// <summary>
        /// Thsi function calculates the number of records that the current filter parameter are set
        /// to.
        /// </summary>
        /// <returns>Number of records that the current filter parameters are set to</returns>
        public int GetRecordCount()
        {
            this.EnterFunction("GetRecordCount");
            if (m_AppProtocol == null)
            {
                // -1 marks "no count available", since a real record count is never negative.
                return LeaveFunction(-1, eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.GetRecordCount());
        }
        /// <summary>
        /// The function will set the data filter for a specific table. The
        /// apsolute maximum number of entries that can be queried is 65535, thus
        /// uppser and lower index for the range must be in [0, 65535].
        /// </summary>
        /// <param name="f_LowerIndex">This function sets the lower bound on the range of records 
        /// (numbers data type). Mininal value can be 0 or 1.  If lower or upper index is set to
        /// null or empty string it will be assumed the maximum range.</param>
        /// <param name="f_UpperIndex">This function sets the upper bound on the range of records 
        /// (numbers data type). Maximal value is 65535.  If lower or upper index is set to
        /// null or empty string it will be assumed the minimal range.</param>
        /// <param name="f_NonZeroSale">If true (for PLU tables) it will refuse the entry of 0 PLU sales
        /// otherwise it will return all data.</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal SetFilter(string f_LowerIndex, string f_UpperIndex, bool f_NonZeroSale)
        {
            // The filter kind is part of the logged function name, so "SetFilterNZ" and
            // "SetFilterAll" can be told apart in the log without an extra parameter.
            if (f_NonZeroSale)
            {
                this.EnterFunction("SetFilterNZ", f_LowerIndex, f_UpperIndex);
            }
            else
            {
                this.EnterFunction("SetFilterAll", f_LowerIndex, f_UpperIndex);
            }
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.SetFilter(f_LowerIndex, 
                                                         f_UpperIndex, 
                                                         f_NonZeroSale));
        }
        /// <summary>
        /// This function opens the first database record within filter ranges
        /// (set by <see cref="SetFilter"/> function call - if no filter was
        /// set it will assume the widest possible filter).
        /// </summary>
        /// <param name="f_RecordIndex">Returns the record index</param>
        /// <param name="f_RecordData">Record data as header-data string</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal GetFirstRecord(out string f_RecordIndex, out string f_RecordData)
        {
            this.EnterFunction("GetFirstRecord");
            // Outputs are set to null when no protocol exists, since out parameters must be
            // assigned on every path.
            eGRetVal l_Result = eGRetVal.EcrNotInitialised;
            if(m_AppProtocol == null)
            {
                f_RecordData = null;
                f_RecordIndex = null;
            }
            else
            { 
                l_Result = m_AppProtocol.GetFirstRecord(out f_RecordIndex, out f_RecordData);
            }
            return LeaveFunction(l_Result, f_RecordIndex, f_RecordData);
        }
        /// <summary>
        /// This function opens the next database record within speciffied filter ranges
        /// (set by <see cref="SetFilter"/> function call - if no filter was
        /// set it will assume the widest possible filter).
        /// </summary>
        /// <param name="f_RecordIndex">Index of the next record</param>
        /// <param name="f_RecordData">Data of the next record</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal GetNextRecord(out string f_RecordIndex, out string f_RecordData)
        {
            this.EnterFunction("GetNextRecord");
            // Same pattern as GetFirstRecord: null outputs with EcrNotInitialised, otherwise the
            // protocol fills both.
            eGRetVal l_Result = eGRetVal.EcrNotInitialised;
            if(m_AppProtocol == null)
            {
                f_RecordData = null;
                f_RecordIndex = null;
            }
            else
            {
                l_Result = m_AppProtocol.GetNextRecord(out f_RecordIndex, out f_RecordData);
            }
            return LeaveFunction(l_Result, f_RecordIndex, f_RecordData);
        }
        /// <summary>
        /// This function reads the querried record from the cash register
        /// </summary>
        /// <param name="f_RecordIndex">Index of the desired record</param>
        /// <param name="f_RecordData">Record data as header-data string</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal GetRecord(string f_RecordIndex, out string f_RecordData)
        {
            this.EnterFunction("GetRecord", f_RecordIndex);
            // The record data is null when no protocol is active.
            eGRetVal l_Result = eGRetVal.EcrNotInitialised;
            if(m_AppProtocol == null)
            {
                f_RecordData = null;
            }
            else
            {
                l_Result = m_AppProtocol.GetRecord(f_RecordIndex, out f_RecordData);
            }
            return LeaveFunction(l_Result, f_RecordData);
        }
        /// <summary>
        /// This function will send the cash register device the table record.
        /// If the record with given index already exists it will
        /// rewrite the old record.
        /// </summary>
        /// <param name="f_RecordIndex">Index of the record to set. This
        /// index must match to the index of the field stored in header
        /// field.</param>
        /// <param name="f_RecordData">Record data in header-data string format</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal SetRecord(string f_RecordIndex, string f_RecordData)
        {
            this.EnterFunction("SetRecord", f_RecordIndex, f_RecordData);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.SetRecord(f_RecordIndex, 
                                                         f_RecordData));
        }
        #endregion

        #region Helper functions

        /// <summary>
        /// This function will return the level of error that has occured.
        /// All levels have different notification and behavior methods.
        /// </summary>
        /// <param name="f_ErrorCode">Code of the error that occured.</param>
        /// <returns>Level of the error message</returns>
        public eErrLevel GetErrorLevel(eGRetVal f_ErrorCode)
        {
            this.EnterFunction("GetErrorLevel", f_ErrorCode.ToString());
            return LeaveFunction(SCErrorList.GetErrorLevel(f_ErrorCode));
        }
        /// <summary>
        /// This function will return the associated error catogory.
        /// </summary>
        /// <param name="f_ErrorCode">Code of the error that occured.</param>
        /// <returns>Category of the error message</returns>
        public eErrTypes GetErrorType(eGRetVal f_ErrorCode)
        {
            this.EnterFunction("GetErrorLevel", f_ErrorCode.ToString());
            return LeaveFunction(SCErrorList.GetErrorType(f_ErrorCode));
        }
        /// <summary>
        /// This function will evaluate the error description of the given error code.
        /// </summary>
        /// <param name="f_ErrorCode">Global error code that needs to be evaluated</param>
        /// <param name="f_ErrorText">The textual description of the error with additional
        /// data set by the software component (if needed - for example for driver error codes)</param>
        /// <returns>Success of the text lookup</returns>
        public eGRetVal GetErrorText(eGRetVal f_ErrorCode, out string f_ErrorText)
        {
            this.EnterFunction("GetErrorText", f_ErrorCode.ToString());
            string l_DetText;

            // The text is built in layers: the base text, then " (detail)" from the error logger,
            // then " [message]" from the protocol; for example "Timeout (port COM1) [no answer]".
            eGRetVal l_Res = CLibLang.GetText(f_ErrorCode, out f_ErrorText);
            // Each extra part is added only when its source exists and has data for this same
            // code, so details stored for other codes are not shown.
            if((m_ErrInfo != null) && m_ErrInfo.GetErrorAddInfo(f_ErrorCode, out l_DetText))
            {
                f_ErrorText += " (" + l_DetText + ")";
            }
            if((m_AppProtocol != null) && m_AppProtocol.GetLastErrorMsg(f_ErrorCode, out l_DetText))
            {
                f_ErrorText += " [" + l_DetText + "]";
            }

            // The result reflects only the base text lookup; missing extra details never turn it
            // into a failure.
            return LeaveFunction(l_Res);
            
        }

        /// <summary>
        /// This function executes the cash register call that is specified by the name and 2 range
        /// parameters
        /// </summary>
        /// <param name="f_ReportName">Name of the report</param>
        /// <param name="f_Mode">Mode of the report (reset or no reset)</param>
        /// <param name="f_RangeMin">Minimal range of the report - can be null for all-day report or 0</param>
        /// <param name="f_RangeMax">Maximal range of the report - can be null (or 0) for all-day report or for day-time
        /// report</param>
        /// <returns>Success of the operation (a <c>TIMEOUT</c> flag is also possible -
        /// for some calls it can be also acceptable success information)</returns>
        public eGRetVal MakeReport(string f_ReportName, 
                                   string f_Mode, 
                                   string f_RangeMin, 
                                   string f_RangeMax)
        {
            this.EnterFunction("MakeReport", f_ReportName, f_Mode, f_RangeMin, f_RangeMax);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            // Report names are sent in upper case and modes in lower case; a null name or mode
            // throws here, since neither is checked first.
            return LeaveFunction(m_AppProtocol.MakeReport(f_ReportName.ToUpper(), 
                                                          f_Mode.ToLower(), 
                                                          f_RangeMin, 
                                                          f_RangeMax));
        }
        /// <summary>
        /// This function will check if the terminal supports a report command with specifided parameters
        /// </summary>
        /// <param name="f_ReportName">The report name (this value is X/Z/etc. for z-report - not DT_10/XX_29)</param>
        /// <param name="f_Mode">The reset mode. If string is empty or null - the report can be run in one way
        /// only - with no option of reset (for example EOJ)</param>
        /// <param name="f_RangeMin">The minimal range. Null or 0 if not applicable</param>
        /// <param name="f_RangeMax">The maximal range. Null or 0 if not applicable</param>
        /// <returns>True if the specifided formats fits to the current deviceInfo</returns>
        public bool SupportReport(string f_ReportName, 
                                  string f_Mode,
                                  string f_RangeMin, 
                                  string f_RangeMax)
        {
            this.EnterFunction("SupportReport", f_ReportName, f_Mode, f_RangeMin, f_RangeMax);

            if (m_AppProtocol == null)
            {
                return LeaveFunction(false, eGRetVal.EcrNotInitialised);
            }

            // Uses the same case rules as MakeReport, so a report that passes this check is sent
            // in the same form.
            return LeaveFunction(m_AppProtocol.SupportReport(f_ReportName.ToUpper(), 
                                                   f_Mode?.ToLower(),
                                                   f_RangeMin,
                                                   f_RangeMax),
                                                   eGRetVal.AllOk);
        }

        /// <summary>
        /// This function will execute the receiving of the specific logo data from the ECR and
        /// copy it to the file whose name is sent as the parameter.
        /// </summary>
        /// <param name="f_LogoType">Type of logo to receive (eg. "1", "2", "3").</param>
        /// <param name="f_FileName">File name of the file that contains the logo.</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal ReceiveGrLogo(string f_LogoType, string f_FileName)
        {
            this.EnterFunction("ReceiveGrLogo", f_LogoType, f_FileName);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            // The logo type is upper-cased; the file name is passed as given, since path case may
            // matter to the file system.
            return LeaveFunction(m_AppProtocol.ReceiveGrLogo(f_LogoType.ToUpper(), f_FileName));
        }

        /// <summary>
        /// This function will execute the sending of the specific logo data to the ECR from the
        /// specified file that can be of type supported by the underlying library.
        /// </summary>
        /// <param name="f_LogoType">Type of logo to send (eg "1", "2", "3")</param>
        /// <param name="f_FileName">File name of the file that contains the logo.</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal SendGrLogo(string f_LogoType, string f_FileName)
        {
            this.EnterFunction("SendGrLogo", f_LogoType, f_FileName);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            // Same case handling as ReceiveGrLogo.
            return LeaveFunction(m_AppProtocol.SendGrLogo(f_LogoType.ToUpper(), f_FileName));
        }

        #endregion

        /// <summary>
        /// This function is internally used to query the status of the app protocol.
        /// </summary>
        /// <returns>State of the communication class</returns>
        internal eEcrState GetState()
        {
            this.EnterFunction("GetRecordCount");
            if(m_AppProtocol == null)
            {
                // With no active cash register the state is reported as NotConnected, not as an
                // error.
                return LeaveFunction(eEcrState.NotConnected);
            }
            return LeaveFunction(m_AppProtocol.GetState());
        }


        /// <summary>
        /// This command synchronizes the Cash Register date and time with the PC date and time
        /// </summary>
        /// <returns>Success of the function</returns>
        public eGRetVal SetDateTime()
        {

            this.EnterFunction("SetDateTime");
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.SetDateTime());
        }

        /// <summary>
        /// This function will test if the ECR datalink supports the commands for the given function.
        /// </summary>
        /// <param name="f_FnctName">Function name to query (uppercase)</param>
        /// <returns>Support query result</returns>
        public bool SupportFunction(string f_FnctName)
        {
            this.EnterFunction("SupportFunction", f_FnctName);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(false, eGRetVal.EcrNotInitialised);
            }

            // Function names are upper-cased, so callers may pass any case.
            return LeaveFunction(m_AppProtocol.SupportFunction(f_FnctName.ToUpper()), eGRetVal.AllOk);
        }
        /// <summary>
        /// This function initializes the receipt session. This session opens the receipt, prepares it for
        /// fill-in and closes it.
        /// </summary>
        /// <param name="f_ReceiptMode">The mode of receipt generation ("C","T","R" - All-Day,
        /// Open-Train, Close-Train)</param>
        /// <param name="f_ReceiptType">The way how the receipt will be handled ("B", "O", "C" - Sale, Return, Copy)</param>
        /// <returns>Success of the function</returns>
        public eGRetVal OpenReceipt(string f_ReceiptMode, string f_ReceiptType)
        {
            this.EnterFunction("OpenReceipt", f_ReceiptMode, f_ReceiptType);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            return LeaveFunction(m_AppProtocol.OpenReceipt(f_ReceiptMode, f_ReceiptType));
        }
        /// <summary>
        /// This function queries the info about the receipt mode FF
        /// </summary>
        /// <param name="f_Command">The command id to query the header for</param>
        /// <param name="f_Header">The receipt header</param>
        /// <returns>Success of the query</returns>
        public eGRetVal GetReceiptHeader(string f_Command, out string f_Header)
        {
            this.EnterFunction("GetReceiptHeader", f_Command);
            if (m_AppProtocol == null)
            {
                // The header must be assigned before the early return because it is an out
                // parameter.
                f_Header = null;
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            eGRetVal l_Result = m_AppProtocol.GetReceiptHeader(f_Command, out f_Header);
            return LeaveFunction(l_Result, f_Header);
        }

        /// <summary>
        /// This function sends the fill in command to the receipt
        /// </summary>
        /// <param name="f_Command">String identifying the command to perform</param>
        /// <param name="f_Parameters">The parameters for the specified command</param>
        /// <returns>Success of the function call</returns>
        public eGRetVal ReceiptCommand(string f_Command, string f_Parameters)
        {
            this.EnterFunction("ReceiptCommand", f_Command, f_Parameters);
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }

            return LeaveFunction(m_AppProtocol.ReceiptCommand(f_Command, f_Parameters));
        }

        /// <summary>
        /// This function closes the receipt mode FF
        /// </summary>
        /// <returns>Success of the function</returns>
        public eGRetVal CloseReceipt()
        {
            this.EnterFunction("CloseReceipt");
            if (m_AppProtocol == null)
            {
                return LeaveFunction(eGRetVal.EcrNotInitialised);
            }
            return LeaveFunction(m_AppProtocol.CloseReceipt());
        }
    }
}
