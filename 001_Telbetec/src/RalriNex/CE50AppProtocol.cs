/*
 * Drives a cash register through a line-oriented text protocol on top of a link-protocol object.
 * Every request goes out as "TYPE\tREQ[\tdata]\n". Every reply must begin with "TYPE\tRSP\t", and
 * its first remaining field is an error number that SplitDecodeErrorNumber turns into an eGRetVal.
 * Connect sends CONNECT and then GETDEVINFO. That reply becomes the nested E50DeviceInfo, which
 * also loads the capability set for the device's protocol version. Table, report, logo and receipt
 * operations then build GETHEAD/SETHEAD/GETREC/SETREC/GETCOUNT/RESETREC or configured commands
 * from those definitions. The expected order is a link protocol from CreateLinkProtocol, then
 * Connect, then OpenTable or OpenReceipt, their close, and Disconnect. Shared state includes the
 * open table name, the read filter, a list of delayed record clears that is flushed before reads,
 * and a cache of record counts used to resolve "$NAME" references in configuration.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Telbetec.Utils;

namespace Telbetec.RalriNex
{
	/// <summary>
	/// Keeps one device session per instance. Any operation that needs a longer timeout raises
	/// m_CurrentApplicationPacketTimeOut and restores it afterwards. Every timeout it sets is
	/// clamped so that values below 100 become 1000.
	/// </summary>
	internal class CE50AppProtocol : CAppProtocol
	{
		#region Constructor, Destructor

		/// <summary>
		/// Both arguments must be non-empty. The pair must also name an entry in the cash-register
		/// list, otherwise InvalidOperationException is thrown before any other field is set up.
		/// The readonly m_EcrTypeName can only be set here. Connect later compares it with the
		/// device's own "type\tcountry" string.
		/// </summary>
		public CE50AppProtocol(string f_Country, string f_IdentName)
		{
			if (string.IsNullOrEmpty(f_Country))
				throw new ArgumentNullException("f_Country");
			if (string.IsNullOrEmpty(f_IdentName))
				throw new ArgumentNullException("f_IdentName");

			m_EcrTypesList = new CCashRegCapabilities();
			if ((m_EcrTypesList.OpenCashRegisterList(f_Country, f_IdentName) != eGRetVal.AllOk))
				throw new InvalidOperationException();

			// The expected type name comes from IdentString when that is configured, and is used
			// as-is. Otherwise it is IdentName plus a tab plus the country, and as a last resort
			// the given ident name plus a tab plus the country.
			if (m_EcrTypesList.GetValue("IdentString", out m_EcrTypeName) != eGRetVal.AllOk)
			{
				if (m_EcrTypesList.GetValue("IdentName", out m_EcrTypeName) == eGRetVal.AllOk)
					m_EcrTypeName = m_EcrTypeName + "\t" + f_Country;
				else
					m_EcrTypeName = f_IdentName + "\t" + f_Country;
			}

			string s;
			// The same encoding string feeds both the packet text converter and the raw journal
			// file, so request text and stored raw records use one code page. It falls back to a
			// fixed default when the list has no "encoding" value.
			if (m_EcrTypesList.GetValue("encoding", out s) != eGRetVal.AllOk)
				s = "Windows-1250";

			string decimalSeparators;
			if (m_EcrTypesList.GetValue("Separators", out decimalSeparators) != eGRetVal.AllOk)
				decimalSeparators = ".";
			// One separator character is passed with '\0' as the second argument, and two
			// characters are passed as a pair. For example, "," gives (',', '\0') and ".," gives
			// ('.', ','). A configured string of any other length leaves m_NumTxt unchanged.
			if (decimalSeparators.Length == 1)
				m_NumTxt.SetEcrInterfaceSeparators(decimalSeparators[0], '\0');
			else if (decimalSeparators.Length == 2)
				m_NumTxt.SetEcrInterfaceSeparators(decimalSeparators[0], decimalSeparators[1]);

			m_AbortTimeOut = 5000;
			// Clear sets GetCount to -2, which SetFilter reads as "count not fetched yet". The
			// default struct value of 0 would instead look like an empty table.
			m_FilterSettings.Clear();
			// The record-count cache keeps a back reference to this instance so it can send
			// GETCOUNT itself. Connect and Disconnect call ClearAll on it, so it has to exist
			// before either runs.
			GetMaxRecorClass = new CGetMaxRecord(this);

			m_TextDataConvert = new CTextBinConvertE50(s);
			m_RawDataFile = new CTxtJrnFile(s, "\n");

			int connTimeOut;
			// This connect timeout is the fallback for the application timeout whenever the device
			// or a table does not configure one. CloseTable and CloseReceipt also reset to it.
			if (m_EcrTypesList.GetValue("ConnectTimeOut", out connTimeOut) == eGRetVal.AllOk)
				m_ConnectPacketTimeOut = connTimeOut;
			else
				m_ConnectPacketTimeOut = 1000;
		}

		/// <summary>
		/// Teardown runs in dependency order. Running communication is aborted first, then an open
		/// table is closed (flushing pending changes), then the session is ended with DISCONNECT.
		/// Only after that is the link disposed. Exceptions from the link's Dispose are swallowed
		/// so that base.Dispose always runs.
		/// </summary>
		public override void Dispose()
		{
			if (IsCommunication(true)) Abort();
			if (IsTableOpen()) CloseTable();
			if (IsConnected()) Disconnect();
			try
			{
				if (m_LinkProtocol != null)
					m_LinkProtocol.Dispose();
			}
			catch { }

			base.Dispose();
		}
		#endregion

		#region Standard communication functions
		/// <summary>
		/// Name and password are only logged; the CONNECT request carries no data. On any failure
		/// after the link connected, the link or the whole session is disconnected again before
		/// returning.
		/// </summary>
		public override eGRetVal Connect(string f_Name, string f_Password)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "Connect";
			string[] dParam = new string[] { f_Name, f_Password };
			EnterFunction(cFncLev, cFncName, dParam);

			if (m_LinkProtocol == null)
				return LeaveFunction(cFncLev, eGRetVal.EcrNotInitialised);
			if (m_LinkProtocol.GetLinkInfo(eLinkStateInfoTypes.IsConnected) != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.AlreadyConnected);

			// The previous device's info and all cached record counts are dropped first. A failed
			// Connect therefore leaves m_DeviceInfo null, which ReceiveDeviceInfo uses to detect
			// that no device data is available.
			m_DeviceInfo = null;
			GetMaxRecorClass.ClearAll();

			eGRetVal result;
			result = m_LinkProtocol.Connect();
			if (result != eGRetVal.AllOk)
			{
				SetLastError(result, m_LinkProtocol.ErrorMessage);
				m_LinkProtocol.Disconnect();
				return LeaveFunction(cFncLev, result, "LinkProtocolConnect()");
			}

			string recPacket;
			// CONNECT is tried at most twice, and only a RequestRejected answer on the first try
			// leads to a second try. For example, rejected then AllOk ends the loop connected.
			// Rejected twice, or any timeout, disconnects the link and returns that result. A
			// communication timeout is reported as ConnectionTimeOut.
			int retry = 2;
			while (retry > 0)
			{
				result = SendReceivePacket(s_ConnectString, null, out recPacket);
				if (result == eGRetVal.CommunicationTimeOut) // Maybe, it is connected already...
					result = eGRetVal.ConnectionTimeOut;
				if (result == eGRetVal.AllOk)
					result = SplitDecodeErrorNumber(ref recPacket, s_ConnectString);

				--retry;
				if ((retry > 0) && (result == eGRetVal.RequestRejected)) continue;
				if (result == eGRetVal.AllOk) break;
				SetLastError(result, m_LinkProtocol.ErrorMessage);
				m_LinkProtocol.Disconnect();
				return LeaveFunction(cFncLev, result, s_ConnectString);
			}

			// The connected flag is set once CONNECT has been accepted. From here on, failure
			// paths call Disconnect, which ends the session on the device with DISCONNECT instead
			// of only dropping the link.
			m_CommunicationState |= eAppCommStates.Connected;
			result = SendReceivePacket("GETDEVINFO", null, out recPacket);
			if (result == eGRetVal.AllOk)
				result = SplitDecodeErrorNumber(ref recPacket, "GETDEVINFO");
			if (result == eGRetVal.AllOk)
			{
				// The device info is kept even when parsing or capability loading fails, so the
				// error text can use its version and short info. An empty GETDEVINFO reply
				// (InvalidInputZeroData) is reported as IncorectEcrReply.
				E50DeviceInfo info = new E50DeviceInfo(recPacket, this, out result);
				m_DeviceInfo = info;
				if (result == eGRetVal.InvalidInputZeroData) result = eGRetVal.IncorectEcrReply;
				switch (result)
				{
				case eGRetVal.AllOk:
					// The device must report exactly the configured "type\tcountry". With
					// limit_protocol set, the first version component plus "F" or "NF" must also
					// occur in the upper-cased limit string. For example, protocol version 2 on a
					// fiscal device gives "2F", which the limit "1NF,2F" accepts.
					if (m_DeviceInfo.TypeName != m_EcrTypeName)
						result = eGRetVal.WrongEcrTypeConnected;
					else if (!string.IsNullOrEmpty(m_LimitProtocolVersion))
					{
						string protVer = info.ProtocolVersion.ToString(1) + (info.IsFiscal ? "F" : "NF");
						if (!m_LimitProtocolVersion.Contains(protVer))
							result = SetLastError(eGRetVal.DisabledEcrProtocolVersion, info.GetVersionStr());
					}
					break;
				case eGRetVal.NotSupportedEcrProtocolVersion:
					SetLastError(eGRetVal.NotSupportedEcrProtocolVersion, info.GetVersionStr());
					break;
				}
				// Any rejection disconnects right away. The error message uses the device's five
				// main info fields with tabs turned into underscores, so it stays on one line.
				if (result != eGRetVal.AllOk)
				{
					Disconnect();
					SetLastError(result, info.ShortInfoString.Replace('\t', '_'));
					return LeaveFunction(CAppProtocol.eFunctionLevel.Internal2, result, "(ecr type)", m_EcrTypeName);
				}
				// Capability entries whose key starts with "$" seed the record-count cache under
				// the key without "$", and existing entries are not overwritten. For example,
				// "$X_DEF"="500" becomes the fallback count CGetMaxRecord.GetValue uses for "X".
				info.SetValues("$", GetMaxRecorClass, false);
			}
			else
				Disconnect();

			int connTimeOut;
			// The application timeout comes from the device's AppTimeOut capability, otherwise
			// from the connect timeout. After a failed GETDEVINFO, m_DeviceInfo is null and the
			// connect timeout is used.
			if ((m_DeviceInfo != null) && (m_DeviceInfo.GetValue("AppTimeOut", out connTimeOut) == eGRetVal.AllOk))
				m_CurrentApplicationPacketTimeOut = connTimeOut;
			else
				m_CurrentApplicationPacketTimeOut = m_ConnectPacketTimeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;

			return LeaveFunction(cFncLev, result);
		}

		/// <summary>
		/// Closes an open table first, so pending clears and flush commands reach the device; if
		/// that close fails the session stays up. Without a session only the link is dropped. A
		/// running exchange makes disconnecting refuse with CanNotDisconnect.
		/// </summary>
		public override eGRetVal Disconnect()
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "Disconnect");

			if (m_LinkProtocol == null)
				return LeaveFunction(cFncLev, eGRetVal.NotConnected);

			eGRetVal result;
			if (IsTableOpen())
			{
				result = CloseTable();
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
			}
			if (!IsConnected())
			{
				m_LinkProtocol.Disconnect();
				return LeaveFunction(cFncLev, eGRetVal.NotConnected);
			}
			if (IsCommunication(true))
			{
				return LeaveFunction(cFncLev, eGRetVal.CanNotDisconnect);
			}

			string recPacket;
			// The link's abort flag is cleared before sending DISCONNECT. The link is then
			// disconnected whether or not the device accepted the request, and the session state
			// and record-count cache are reset in every case.
			m_LinkProtocol.RemoveAbortFlag();
			result = SendReceivePacket(s_DisconnectString, null, out recPacket);
			if (result == eGRetVal.AllOk)
				result = SplitDecodeErrorNumber(ref recPacket, s_DisconnectString);
			if (result == eGRetVal.AllOk)
			{
				result = m_LinkProtocol.Disconnect();
				SetLastError(result, m_LinkProtocol.ErrorMessage);
			}
			else
				m_LinkProtocol.Disconnect();
			m_CommunicationState = eAppCommStates.Disconnected;
			GetMaxRecorClass.ClearAll();
			return LeaveFunction(cFncLev, result);
		}

		/// <summary>
		/// Answers from the live device info while connected. Otherwise it opens a short
		/// connect/disconnect just to read GETDEVINFO, unless cached info can serve the request.
		/// </summary>
		public override eGRetVal ReceiveDeviceInfo(string f_Header, out string f_ReceivedData)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "ReceiveDeviceInfo";
			EnterFunction(cFncLev, cFncName, f_Header);

			// bIgnoreCache is true when the previous call passed a null header. A call such as
			// GetDeviceInfo(null) followed by GetDeviceInfo("x") while disconnected therefore
			// reconnects on the second call too, and passes true down as the addUnknown argument.
			bool bIgnoreCache = m_LastRequestSearchDevInfHeader;
			m_LastRequestSearchDevInfHeader = (f_Header == null);

			eGRetVal result;
			if (IsConnected())
			{
				result = m_DeviceInfo.GetDeviceInfo(f_Header, bIgnoreCache, out f_ReceivedData);
				return LeaveFunction(cFncLev, result, f_ReceivedData);
			}

			result = eGRetVal.AllOk;
			if ((m_DeviceInfo == null) || string.IsNullOrEmpty(f_Header) || (bIgnoreCache))
			{
				// Pokusíme se načíst informace o dané ECR
				m_DeviceInfo = null;
				// The Connect result is kept and the Disconnect result ignored. If Connect
				// reported AllOk but left no device info, NotConnected is returned instead.
				result = Connect(null, null);
				Disconnect();
			}
			if (m_DeviceInfo == null)
			{
				if (result == eGRetVal.AllOk)
					result = eGRetVal.NotConnected;
				f_ReceivedData = null;
				return LeaveFunction(cFncLev, result);
			}
			result = m_DeviceInfo.GetDeviceInfo(f_Header, bIgnoreCache, out f_ReceivedData);
			return LeaveFunction(cFncLev, result, f_ReceivedData);
		}
		#endregion

		#region Configuration functions
		/// <summary>
		/// The base class is asked first, and only its UnknownVariable lets this class try its own
		/// names. Names of the form "fiscalinfo\\name" with an all-lower-case remainder are
		/// answered from the fiscal info table. The last character of each such value is removed,
		/// except for "gethead", which returns a whole header.
		/// </summary>
		public override eGRetVal GetDeviceInfo(string f_PropertyName, out string f_PropertyValue)
		{
			eGRetVal result = base.GetDeviceInfo(f_PropertyName, out f_PropertyValue);
			if (result != eGRetVal.UnknownVariable)
				return result; // base class znal požadovanou vlastnost
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "E50.GetDeviceInfo";
			EnterFunction(cFncLev, cFncName, f_PropertyName);

			if (f_PropertyName.StartsWith(s_FiscalInfoStartStr))
			{	// "fiscalinfo\\..." ... An artificial table for uder simplicity of table reading.
				string s_FInfoVal = f_PropertyName.Substring(s_FiscalInfoStartStr.Length);
				if (CTextConvert.IsAlphaLowStr(s_FInfoVal, false))
				{
					result = GetFiscalInfoValue(s_FInfoVal, out f_PropertyValue);
					if (!string.IsNullOrEmpty(f_PropertyValue) && (s_FInfoVal != "gethead"))
						f_PropertyValue = f_PropertyValue.Substring(0, f_PropertyValue.Length - 1);
				}
			}

			return LeaveFunction(cFncLev, result, f_PropertyValue);
		}

		/// <summary>
		/// Only serial-port style settings are accepted. The setting is upper-cased, must start
		/// with "COM", and is passed whole as the link's "port" value; for example "com3" becomes
		/// "COM3". Any earlier link object is replaced.
		/// </summary>
		protected override eGRetVal CreateLinkProtocol(string f_LinkProtocolSettings)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.Internal1;
			const string cFncName = "CreateLinkProtocol";
			EnterFunction(cFncLev, cFncName, f_LinkProtocolSettings);
			if ((f_LinkProtocolSettings == null) || (f_LinkProtocolSettings == ""))
				return LeaveFunction(cFncLev, eGRetVal.InvalidInputZeroData);

			f_LinkProtocolSettings = f_LinkProtocolSettings.ToUpper();
			if (!(f_LinkProtocolSettings.StartsWith("COM")))
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedLinkProctocolType);
			m_LinkProtocol = new CE50USBLinkProtocol();
			return LeaveFunction(cFncLev, m_LinkProtocol.SetConfigValue("port", f_LinkProtocolSettings));
		}

		/// <summary>
		/// Handles limit_protocol (the stored upper-cased limit or null) and ecr_encoding (the
		/// configured encoding or the fixed default). Names of the form "table_comm_name_&lt;user
		/// table&gt;" need device info and return the table name used on the wire.
		/// </summary>
		public override eGRetVal GetConfigValue(string f_Name, out string f_Value)
		{
			eGRetVal result = base.GetConfigValue(f_Name, out f_Value);
			if (result != eGRetVal.UnknownVariable)
				return result; // base class znal požadovanou vlastnost
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "CE50AppProt.GetConfigValue";
			EnterFunction(cFncLev, cFncName);

			switch (f_Name)
			{
				case "limit_protocol":
					f_Value = m_LimitProtocolVersion;
					return LeaveFunction(cFncLev, eGRetVal.AllOk, f_Value);

				case "ecr_encoding":
					result = m_EcrTypesList.GetValue("encoding", out f_Value);
					if (result != eGRetVal.AllOk)
						f_Value = "Windows-1250";
					break;
			}
		
			if (f_Name.StartsWith("table_comm_name_"))
			{
				if (m_DeviceInfo == null)
					return LeaveFunction(cFncLev, eGRetVal.NotConnected);

				f_Value = GetTableCommName(f_Name.Remove(0, "table_comm_name_".Length));
				if (string.IsNullOrEmpty(f_Value))
					return LeaveFunction(cFncLev, eGRetVal.UnknownVariable);
			}
			return LeaveFunction(cFncLev, result, f_Value);
		}

		/// <summary>
		/// Returns null when the table has no definition or a malformed one; the status from
		/// GetTableParam is not passed on.
		/// </summary>
		protected string GetTableCommName(string f_UserName)
		{
			string commName;
			string identFile;
			GetTableParam(f_UserName, out commName, out identFile);
			return commName;
		}

		/// <summary>
		/// Reads "Table_&lt;USER NAME&gt;" from the device capabilities and requires m_DeviceInfo
		/// to be set. A value without '|' is the definition file, and the upper-cased user name is
		/// used on the wire. A value "ART|items" gives wire name "ART" and file "items". An empty
		/// part yields ConfigDataError but still fills the outputs, and three or more parts yield
		/// ConfigDataError with null outputs.
		/// </summary>
		protected eGRetVal GetTableParam(string f_UserName, out string f_CommName, out string f_IdentFile)
		{
			if (string.IsNullOrEmpty(f_UserName))
			{
				f_CommName = null;
				f_IdentFile = null;
				return eGRetVal.InvalidInputZeroData;
			}
			f_UserName = f_UserName.ToUpper();
			string tableDef;
			eGRetVal result = m_DeviceInfo.GetValue("Table_" + f_UserName, out tableDef);
			if (string.IsNullOrEmpty(tableDef))
				result = eGRetVal.ConfigDataError;
			if (result == eGRetVal.AllOk)
			{
				string[] tableDefParts = tableDef.Split(new char[] { '|' });
				switch (tableDefParts.Length)
				{
				case 1:
					f_CommName = f_UserName.ToUpper();
					f_IdentFile = tableDef;
					return result;

				case 2:
					f_CommName = tableDefParts[0];
					f_IdentFile = tableDefParts[1];
					if (string.IsNullOrEmpty(f_CommName) || string.IsNullOrEmpty(f_IdentFile))
					{
						result = eGRetVal.ConfigDataError;
					}
					f_CommName = f_CommName.ToUpper();
					return result;
				}

				result = eGRetVal.ConfigDataError;
			}

			f_CommName = null;
			f_IdentFile = null;
			return result;
		} // GetTableParam

		/// <summary>
		/// After the base reset, this clears the protocol-version limit and switches header
		/// transformation back on.
		/// </summary>
		public override eGRetVal ResetConfigValues()
		{
			eGRetVal result = base.ResetConfigValues();
			if (result != eGRetVal.AllOk)
				return result;

			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "CE50AppProt.ResetConfigValues";
			EnterFunction(cFncLev, cFncName);

			m_LimitProtocolVersion = null;
			if (m_HeaderData != null)
				m_HeaderData.DisableTransformationState(false);

			return LeaveFunction(cFncLev, result);
		}

		/// <summary>
		/// limit_protocol is stored upper-cased, and an empty value removes the limit.
		/// no_transformation is forwarded to the header converter as a boolean, so a table header
		/// object must exist. Any other name returns the base class's UnknownVariable.
		/// </summary>
		public override eGRetVal SetConfigValue(string f_Name, string f_Value)
		{
			eGRetVal result = base.SetConfigValue(f_Name, f_Value);
			if (result != eGRetVal.UnknownVariable)
				return result; // base class znal požadovanou vlastnost
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "CE50AppProt.SetConfigValue";
			EnterFunction(cFncLev, cFncName);

			switch (f_Name)
			{
				case "limit_protocol":
					if (string.IsNullOrEmpty(f_Value))
						m_LimitProtocolVersion = null;
					else
						m_LimitProtocolVersion = f_Value.ToUpper();
					result = eGRetVal.AllOk;
					break;
				case "no_transformation":
					result = m_HeaderData.DisableTransformationState(CIOConvNumTxt.IsTrue(f_Value));
					break;
			}

			return LeaveFunction(cFncLev, result);
		}
		#endregion

		#region Virtual methods for access to tables

		/// <summary>
		/// Every table definition this class loads (table, report, receipt, fiscal and device-info
		/// tables) goes through a CTableInfo built with the "E50\\" prefix.
		/// </summary>
		protected override CTableInfo CreateTableInfo()
		{
			return new CTableInfo("E50\\");
		}

		/// <summary>
		/// The name may carry ":index", which is passed on to the header data as the empty-record
		/// index. For example, "plu:0" opens "plu" with index "0". A colon in the first position is
		/// not treated as a separator.
		/// </summary>
		public override eGRetVal OpenTable(string f_TableName)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "OpenTable";
			EnterFunction(cFncLev, cFncName, f_TableName);

			m_CurrentDataTable = null;
			if (string.IsNullOrEmpty(f_TableName))
				return LeaveFunction(cFncLev, eGRetVal.InvalidInputZeroData);

			string emptyRecordIndex = null;
			m_bChangedTable = false;
			int i = f_TableName.IndexOf(':');
			if ((i > 0) && (i < f_TableName.Length))
			{
				emptyRecordIndex = f_TableName.Substring(i + 1);
				f_TableName = f_TableName.Substring(0, i);
			}

			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			if (!IsConnected())
				return LeaveFunction(cFncLev, eGRetVal.NotConnected);
			if (IsCommunication(false))
				return LeaveFunction(cFncLev, eGRetVal.CommunicationInProgress);

			eGRetVal result = TryEnterEcrMode(eAppCommStates.OpenTable);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);

			if (m_CurrentDataTable != null)
			{
				LeaveEcrMode(eAppCommStates.OpenTable);
				return LeaveFunction(cFncLev, eGRetVal.TableIsOpen);
			}

			string sCfgDef;
			// The user table name is replaced by its wire name. That wire name is what GETHEAD,
			// GETREC, SETREC, RESETREC and GETCOUNT carry from now on, and it is also what
			// CurrentTable returns.
			result = GetTableParam(f_TableName, out f_TableName, out sCfgDef);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedTable);
			result = m_TableInfo.LoadTable(sCfgDef, m_DeviceInfo);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedTable);
			result = EnterEcrMode(eAppCommStates.OpenTable);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);

			// Table is successfuly opened from now.
			m_CurrentDataTable = f_TableName;
			m_FilterSettings.Clear();
			GetMaxRecorClass.ClearMaxId();

			int readOnlyInd;
			// A positive "RO" property makes the table read-only; the header data can also set
			// read-only by answering TableIsReadOnly.
			m_TableInfo.GetTableProperty("RO", out readOnlyInd, GetMaxRecorClass);
			m_IsTableReadOnly = (readOnlyInd > 0);

			// If the header data rejects the table, the open is undone: the current table name is
			// cleared, the definition closed and the open-table mode left. Its raw result is
			// returned.
			result = m_HeaderData.OpenTable(m_TableInfo, emptyRecordIndex);
			switch (result)
			{
				case eGRetVal.TableIsReadOnly:
					m_IsTableReadOnly = true;
					break;
				default:
					if (result != eGRetVal.AllOk)
					{
						// The table is not left open.
						m_CurrentDataTable = null;
						m_TableInfo.Close();
						LeaveEcrMode(eAppCommStates.OpenTable);
						return result;
					}
					break;
			}
			// Only split modes 0 (plain records) and 3 (records prefixed with a "8 chars_4 chars:"
			// stamp, see SplitData) are accepted.
			m_TableInfo.GetTableProperty("SplitMode", out m_SplitMode);
			if (!((m_SplitMode == 0) || (m_SplitMode == 3)))
				return LeaveFunction(cFncLev, eGRetVal.ConfigFileVersionError_DataMismatch);

			int connTimeOut;
			// The table timeout is taken from the table's TimeOut property, then the device's
			// AppTimeOut, then the connect timeout.
			if (m_TableInfo.GetTableProperty("TimeOut", out connTimeOut, GetMaxRecorClass) == eGRetVal.AllOk)
				m_CurrentApplicationPacketTimeOut = connTimeOut;
			else
				if (m_DeviceInfo.GetValue("AppTimeOut", out connTimeOut) == eGRetVal.AllOk)
					m_CurrentApplicationPacketTimeOut = connTimeOut;
				else
					m_CurrentApplicationPacketTimeOut = m_ConnectPacketTimeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;

			// The two success codes tell the caller whether the table can be written:
			// ReadOneWriteNone for read-only tables, ReadOneWriteOne otherwise.
			if (m_IsTableReadOnly) return LeaveFunction(cFncLev, eGRetVal.TableOpenReadOneWriteNone);
			return LeaveFunction(cFncLev, eGRetVal.TableOpenReadOneWriteOne);
		} // OpenTable

		/// <summary>
		/// Only "store_raw" (case-insensitive) is handled; it names the file that receives the raw
		/// record text. Store_raw_type selects the behaviour. 1 creates the file now with
		/// CreateFile(true), and 3 with CreateFile(false). 2 and 4 only set the name, and
		/// SplitReceivedRecord creates the file on the first record with CreateFile(type &lt; 3). 0
		/// or a missing property is rejected, and other values give ConfigDataError after the name
		/// was already set.
		/// </summary>
		public override eGRetVal SetTableParam(string f_Name, string f_Value)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			string cFncName = f_Name;
			EnterFunction(cFncLev, cFncName, f_Value);

			if (string.IsNullOrEmpty(f_Name) || string.IsNullOrEmpty(f_Value))
				return LeaveFunction(cFncLev, eGRetVal.InvalidInputZeroData);
			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			if (!IsTableOpen())
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);

			f_Name = f_Name.ToLower();
			switch (f_Name)
			{
				case "store_raw":
					if (!IsTableOpen())
						return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);
					eGRetVal result = m_TableInfo.GetTableProperty("Store_raw_type", out int recFormat, GetMaxRecorClass);
					if ((result != eGRetVal.AllOk) || (recFormat == 0))
						return LeaveFunction(cFncLev, eGRetVal.NotSupportedOperationParam);
					m_RawDataFile.SetFileName(f_Value);
					switch (recFormat)
					{
						case 0:
							return LeaveFunction(cFncLev, eGRetVal.NotSupportedOperationParam);

						case 1:
							return LeaveFunction(cFncLev, m_RawDataFile.CreateFile(true));

						case 2:
							return LeaveFunction(cFncLev, eGRetVal.AllOk);

						case 3:
							return LeaveFunction(cFncLev, m_RawDataFile.CreateFile(false));

						case 4:
							return LeaveFunction(cFncLev, eGRetVal.AllOk);

						default:
							return LeaveFunction(cFncLev, eGRetVal.ConfigDataError);
					}
			}
			return LeaveFunction(cFncLev, eGRetVal.UnknownVariable);
		}

		/// <summary>
		/// Refused while an exchange is running. Otherwise the flush runs in close mode, so
		/// FlushOnClose commands are sent, and all table state is reset even when the flush failed.
		/// The first error wins: flush, then leaving the mode, then closing the raw file.
		/// </summary>
		public override eGRetVal CloseTable()
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "CloseTable");

			eGRetVal result = eGRetVal.TableNotOpen;
			if (m_CurrentDataTable == null)
				return LeaveFunction(cFncLev, result);

			result = eGRetVal.CommunicationInProgress;
			if (IsCommunication(true))
			{
				return LeaveFunction(cFncLev, result);
			}

			result = FlushRecords(true);

			m_CurrentDataTable = null;
			if (m_TableInfo != null) m_TableInfo.Close();
			m_FilterSettings.Clear();
			GetMaxRecorClass.ClearMaxId();
			if (m_HeaderData != null) m_HeaderData.CloseData();
			m_CurrentApplicationPacketTimeOut = m_ConnectPacketTimeOut;

			if (result == eGRetVal.AllOk) result = LeaveEcrMode(eAppCommStates.OpenTable);
			else LeaveEcrMode(eAppCommStates.OpenTable);
			if (m_RawDataFile.IsOpen())
			{
				if (result == eGRetVal.AllOk) result = m_RawDataFile.Close();
				else m_RawDataFile.Close();
			}
			m_RawDataFile.SetFileName(null);
			m_SplitMode = 0;
			m_bChangedTable = false;
			return LeaveFunction(cFncLev, result);
		}

		public override eGRetVal FlushRecords()
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "FlushRecords");
			return LeaveFunction(cFncLev, FlushRecords(false));
		}

		/// <summary>
		/// Does nothing unless SetRecord or ClearRecords changed the table. Pending delayed clears
		/// are sent first, and a failure there stops the flush.
		/// </summary>
		protected virtual eGRetVal FlushRecords(bool f_bCloseTable)
		{
			EnterFunction(CAppProtocol.eFunctionLevel.Internal1, "FlushRecords", f_bCloseTable ? "OnClose" : "Default");

			if (!m_bChangedTable) return LeaveFunction(CAppProtocol.eFunctionLevel.External, eGRetVal.AllOk, "flush - no change");
			eGRetVal result;
			if ((m_RecordsToClear != null)) // Flush reset records
			{
				result = FlushResetRecords();
				if (result != eGRetVal.AllOk)
					return LeaveFunction(CAppProtocol.eFunctionLevel.External, result);
			}

			// A table with FlushOnClose sends its flush command only when called from CloseTable.
			// A missing property also ends the flush with AllOk.
			result = m_TableInfo.GetTableProperty("FlushOnClose", out bool onClose, GetMaxRecorClass);
			if ((result != eGRetVal.AllOk) || ((onClose) && (!f_bCloseTable)))
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, eGRetVal.AllOk);

			result = m_TableInfo.GetTableProperty("FlushCMD", out string command);
			if ((result != eGRetVal.AllOk) || string.IsNullOrEmpty(command))
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, eGRetVal.AllOk);
			// The flush command is sent only when FlushTime is at least the current application
			// timeout, and that FlushTime is then the reply timeout. For example, FlushTime 500
			// with a current timeout of 1000 skips the command. When the command is skipped,
			// m_bChangedTable stays set.
			result = m_TableInfo.GetTableProperty("FlushTime", out int timeOut, GetMaxRecorClass);
			if ((result != eGRetVal.AllOk) || (timeOut < m_CurrentApplicationPacketTimeOut))
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, eGRetVal.AllOk);

			// An ordinary flush command is sent with no data, and its reply is not decoded. The
			// changed flag is cleared only when the link exchange succeeded.
			if (command != "RECONNECT")
			{
				result = SendReceivePacket(command, null, out string _, timeOut);
				if (result == eGRetVal.AllOk) m_bChangedTable = false;
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, result);
			}

			// Speciální uzpůsobení pro Daisy-II, ovšem platné pro všechny E50+IUP20.
			result = SendReceivePacket(s_DisconnectString, null, out string _, timeOut);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, result);
			// After the session is re-established, the current table header is sent again with
			// SETHEAD, using the normal application timeout and the table's ECR header.
			result = SendReceivePacket(s_ConnectString, null, out string _, timeOut);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, result);
			if ((m_HeaderData != null) && !string.IsNullOrEmpty(m_CurrentDataTable) && !string.IsNullOrEmpty(m_HeaderData.GetEcrHeader()))
			{
				string msg = m_CurrentDataTable + "\t" + m_HeaderData.GetEcrHeader();
				result = SendReceivePacket("SETHEAD", msg, out string _);
			}

			m_bChangedTable = false;
			return LeaveFunction(CAppProtocol.eFunctionLevel.External, result);
		} // FlushRecords(bool f_bCloseTable)

		/// <summary>
		/// The table name is lower-cased and looked up in the device's ClearTable definition, and
		/// the value found for it is sent as the CLEAR data. TimeOut_Clear_&lt;name&gt; replaces
		/// the timeout for this one request only. This neither needs nor checks an open table, but
		/// device info must be present.
		/// </summary>
		public override eGRetVal ClearTable(string f_TableName)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "ClearTable";
			EnterFunction(cFncLev, cFncName, f_TableName);
			f_TableName = f_TableName.ToLower();

			eGRetVal result = m_DeviceInfo.GetValue("ClearTable", out string sCfgDef);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedOperation);

			result = CTableInfo.SplitDataCfg(sCfgDef, f_TableName, out string timeOutStr);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedTable);

			int currentTimeOut = m_CurrentApplicationPacketTimeOut;
			int timeOut;
			if (m_DeviceInfo.GetValue("TimeOut_Clear_" + f_TableName, out timeOut) == eGRetVal.AllOk)
				m_CurrentApplicationPacketTimeOut = timeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;
			result = SendReceivePacket("CLEAR", timeOutStr, out string recPacket);
			m_CurrentApplicationPacketTimeOut = currentTimeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result, recPacket);

			result = SplitDecodeErrorNumber(ref recPacket, "CLEAR");
			m_bChangedTable = false;
			return LeaveFunction(cFncLev, result);
		} // ClearTable
		#endregion

		#region Virtual methods for header access
		/// <summary>
		/// Delayed clears are flushed first so that the header read reflects them. For LineRecord
		/// tables the header is built from the table definition alone, without any device request.
		/// </summary>
		public override eGRetVal GetHeader(out string f_Header)
		{
			f_Header = null;
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "GetHeader");
			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			if (!IsTableOpen())
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);

			eGRetVal result;
			if (m_RecordsToClear != null)
			{
				result = FlushRecords(false); // Nebylo vynechávání.
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result, f_Header);
			}
			result = m_TableInfo.GetTableProperty("LineRecord", out string lineRecordStr);
			if ((result == eGRetVal.AllOk) && CIOConvNumTxt.IsTrue(lineRecordStr))
			{
				result = CHeaderDataList.GetHeaderFromTableInfo(GetMaxRecorClass, m_TableInfo, out f_Header);
				m_HeaderData.ConvertHeaderForUser(f_Header, out f_Header);
				return LeaveFunction(cFncLev, result);
			}

			result = SendReceivePacket("GETHEAD", m_CurrentDataTable, out f_Header);
			if (result != eGRetVal.AllOk)
			{
				f_Header = null;
				return LeaveFunction(cFncLev, result, f_Header);
			}
			// A decode error, or a reply with no data after the error number, returns a null
			// header and logs whatever text came back. Otherwise the tab-separated, lower-cased
			// column names become the active header, and the user-facing version is returned.
			result = SplitDecodeErrorNumber(ref f_Header, "GETHEAD");
			if ((result != eGRetVal.AllOk) || (f_Header == null))
			{
				lineRecordStr = f_Header;
				f_Header = null;
				return LeaveFunction(cFncLev, result, lineRecordStr);
			}

			result = m_HeaderData.SetNewHeader(f_Header.ToLower().Split('\t'), false, GetMaxRecorClass);
			f_Header = m_HeaderData.GetHeaderForUser();

			return LeaveFunction(cFncLev, result, f_Header);
		} // GetHeader

		/// <summary>
		/// For LineRecord tables the header only changes local mapping. Otherwise a header with
		/// some unknown items is still sent as "table\tECR header" with SETHEAD, and
		/// UnknownSomeHeaderItems replaces AllOk afterwards so the caller learns that not every
		/// item was taken.
		/// </summary>
		public override eGRetVal SetHeader(string f_Header)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "SetHeader", f_Header);
			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			if (!IsTableOpen())
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);

			eGRetVal result;
			if (m_RecordsToClear != null)
			{
				result = FlushRecords(false); // Nebylo vynechávání.
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
			}
			result = m_TableInfo.GetTableProperty("LineRecord", out string lineRecordStr);
			if ((result == eGRetVal.AllOk) && CIOConvNumTxt.IsTrue(lineRecordStr))
			{
				result = m_HeaderData.SetUserHeader(f_Header, GetMaxRecorClass);
				return LeaveFunction(cFncLev, result);
			}

			bool chkHeader;
			result = m_HeaderData.SetUserHeader(f_Header, GetMaxRecorClass);
			switch (result)
			{
				case eGRetVal.AllOk:
					chkHeader = false;
					break;
				case eGRetVal.UnknownSomeHeaderItems:
					chkHeader = true;
					break;
				default:
					return LeaveFunction(cFncLev, result);
			}

			string lSendDataPart = m_CurrentDataTable + "\t" + m_HeaderData.GetEcrHeader();
			result = SendReceivePacket("SETHEAD", lSendDataPart,  out f_Header);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			result = SplitDecodeErrorNumber(ref f_Header, "SETHEAD");
			if (chkHeader && (result == eGRetVal.AllOk))
				result = eGRetVal.UnknownSomeHeaderItems;

			return LeaveFunction(cFncLev, result);
		} // SetHeader
		#endregion

		#region Virtual methods for records access

		/// <summary>
		/// Clears records through RESETREC, either at once or collected in m_RecordsToClear for a
		/// later flush. Any call on a writable open table marks it changed.
		/// </summary>
		public override eGRetVal ClearRecords(string f_LowerRecordIndex, string f_UpperRecordIndex, eClearRecord f_DeleteMode)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			string cFncName = "ClearRecords:" + f_DeleteMode.ToString();
			EnterFunction(cFncLev, cFncName, f_LowerRecordIndex, f_UpperRecordIndex);

			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			if (!IsTableOpen())
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);
			if (m_IsTableReadOnly)
				return LeaveFunction(cFncLev, eGRetVal.TableOpenedAsReadOnly);

			m_bChangedTable = true;
			eGRetVal result = eGRetVal.InvalidCallOrder;
			bool applyNow;
			switch (f_DeleteMode)
			{
				case eClearRecord.StandardMode:
				case eClearRecord.PrefferDelayed:
					applyNow = false;
					break;

				case eClearRecord.PrefferImmediately:
				case eClearRecord.OrderImmediately:
					applyNow = true;
					break;

				// StartRequest and StartOrder only flush the collected clears, and return
				// InvalidCallOrder when nothing was pending.
				case eClearRecord.StartRequest:
				case eClearRecord.StartOrder:
					if (m_RecordsToClear != null)
						result = FlushResetRecords();
					return LeaveFunction(cFncLev, result);

				// DeleteItemsToClearList discards the collected clears without sending them. It
				// returns AllOk only if a list existed, otherwise InvalidCallOrder.
				case eClearRecord.DeleteItemsToClearList:
					if (m_RecordsToClear != null)
						result = eGRetVal.AllOk;
					m_RecordsToClear = null;
					return LeaveFunction(cFncLev, result);

				default:
					result = eGRetVal.NotSupportedOperationParam;
					SetLastError(result, "f_DeleteMode = " + f_DeleteMode);
					return LeaveFunction(cFncLev, result);
			}
			result = eGRetVal.InvalidInputZeroData;
			if (f_LowerRecordIndex == null)
				return LeaveFunction(cFncLev, result);
			if (f_LowerRecordIndex == "")
				return LeaveFunction(cFncLev, result);
			if (f_UpperRecordIndex == null)
				return LeaveFunction(cFncLev, result);
			if (f_UpperRecordIndex == "")
				return LeaveFunction(cFncLev, result);

			result = eGRetVal.TableNotOpen;
			// Both indexes may be 0 and are checked against the maximum record id without the
			// filter limit. A pair of "0","0" means the whole clearable range, 1 up to the smaller
			// of the maximum id and ClearToId.
			result = GetRecordIndex(f_LowerRecordIndex, out int lowerRecIndex, true, false);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			result = GetRecordIndex(f_UpperRecordIndex, out int upperRecIndex, true, false);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);

			// ClearToId is the highest index the device lets this table reset, and it must be at
			// least 1. An upper index above it yields TableClearOutOfRange.
			result = m_TableInfo.GetTableProperty("ClearToId", out int lastRecIndex, GetMaxRecorClass);
			if ((result != eGRetVal.AllOk) || (lastRecIndex < 1))
				return LeaveFunction(cFncLev, eGRetVal.TableClearNotPossible);
			if ((lowerRecIndex == 0) && (upperRecIndex == 0))
			{
				lowerRecIndex = 1;
				upperRecIndex = GetMaxRecorID();
				if (lastRecIndex < upperRecIndex)
					upperRecIndex = lastRecIndex;
			}

			if (lastRecIndex < upperRecIndex)
				return LeaveFunction(cFncLev, eGRetVal.TableClearOutOfRange);

			// PrefferImmediately sends at once only for a single record. For example, "5","5"
			// sends RESETREC with "table\t5\t1", while "5","9" is collected for a later flush.
			if (f_DeleteMode == eClearRecord.PrefferImmediately)
				applyNow = (lowerRecIndex == upperRecIndex);
			if (lowerRecIndex > upperRecIndex)
			{
				result = eGRetVal.InvalidInputDataMismatch;
			}
			else if (!applyNow)
			{
				// Delayed clears go into a flag array of the maximum-id length from its first
				// creation; entry i stands for record i+1. CommandAccepted tells the caller that
				// nothing was sent yet.
				int maxIndex = GetMaxRecorID();
				result = eGRetVal.CommandAccepted;

				if (m_RecordsToClear == null)
					m_RecordsToClear = new bool[maxIndex];
				while (lowerRecIndex <= upperRecIndex)
					m_RecordsToClear[lowerRecIndex++ - 1] = true;
			}
			else
			{	// if ( applyNow )
				int recordCount = upperRecIndex - lowerRecIndex + 1;
				result = ResetRecords(lowerRecIndex, recordCount);
			}

			return LeaveFunction(cFncLev, result);
		} // ClearRecords

		/// <summary>
		/// Turns runs of marked entries into one RESETREC each. For example, flags [T,T,F,T] send
		/// (start 1, count 2) and then (start 4, count 1). The first failed run stops the scan and
		/// the list is kept, so a later flush can try again. Full success drops the list and the
		/// changed flag.
		/// </summary>
		protected virtual eGRetVal FlushResetRecords()
		{
			EnterFunction(CAppProtocol.eFunctionLevel.Internal1, "FlushResetRecords");
			if (m_RecordsToClear == null)
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.AllOk);
			if (IsCommunication(false))
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.CommunicationInProgress);

			int startClear = 0;
			int i = 0;
			eGRetVal result = eGRetVal.AllOk;
			for (; i < m_RecordsToClear.Length; i++)
			{
				if (m_RecordsToClear[i] && (startClear == 0))
					startClear = i + 1;
				if ((!m_RecordsToClear[i]) && (startClear > 0))
				{
					result = ResetRecords(startClear, i - startClear + 1);
					startClear = 0;
					if (result != eGRetVal.AllOk)
						break;
				}
			}
			if (startClear > 0)
				result = ResetRecords(startClear, i - startClear + 1);
			if (result == eGRetVal.AllOk)
			{
				m_RecordsToClear = null;
				m_bChangedTable = false;
			}

			return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result);
		}

		/// <summary>
		/// Returns -2 when no table is open and 1 for LineRecord tables. With a filter the count is
		/// MaxID-MinID, plus 1 when MinID&gt;0. For example, filter 3..10 gives 8 and an empty
		/// filter 0..0 gives 0. Without a filter it asks the device, stores the count for SetFilter
		/// and GetMaxRecorID, and drops the cached maximum id.
		/// </summary>
		public override int GetRecordCount()
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "GetRecordCount");
			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, -2, eGRetVal.Disposed);
			if (!IsTableOpen())
				return LeaveFunction(cFncLev, -2, eGRetVal.TableNotOpen);

			eGRetVal result = m_TableInfo.GetTableProperty("LineRecord", out string lineRecordStr);
			if ((result == eGRetVal.AllOk) && CIOConvNumTxt.IsTrue(lineRecordStr))
				return LeaveFunction(cFncLev, 1, result);

			int rCount;
			if (m_FilterSettings.IsSet)
			{
				rCount = (int)(m_FilterSettings.MaxID - m_FilterSettings.MinID);
				if (m_FilterSettings.MinID > 0)
					rCount++;
				result = eGRetVal.AllOk;
			}
			else
			{
				result = GetRecordCountComm(out rCount);
				m_FilterSettings.GetCount = rCount;
				GetMaxRecorClass.ClearMaxId();
			}
			return LeaveFunction(cFncLev, rCount, result);
		}

		/// <summary>
		/// Sets the range that GetFirstRecord and GetNextRecord walk. Missing bounds default to 1
		/// and the device record count, which is fetched with GETCOUNT only while GetCount is still
		/// -2.
		/// </summary>
		public override eGRetVal SetFilter(string f_LowerIndex, string f_UpperIndex, bool f_NonZeroSale)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			if (f_NonZeroSale)
			{
				EnterFunction(cFncLev, "SetFilterNZ", f_LowerIndex, f_UpperIndex);
			}
			else
			{
				EnterFunction(cFncLev, "SetFilterAll", f_LowerIndex, f_UpperIndex);
			}

			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			if (!IsTableOpen())
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);

			m_FilterSettings.CurrentID = 0;
			m_FilterSettings.IsSet = false;
			m_FilterSettings.MinID = 0;
			m_FilterSettings.MaxID = 0;

			if (!IsTableOpen())
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);

			// b_NonZeroSale is false here, so every call that reaches the range step stores the
			// range. f_NonZeroSale only changes the status returned: FilterNotSupportNZeroSale
			// without bounds, and FilterNotSupportRangeNZeroSale with bounds.
			uint i_Min_nRecordIndex = 1;
			bool b_NonZeroSale = false;
			eGRetVal result = m_TableInfo.GetTableProperty("NoFilter", out string NoFilter);
			if ((result == eGRetVal.AllOk) && (CIOConvNumTxt.IsTrue(NoFilter)))
				return LeaveFunction(cFncLev, eGRetVal.FilterNotSupported);

			if (m_FilterSettings.GetCount == -2)
				result = GetRecordCountComm(out m_FilterSettings.GetCount);
			if (m_FilterSettings.GetCount < 0)
				return LeaveFunction(cFncLev, result);

			uint ui_Max_nRecordIndex = (uint)m_FilterSettings.GetCount;
			uint i_Min;
			uint i_Max;
			bool IsDefined_Min_Max = false;
			bool OutOfRange = false;
			if ((f_LowerIndex == null) || (f_LowerIndex == ""))
				i_Min = i_Min_nRecordIndex;
			else
			{
				// An out-of-range bound does not fail the call. It is remembered and reported as
				// FilterOutOfRange after the range has been stored; only a non-numeric bound
				// (InvalidValue) stops it.
				result = m_NumTxt.StrToID(f_LowerIndex, out i_Min, i_Min_nRecordIndex, ui_Max_nRecordIndex, 0, true);
				switch (result)
				{
					case eGRetVal.InvalidValue:
						return LeaveFunction(cFncLev, result);
					case eGRetVal.IntValueOutOfRange:
						OutOfRange = true;
						break;
				}
				IsDefined_Min_Max = true;
			}

			if ((f_UpperIndex == null) || (f_UpperIndex == ""))
				i_Max = ui_Max_nRecordIndex;
			else
			{
				result = m_NumTxt.StrToID(f_UpperIndex, out i_Max, i_Min_nRecordIndex, ui_Max_nRecordIndex, 0, true);
				switch (result)
				{
					case eGRetVal.InvalidValue:
						return LeaveFunction(cFncLev, result);
					case eGRetVal.IntValueOutOfRange:
						OutOfRange = true;
						break;
				}
				IsDefined_Min_Max = true;
			}

			// Reversed bounds are rejected only when the table has records. An empty table stores
			// min 1 and max 0, which GetFirstRecord then reports as NoMoreDataToRead.
			if ((i_Min > i_Max) && (m_FilterSettings.GetCount > 0))
				return LeaveFunction(cFncLev, eGRetVal.InvalidInputDataMismatch);

			if (!b_NonZeroSale)
			{
				m_FilterSettings.IsSet = true;
				m_FilterSettings.MinID = i_Min;
				m_FilterSettings.MaxID = i_Max;
			}
			eGRetVal res;
			if (((b_NonZeroSale) && (IsDefined_Min_Max != false)) && true)
				res = eGRetVal.FilterNotSupported;
			else if ((f_NonZeroSale) && (!IsDefined_Min_Max))
				res = eGRetVal.FilterNotSupportNZeroSale;
			else if ((IsDefined_Min_Max) && (f_NonZeroSale != false))
				res = eGRetVal.FilterNotSupportRangeNZeroSale;
			else if (OutOfRange)
				res = eGRetVal.FilterOutOfRange;
			else
				res = eGRetVal.AllOk;
			return LeaveFunction(cFncLev, res);
		}

		/// <summary>
		/// Pending changes are flushed first, so reads see the device's current state. LineRecord
		/// tables have a single record, "1", assembled by GetLineRecord. Otherwise the whole table
		/// becomes the filter if none was set, and reading starts at MinID.
		/// </summary>
		public override eGRetVal GetFirstRecord(out string f_RecordIndex, out string f_RecordData)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "GetFirstRecord");

			if (m_TableInfo == null || !IsTableOpen())
			{
				f_RecordData = null;
				f_RecordIndex = null;
				if (m_TableInfo == null)
					return LeaveFunction(cFncLev, eGRetVal.Disposed);
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);
			}

			eGRetVal result;
			if (m_bChangedTable)
			{
				result = FlushRecords();
				if (result != eGRetVal.AllOk)
				{
					f_RecordData = null;
					f_RecordIndex = null;
					return LeaveFunction(cFncLev, result);
				}
			}
			result = m_TableInfo.GetTableProperty("LineRecord", out string lineRecordStr);
			if ((result == eGRetVal.AllOk) && CIOConvNumTxt.IsTrue(lineRecordStr))
			{
				f_RecordIndex = "1";
				result = GetRecord(f_RecordIndex, out f_RecordData);
				if (result != eGRetVal.AllOk)
					f_RecordData = null;
				return LeaveFunction(cFncLev, result, f_RecordIndex, f_RecordData);
			}

			if (!m_FilterSettings.IsSet)
			{	// Default filter - Scan all data.
				result = SetFilter(null, null, false);
				if (result != eGRetVal.AllOk)
				{
					f_RecordData = null;
					f_RecordIndex = null;
					return LeaveFunction(cFncLev, result);
				}
			}

			if (m_FilterSettings.MaxID == 0)
			{	// Empty table.
				f_RecordData = null;
				f_RecordIndex = null;
				result = eGRetVal.NoMoreDataToRead;
				return LeaveFunction(cFncLev, result);
			}
			m_FilterSettings.CurrentID = m_FilterSettings.MinID;
			f_RecordIndex = m_FilterSettings.CurrentID.ToString();
			result = GetRecord(f_RecordIndex, out f_RecordData);
			return LeaveFunction(cFncLev, result, f_RecordIndex, f_RecordData);
		} // GetFirstRecord

		/// <summary>
		/// Walks the filter one index at a time. For example, filter 3..5 reads 3 on
		/// GetFirstRecord, then 4 and 5 here, and the next call returns NoMoreDataToRead. Without a
		/// stored filter, ReadNextBeforeReadFirst is returned.
		/// </summary>
		public override eGRetVal GetNextRecord(out string f_RecordIndex, out string f_RecordData)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "GetNextRecord");

			if (m_TableInfo == null || !IsTableOpen())
			{
				f_RecordData = null;
				f_RecordIndex = null;
				if (m_TableInfo == null)
					return LeaveFunction(cFncLev, eGRetVal.Disposed);
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);
			}
			if ((m_FilterSettings.MaxID <= m_FilterSettings.CurrentID) && (m_FilterSettings.IsSet))
			{
				f_RecordData = null;
				f_RecordIndex = null;
				return LeaveFunction(cFncLev, eGRetVal.NoMoreDataToRead);
			}

			eGRetVal result;
			if (m_bChangedTable)
			{
				result = FlushRecords(); // after table read is needed store, but I have no RAM buffer...
				if (result != eGRetVal.AllOk)
				{
					f_RecordData = null;
					f_RecordIndex = null;
					return LeaveFunction(cFncLev, result);
				}
			}
			result = m_TableInfo.GetTableProperty("LineRecord", out string lineRecordStr);
			// A LineRecord table's only record was already returned by GetFirstRecord.
			if ((result == eGRetVal.AllOk) && CIOConvNumTxt.IsTrue(lineRecordStr))
			{
				f_RecordData = null;
				f_RecordIndex = null;
				return LeaveFunction(cFncLev, eGRetVal.NoMoreDataToRead);
			}

			if ((m_FilterSettings.MaxID == 0) || (!m_FilterSettings.IsSet))
			{
				f_RecordData = null;
				f_RecordIndex = null;
				return LeaveFunction(cFncLev, eGRetVal.ReadNextBeforeReadFirst);
			}
			m_FilterSettings.CurrentID++;
			f_RecordIndex = m_FilterSettings.CurrentID.ToString();
			result = GetRecord(f_RecordIndex, out f_RecordData);
			return LeaveFunction(cFncLev, result, f_RecordIndex, f_RecordData);
		} // GetNextRecord

		/// <summary>
		/// The index is checked against the filter's record count when one was fetched, and against
		/// the maximum record id otherwise. The caller's index text is sent unchanged in
		/// "table\tindex" to GETREC.
		/// </summary>
		public override eGRetVal GetRecord(string f_RecordIndex, out string f_RecordData)
		{
			f_RecordData = null;
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "GetRecord", f_RecordIndex);

			if (m_bChangedTable)
			{
				eGRetVal result = FlushRecords();
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
			}
			eGRetVal result1 = GetRecordIndex(f_RecordIndex, out int nRecordIndex, false, true);
			if (result1 != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result1, f_RecordData);

			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			if (!IsTableOpen())
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);

			if (m_RecordsToClear != null)
			{
				eGRetVal result = FlushRecords(false); // Nebylo vynechávání.
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result, f_RecordData);
			}

			result1 = m_TableInfo.GetTableProperty("LineRecord", out string lineRecordStr);
			if ((result1 == eGRetVal.AllOk) && CIOConvNumTxt.IsTrue(lineRecordStr))
			{
				if (nRecordIndex == 1)
				{
					result1 = GetLineRecord(out f_RecordData);
					return LeaveFunction(cFncLev, result1, f_RecordData);
				}
				return LeaveFunction(cFncLev, eGRetVal.ItemIndexValueOutOfRange);
			}
			string msg = m_CurrentDataTable + "\t" + f_RecordIndex;
			result1 = SendReceivePacket("GETREC", msg, out f_RecordData);
			if (result1 != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result1, f_RecordData);
			// When the device reports an error but still sends data, that data is converted
			// anyway. The caller then gets both the error and whatever fields arrived.
			result1 = SplitDecodeErrorNumber(ref f_RecordData, "GETREC");
			if (result1 != eGRetVal.AllOk)
			{
				if (!string.IsNullOrEmpty(f_RecordData))
					SplitReceivedRecord(f_RecordIndex, ref f_RecordData);
				return LeaveFunction(cFncLev, result1, f_RecordData);
			}
			result1 = SplitReceivedRecord(f_RecordIndex, ref f_RecordData);
			return LeaveFunction(cFncLev, result1, f_RecordData);

		} // GetRecord

		/// <summary>
		/// Converts one GETREC payload into user format. Split mode 3 first removes the stamp and
		/// passes its two parts to the raw file as the current date. With raw storage enabled, the
		/// ECR text (without the stamp) is also appended to the raw file, and the file is created
		/// on first use.
		/// </summary>
		private eGRetVal SplitReceivedRecord(string f_RecordIndex, ref string f_RecordData)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.Internal1;
			EnterFunction(cFncLev, "SplitReceivedRecord", f_RecordIndex, f_RecordData);

			if ((string.IsNullOrEmpty(f_RecordIndex)) || (f_RecordData == null))
				return LeaveFunction(cFncLev, eGRetVal.InvalidInputZeroData);

			eGRetVal result = eGRetVal.AllOk;
			if (m_SplitMode != 0)
			{
				string[] s = SplitData(f_RecordData);
				if (s == null)
					return LeaveFunction(cFncLev, SetLastError(eGRetVal.IncorectEcrReply, '\"' + f_RecordData + '\"'));
				f_RecordData = s[0];
				if (s.Length == 3)
				{
					if (m_RawDataFile != null)
						result = m_RawDataFile.SetCurrentDate(s[1], s[2]);
					if (result != eGRetVal.AllOk)
						return LeaveFunction(cFncLev, SetLastError(result, s[1] + " / " + s[2]), s[1], s[2]);
				}
				else
					return LeaveFunction(cFncLev, SetLastError(eGRetVal.IncorectEcrReply, '\"' + f_RecordData + '\"'), (s.Length).ToString());
			}

			string rawRecord = f_RecordData;
			result = m_HeaderData.SetDataFromEcr(f_RecordData);
			if (result != eGRetVal.AllOk)
				SetLastError(result, f_RecordData);
			f_RecordData = m_HeaderData.GetDataForUser(f_RecordIndex);
			if ((result == eGRetVal.AllOk) && m_RawDataFile.IsEnabled())
			{
				if (!m_RawDataFile.IsOpen())
				{
					eGRetVal result2 = m_TableInfo.GetTableProperty("Store_raw_type", out int recFormat, GetMaxRecorClass);
					if ((result2 != eGRetVal.AllOk) || (recFormat == 0))
						return LeaveFunction(cFncLev, eGRetVal.NotSupportedOperationParam);
					result = m_RawDataFile.CreateFile(recFormat < 3);
				}
				// Once a conversion or file-creation error has been recorded it is kept, but the
				// raw line is still written.
				if (result == eGRetVal.AllOk)
					result = m_RawDataFile.WriteLine(rawRecord);
				else
					m_RawDataFile.WriteLine(rawRecord);
			}

			return LeaveFunction(cFncLev, result, f_RecordData);
		} // SplitReceivedRecord

		/// <summary>
		/// Both the whole table and the single index must be writable; IsIndexReadOnly decides the
		/// latter from the Record_ID "RO" list. The user data is converted to ECR text and sent as
		/// "table\tindex\tdata" with SETREC.
		/// </summary>
		public override eGRetVal SetRecord(string f_RecordIndex, string f_RecordData)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "SetRecord", f_RecordIndex, f_RecordData);

			if (m_IsTableReadOnly)
				return LeaveFunction(cFncLev, eGRetVal.TableOpenedAsReadOnly);

			eGRetVal result = GetRecordIndex(f_RecordIndex, out int nRecordIndex, false, false);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);

			if (!IsTableOpen())
				return LeaveFunction(cFncLev, eGRetVal.TableNotOpen);
			if (IsIndexReadOnly(nRecordIndex))
				return LeaveFunction(cFncLev, eGRetVal.TableIndexIsReadOnly, f_RecordIndex);

			result = m_HeaderData.SetDataFromUser(f_RecordData);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			f_RecordData = m_HeaderData.GetDataForEcr();
			string sCmdData = m_CurrentDataTable + "\t" + f_RecordIndex + "\t" + f_RecordData;
			result = SendReceivePacket("SETREC", sCmdData, out string recPacket);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result, recPacket);

			// The table counts as changed as soon as the link exchange succeeded, even if the
			// device then reports an error.
			m_bChangedTable = true;
			result = SplitDecodeErrorNumber(ref recPacket, "SETREC");
			// A record written successfully after a delayed clear is removed from the pending
			// list. Otherwise the later flush would reset the value just written.
			if (m_RecordsToClear != null)
			{
				if ((result == eGRetVal.AllOk) && (m_RecordsToClear.Length >= nRecordIndex))
					m_RecordsToClear[nRecordIndex - 1] = false;
			}
			return LeaveFunction(cFncLev, result, f_RecordData);
		} // SetRecord

		/// <summary>
		/// A LineRecord table stores one logical record as many device rows, each "name\tvalue".
		/// The row count comes from GETCOUNT, the RealHeader definition is sent with SETHEAD, and
		/// rows 1..count are read one by one. Each name is mapped through a table property named
		/// after it, otherwise used lower-cased. The first failing row stops the loop, and the
		/// fields gathered so far are returned with that error.
		/// </summary>
		protected virtual eGRetVal GetLineRecord(out string f_RecordData)
		{
			EnterFunction(CAppProtocol.eFunctionLevel.Internal1, "GetLineRecord");

			eGRetVal result = GetRecordCountComm(out int rCount);
			if (result != eGRetVal.AllOk)
			{
				f_RecordData = null;
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result);
			}

			result = m_TableInfo.GetTableProperty("RealHeader", out f_RecordData);
			if (result != eGRetVal.AllOk)
			{
				f_RecordData = null;
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.ConfigDataError);
			}
			result = SendReceivePacket("SETHEAD", m_CurrentDataTable + "\t" + f_RecordData, out f_RecordData);
			if (result == eGRetVal.AllOk)
				result = SplitDecodeErrorNumber(ref f_RecordData, "SETHEAD");
			if (result != eGRetVal.AllOk)
			{
				f_RecordData = null;
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result);
			}

			int recIndex = 0;
			while (recIndex < rCount)
			{
				++recIndex;
				string recIndexStr = recIndex.ToString();
				string sCmdData = m_CurrentDataTable + "\t" + recIndexStr;
				result = SendReceivePacket("GETREC", sCmdData, out f_RecordData);
				if (result != eGRetVal.AllOk)
					break;
				result = SplitDecodeErrorNumber(ref f_RecordData, "GETREC:" + recIndexStr);
				if (result != eGRetVal.AllOk)
					break;

				string[] spl = f_RecordData.Split('\t');
				if (spl.Length == 2)
				{
					if (m_TableInfo.GetTableProperty(spl[0].ToUpper(), out sCmdData) == eGRetVal.AllOk)
						m_HeaderData.SetData(sCmdData, spl[1]);
					else
						m_HeaderData.SetData(spl[0].ToLower(), spl[1]);
				}
			} // while

			f_RecordData = m_HeaderData.GetDataForUser(null);
			return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result, f_RecordData);
		} // GetLineRecord

		/// <summary>
		/// Flushes delayed clears before counting, so that the count matches the table after them.
		/// Returns -1 when no table is open or the flush fails.
		/// </summary>
		protected virtual eGRetVal GetRecordCountComm(out int f_Record)
		{
			EnterFunction(CAppProtocol.eFunctionLevel.Internal1, "GetRecordCount");
			if (!IsTableOpen())
			{
				f_Record = -1;
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.TableNotOpen);
			}

			if (m_RecordsToClear != null)
			{
				f_Record = -1;
				eGRetVal result = FlushRecords(false); // Nebylo vynechávání.
				if (result != eGRetVal.AllOk)
					return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result);
			}

			eGRetVal result1 = GetRecordCountComm(m_CurrentDataTable, out f_Record);

			return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result1, f_Record.ToString());
		} // GetRecordCountComm

		/// <summary>
		/// Sends GETCOUNT for any wire table name, not only the open one. A reply that is not a
		/// decimal integer gives ConverStringError, and -1 is returned on every failure.
		/// </summary>
		protected virtual eGRetVal GetRecordCountComm(string f_TableName, out int f_Record)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.Internal1;
			const string cFncName = "GetRecordCount";
			EnterFunction(cFncLev, cFncName, f_TableName);

			eGRetVal result = SendReceivePacket("GETCOUNT", f_TableName, out string recPacket);
			if (result != eGRetVal.AllOk)
			{
				f_Record = -1;
				return LeaveFunction(cFncLev, result, recPacket);
			}
			result = SplitDecodeErrorNumber(ref recPacket, "GETCOUNT");
			try
			{
				if (result != eGRetVal.AllOk)
				{
					f_Record = -1;
					return LeaveFunction(cFncLev, result, recPacket);
				}
				f_Record = int.Parse(recPacket);
				return LeaveFunction(cFncLev, result, f_Record.ToString());
			}
			catch (Exception cX)
			{
				f_Record = -1;
				return LeaveFunction(cFncLev, eGRetVal.ConverStringError, cX.Message);
			}
		} // GetRecordCountComm

		/// <summary>
		/// Resolves a user table name to its wire name first, so CGetMaxRecord can count tables
		/// referenced as "$NAME" in configuration. An unknown table gives TableNotSupported with a
		/// count of 0.
		/// </summary>
		protected virtual eGRetVal GetRecordCountExt(string f_TableName, out int f_Record)
		{
			f_TableName = GetTableCommName(f_TableName);
			if (!string.IsNullOrEmpty(f_TableName))
				return GetRecordCountComm(f_TableName, out f_Record);
			else
			{
				f_Record = 0;
				return eGRetVal.TableNotSupported;
			}
		}

		/// <summary>
		/// Wire name of the open table, or null; CGetMaxRecord uses it as the cache key for the
		/// open table's count.
		/// </summary>
		protected string CurrentTable { get { return m_CurrentDataTable; } }

		/// <summary>
		/// Sends "table\tstart\tcount" with RESETREC, where start is 1-based. TimeOut_Clear is
		/// evaluated with the record count as its argument. It can only lengthen the timeout for
		/// this request, never shorten it.
		/// </summary>
		protected virtual eGRetVal ResetRecords(int f_StartIndex, int f_Count)
		{
			if (f_StartIndex < 1)
				return eGRetVal.ItemIndexValueOutOfRange;

			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.Internal1;
			const string cFncName = "ResetRecords";
			string[] cParams = new string[] { m_CurrentDataTable, f_StartIndex.ToString(), f_Count.ToString() };
			EnterFunction(cFncLev, cFncName, cParams);

			if (!IsTableOpen())
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, eGRetVal.TableNotOpen);

			int saveTimeOut = m_CurrentApplicationPacketTimeOut;
			int commTimeOut;
			if (m_TableInfo.GetTableProperty("TimeOut_Clear", out commTimeOut, f_Count) == eGRetVal.AllOk)
				if (commTimeOut > m_CurrentApplicationPacketTimeOut)
					m_CurrentApplicationPacketTimeOut = commTimeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;

			string sendData = m_CurrentDataTable + "\t" + f_StartIndex + "\t" + f_Count;
			EnterFunction(cFncLev, cFncName, sendData);
			eGRetVal result = SendReceivePacket("RESETREC", sendData, out string recPacket);
			m_CurrentApplicationPacketTimeOut = saveTimeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;
			if (result != eGRetVal.AllOk)
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, result, recPacket);

			result = SplitDecodeErrorNumber(ref recPacket, "RESETREC");
			// On success the covered entries of the pending list are cleared, with the count cut
			// at the maximum id. For example, start 9 and count 5 with a maximum of 10 clears
			// zero-based entries 8 and 9.
			if ((m_RecordsToClear != null) && (result == eGRetVal.AllOk))
			{
				f_StartIndex--;
				if (f_StartIndex + f_Count > GetMaxRecorID())
					f_Count = GetMaxRecorID() - f_StartIndex;
				for (int i = 0; i < f_Count; i++)
					m_RecordsToClear[f_StartIndex + i] = false;
			}

			LeaveFunction(CAppProtocol.eFunctionLevel.External, result);
			return result;
		} // ResetRecords

		/// <summary>
		/// Returns -2 without an open table. Otherwise it returns the count fetched earlier, then
		/// the configured Record_ID Max, then a fresh record count, and never a negative value in
		/// the last case. Max is evaluated with NoDefault, whose GetValue() returns -1 instead of
		/// calling back into this method, so an expression that refers to the current maximum
		/// cannot recurse.
		/// </summary>
		protected override int GetMaxRecorID()
		{
			EnterFunction(CAppProtocol.eFunctionLevel.Debug, "GetMaxRecorID");
			if (m_TableInfo == null)
				return LeaveFunction(CAppProtocol.eFunctionLevel.Debug, -2, eGRetVal.Disposed);
			if (!IsTableOpen())
				return LeaveFunction(CAppProtocol.eFunctionLevel.Debug, -2, eGRetVal.TableNotOpen);

			if (m_FilterSettings.GetCount > 0)
				return LeaveFunction(CAppProtocol.eFunctionLevel.Debug, m_FilterSettings.GetCount, eGRetVal.AllOk);

			eGRetVal result = m_TableInfo.GetTableValueCfg("Record_ID", "Max", out int maxID, GetMaxRecorClass.NoDefault);
			if (result != eGRetVal.InvalidValue)
				return LeaveFunction(CAppProtocol.eFunctionLevel.Debug, maxID, result);

			// Only an InvalidValue from the configuration lookup falls back to asking the device.
			maxID = GetRecordCount();
			if (maxID < 0)
				maxID = 0;
			return LeaveFunction(CAppProtocol.eFunctionLevel.Debug, maxID, result);
		} // GetMaxRecorID

		/// <summary>
		/// Parses a decimal record index. Null or empty gives InvalidInputZeroData, text that is
		/// not a number gives InvalidInputDataType, and 0 is accepted only when f_ZeroAllowed. The
		/// upper bound is the filter's fetched count when f_FilterAllowed and that count is
		/// positive, otherwise GetMaxRecorID, which may itself send GETCOUNT.
		/// </summary>
		protected virtual eGRetVal GetRecordIndex(string f_sRecordIndex, out int f_nRecordIndex, bool f_ZeroAllowed, bool f_FilterAllowed)
		{
			f_nRecordIndex = 0;
			if (string.IsNullOrEmpty(f_sRecordIndex))
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.InvalidInputZeroData);

			eGRetVal result;
			try
			{
				f_nRecordIndex = int.Parse(f_sRecordIndex); // Může vzniknout exception.
				if (f_ZeroAllowed && (f_nRecordIndex == 0))
					result = eGRetVal.AllOk;
				else if (f_nRecordIndex < 1)
					result = eGRetVal.ItemIndexValueOutOfRange;
				else if (f_FilterAllowed && (m_FilterSettings.GetCount > 0))
				{
					if (f_nRecordIndex > m_FilterSettings.GetCount)
						result = eGRetVal.ItemIndexValueOutOfRange;
					else
						result = eGRetVal.AllOk;
				}
				else if (f_nRecordIndex > GetMaxRecorID())
				{
					result = eGRetVal.ItemIndexValueOutOfRange;
				}
				else
					result = eGRetVal.AllOk;
			}
			catch
			{
				result = eGRetVal.InvalidInputDataType; // Error converse string to integer
			}
			LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result);
			return result;
		}

		/// <summary>
		/// Indexes below 1 are always read-only. Otherwise the "RO" part of the Record_ID
		/// definition is a ';' list of literal indexes or "$NAME" entries resolved to a table's
		/// record count. For example, "1;$X" protects record 1 and the record whose index equals
		/// the count of table X. A missing definition leaves every index writable.
		/// </summary>
		protected override bool IsIndexReadOnly(int nRecordIndex)
		{
			if (nRecordIndex < 1)
				return true;
			eDataTypes type;
			eGRetVal result = m_TableInfo.GetTableValueCfg("Record_ID", out string rid, out type);
			if (result != eGRetVal.AllOk)
				return false;
			result = CTableInfo.SplitDataCfg(rid, "RO", out string ro);
			if (result != eGRetVal.AllOk)
				return false;

			if (ro == null)
				return false;
			string[] roEntries = ro.Split(';');
			if (roEntries == null)
				return false;

			string roString = nRecordIndex.ToString();
			foreach (var roEntry in roEntries)
			{
				if (string.IsNullOrEmpty(roEntry)) continue;
				if (roEntry.StartsWith("$"))
				{
					if (GetMaxRecorClass == null) return true;
					if (GetMaxRecorClass.GetValue(roEntry.Substring(1)) != nRecordIndex) continue;
					return true;
				}
				if (roEntry == roString)
					return true;
			}
			return false;
		} // IsIndexReadOnly
		#endregion

		#region Support convert strings for protocol => telbetec.library
		/// <summary>
		/// Every exit goes through EndCommunication, so the busy state set by StartCommunication is
		/// always released. An aborted session fails before anything is sent. A link TimeOut is
		/// reported as CommunicationTimeOut, which Connect turns into ConnectionTimeOut.
		/// </summary>
		protected eGRetVal SendReceivePacket(string f_SendPacketType, string f_SendPacketData, out string f_RcvPacketData, int f_CurrentApplicationPacketTimeOut)
		{
			StartCommunication();
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.Internal1;
			EnterFunction(cFncLev, "SendReceivePacket", f_SendPacketType, f_SendPacketData);

			f_RcvPacketData = null;
			if (IsAborted())
			{
				EndCommunication();
				return LeaveFunction(cFncLev, eGRetVal.CommunicationAborted);
			}

			string sSendData;
			if (f_SendPacketData == null)
				sSendData = f_SendPacketType + "\tREQ\n";
			else
				sSendData = f_SendPacketType + "\tREQ\t" + f_SendPacketData + "\n";

			eGRetVal eRet = m_TextDataConvert.StrToBinArray(sSendData, out byte[] sendData);
			if (eRet != eGRetVal.AllOk)
			{
				EndCommunication();
				return LeaveFunction(cFncLev, eRet, f_RcvPacketData, "(StrToBinArray)");
			}

			eRet = m_LinkProtocol.SendApplicationReqestPacket(0, sendData);
			if (eRet != eGRetVal.AllOk)
			{
				SetLastError(eRet, m_LinkProtocol.ErrorMessage);
				EndCommunication();
				return LeaveFunction(cFncLev, eRet, f_RcvPacketData, "(SendApplicationReqestPacket)");
			}

			int type = 0;
			byte[] recData;
			eRet = m_LinkProtocol.GetApplicationPacketData(ref type, out int recDataCount, out recData, f_CurrentApplicationPacketTimeOut);
			if (eRet == eGRetVal.TimeOut)
				eRet = eGRetVal.CommunicationTimeOut;
			if (eRet != eGRetVal.AllOk)
			{
				SetLastError(eRet, m_LinkProtocol.ErrorMessage);
				EndCommunication();
				return LeaveFunction(cFncLev, eRet, f_RcvPacketData, "(GetApplicationPacketData)");
			}

			eRet = m_TextDataConvert.BinToStr(recData, 0, recDataCount, out f_RcvPacketData);
			if (eRet != eGRetVal.AllOk)
			{
				EndCommunication();
				return LeaveFunction(cFncLev, eRet, f_RcvPacketData, "(BinToStr)");
			}

			// The reply must start with the echoed "TYPE\tRSP\t"; that prefix and the final
			// character are removed. For example, a GETCOUNT reply "GETCOUNT\tRSP\t0\t125\n"
			// yields "0\t125". Any other reply gives IncorectEcrReply, keeps the raw text in the
			// output and logs it.
			string strLogInfo = "(f_RcvPacketData = '" + f_RcvPacketData + "')";
			if (f_RcvPacketData != null)
			{
				sSendData = f_SendPacketType + "\tRSP\t";
				if (f_RcvPacketData.StartsWith(sSendData))
				{
					f_RcvPacketData = f_RcvPacketData.Substring(sSendData.Length, f_RcvPacketData.Length - sSendData.Length - 1);
					strLogInfo = null;
				}
				else
				{
					eRet = eGRetVal.IncorectEcrReply;
				}
			}
			else
			{
				eRet = eGRetVal.IncorectEcrReply;
			}
			EndCommunication();
			return LeaveFunction(cFncLev, eRet, f_RcvPacketData, strLogInfo);
		} // SendReceivePacket

		/// <summary>
		/// Uses the current application timeout, which the caller may have raised temporarily.
		/// </summary>
		protected eGRetVal SendReceivePacket(string f_SendPacketType, string f_SendPacketData, out string f_RcvPacketData)
		{
			return SendReceivePacket(f_SendPacketType, f_SendPacketData, out f_RcvPacketData, m_CurrentApplicationPacketTimeOut);
		}

		/// <summary>
		/// Runs a command string taken from configuration. A literal backslash-n (two characters)
		/// separates commands, which are sent in order and stop at the first result other than
		/// AllOk. Each command is "CMD" or "CMD\tparams", and a leading or trailing tab is a
		/// ConfigDataError. A reply that carries data yields CommandReturnReceiveData, which
		/// callers that expect AllOk treat as a failure.
		/// </summary>
		protected eGRetVal SendCmdPacket(string f_CommandAndData)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.Internal1;
			EnterFunction(cFncLev, "SendCmdPacket", f_CommandAndData);

			eGRetVal result;
			if (f_CommandAndData.IndexOf("\\n") > 0)
			{
				f_CommandAndData = f_CommandAndData.Replace("\\n", "\n");
				string[] cmdData = f_CommandAndData.Split('\n');
				foreach (var it in cmdData)
				{
					result = SendCmdPacket(it);
					if (result != eGRetVal.AllOk)
						return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result);
				}
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.AllOk);
			}
			if (string.IsNullOrEmpty(f_CommandAndData))
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.ConfigDataError);
			string cmd = f_CommandAndData;
			string param = null;
			int i = cmd.IndexOf('\t');
			if ((i == 0) || (i + 1 >= f_CommandAndData.Length))
				return LeaveFunction(cFncLev, eGRetVal.ConfigDataError);
			if (i > 0)
			{
				cmd = f_CommandAndData.Substring(0, i);
				param = f_CommandAndData.Substring(i + 1);
			}

			result = SendReceivePacket(cmd, param, out string recPacket);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, result, recPacket);
			result = SplitDecodeErrorNumber(ref recPacket, cmd);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(CAppProtocol.eFunctionLevel.External, result);
			if (string.IsNullOrEmpty(recPacket))
				return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.AllOk);
			return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.CommandReturnReceiveData, recPacket);
		}
		#endregion

		/// <summary>
		/// A table counts as open only while both the wire name is set and the open-table mode is
		/// active.
		/// </summary>
		protected override bool IsTableOpen()
		{
			if (m_CurrentDataTable == null)
				return false;
			if (IsEcrMode(eAppCommStates.OpenTable) != eGRetVal.AllOk)
				return false;
			return true;
		}

		/// <summary>
		/// Splits a reply into its leading error number and the rest; the rest is null when there
		/// is no tab. Negative decimals are mapped to their unsigned 32-bit value, so "-1" becomes
		/// 4294967295 (0xFFFFFFFF). Text that is not decimal is retried as hex.
		/// </summary>
		protected eGRetVal SplitDecodeErrorNumber(ref string f_RcvPacket, string f_CmdType)
		{
			if (string.IsNullOrEmpty(f_RcvPacket))
				return eGRetVal.IncorectEcrReply;

			string sErrNum;
			int iTabPos = f_RcvPacket.IndexOf('\t');
			if ((iTabPos > 0) && (iTabPos < f_RcvPacket.Length))
			{
				sErrNum = f_RcvPacket.Substring(0, iTabPos);
				f_RcvPacket = f_RcvPacket.Substring(iTabPos + 1);
			}
			else
			{
				sErrNum = f_RcvPacket;
				f_RcvPacket = null;
			}

			uint ErrNum;
			if (sErrNum.StartsWith("-"))
			{
				try
				{
					long n = int.Parse(sErrNum);
					n = 4294967296 + n;
					ErrNum = (uint)n;
					sErrNum = CHexNum.NumToHex(ErrNum, 8);
				}
				catch (Exception cX)
				{
					return SetLastError(eGRetVal.IncorectEcrReply, MakeErrorMessage(cX, f_CmdType, sErrNum));
				}
			}
			else
			{
				try
				{
					ErrNum = uint.Parse(sErrNum);
					sErrNum = CHexNum.NumToHex(ErrNum, 8);
				}
				catch (Exception cX)
				{
					eGRetVal cEc = CHexNum.HexToNum(sErrNum, out ErrNum);
					if (cEc != eGRetVal.AllOk) return SetLastError(eGRetVal.UnknownError, MakeErrorMessage(cX, f_CmdType, sErrNum));
					sErrNum = CHexNum.NumToHex(ErrNum, 8);
				}
			}

			eGRetVal eTp;
			// Codes missing from the error list are classified by value. Non-zero codes below
			// 0x80000000 become UnknownWarning, and everything else, including an unlisted 0,
			// becomes UnknownError. Warnings and errors are recorded with the command name and the
			// hex code.
			if (!SCErrorList.FindError(eErrorList.Euro50reply, ErrNum, out eTp))
			{
				if ((ErrNum < 0x80000000) && (ErrNum != 0))
					eTp = eGRetVal.UnknownWarning;
				else
					eTp = eGRetVal.UnknownError;
			}

			if ((eTp & eGRetVal.MainResultTypeMask) == eGRetVal.AnyWarning)
				SetLastError(eTp, MakeWarningMessage(f_CmdType, sErrNum));
			else if ((eTp & eGRetVal.MainResultTypeMask) != eGRetVal.AllOk)
				SetLastError(eTp, MakeErrorMessage(f_CmdType, sErrNum));
			return eTp;
		}

		/// <summary>
		/// Only split mode 3 splits anything. The text must be at least 14 characters with '_' at
		/// offset 8 and ':' at offset 13. For example, "12345678_1234:xyz" yields
		/// ["xyz","12345678","1234"], and s[0] stays null when nothing follows the colon. Both
		/// stamp parts must pass CIOConvNumTxt.TestBarcode or the result is null.
		/// </summary>
		protected string[] SplitData(string f_SourceData)
		{
			string[] s = null;
			switch (m_SplitMode)
			{
				case 3:
					if ((f_SourceData.Length >= 14) && (f_SourceData[8] == '_') && (f_SourceData[13] == ':'))
					{
						s = new string[3];
						if (f_SourceData.Length > 14)
							s[0] = f_SourceData.Substring(14);
						s[1] = f_SourceData.Substring(0, 8);
						s[2] = f_SourceData.Substring(9, 4);
						if (CIOConvNumTxt.TestBarcode(s[1], 8) != eGRetVal.AllOk) s = null;
						else if (CIOConvNumTxt.TestBarcode(s[2], 4) != eGRetVal.AllOk) s = null;
					}
					break;
			}
			return s;
		}

		#region Report methods

		/// <summary>
		/// Needs a connected session with no table or receipt open. The report definition
		/// "Report_&lt;NAME&gt;" is loaded into the shared table info. The mode characters left by
		/// SplitReportType, concatenated and upper-cased, select the command definition, optionally
		/// through a property of that name.
		/// </summary>
		public override eGRetVal MakeReport(string f_ReportName, string f_Mode, string f_RangeMin, string f_RangeMax)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "MakeReport";
			const string cReportCmd = "MAKEREPORT";
			string[] dParam = new string[] { f_ReportName, f_Mode, f_RangeMin, f_RangeMax };
			EnterFunction(cFncLev, cFncName, dParam);

			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			eGRetVal result = eGRetVal.NotConnected;
			if (!IsConnected())
				return LeaveFunction(cFncLev, result);
			switch (GetState())
			{
				case eEcrState.TableOpen:
					return LeaveFunction(cFncLev, eGRetVal.TableIsOpen);
				case eEcrState.ReceiptOpen:
					return LeaveFunction(cFncLev, eGRetVal.ReceiptIsOpen);
				case eEcrState.Connected:
					break;
				default:
					return LeaveFunction(cFncLev, eGRetVal.UnknownError);
			}

			char[] vldChars = { '\0', 'z', 'r', 'p' };
			result = SplitReportType(f_Mode, ref vldChars, out bool bDayClose);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);

			string sReportType = "";
			foreach (var i in vldChars)
				sReportType += i;

			result = m_DeviceInfo.GetValue("Report_" + f_ReportName.ToUpper(), out string sCfgDef);
			if (string.IsNullOrEmpty(sCfgDef))
				return LeaveFunction(cFncLev, eGRetVal.ReportNotSupported);

			result = m_TableInfo.LoadReport(sCfgDef, m_DeviceInfo);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.ReportNotSupported);
			string sRepTypeName = sReportType.ToUpper();

			result = m_TableInfo.GetTableProperty(sRepTypeName, out sCfgDef);
			if (result == eGRetVal.UnknownVariable)
				sCfgDef = sRepTypeName;
			result = m_TableInfo.GetTableValueCfg(sCfgDef, out string ReportCmdDef, out eDataTypes eTp);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReportParams);
			result = CTableInfo.SplitDataCfg(ReportCmdDef, "Val", out string sAllType);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReportParams);
			result = CTableInfo.SplitDataCfg(ReportCmdDef, "Min", out int minInd, GetMaxRecorClass);
			int maxInd;
			if (result == eGRetVal.AllOk)
				result = CTableInfo.SplitDataCfg(ReportCmdDef, "Max", out maxInd, GetMaxRecorClass);
			else
				maxInd = 0;

			// With Min and Max configured, the requested range is corrected rather than rejected.
			// Unparsable values count as 0, a low start is raised to Min, and 0 or a too-high end
			// becomes Max. A range fully outside becomes Min..Max, and reversed values are
			// swapped. For example, Min 1, Max 100 and "50","10" send "Val\t10\t50", while "",""
			// send "Val\t1\t100".
			if (result == eGRetVal.AllOk)
			{
				int i_RepMinVal;
				int i_RepMaxVal;
				try
				{
					i_RepMinVal = int.Parse(f_RangeMin);
				}
				catch
				{
					i_RepMinVal = 0;
				}
				try
				{
					i_RepMaxVal = int.Parse(f_RangeMax);
				}
				catch
				{
					i_RepMaxVal = 0;
				}
				if (i_RepMinVal < minInd)
				{
					f_RangeMin = minInd.ToString();
					i_RepMinVal = minInd;
				}
				if ((i_RepMaxVal == 0) || (i_RepMaxVal > maxInd))
				{
					f_RangeMax = maxInd.ToString();
					i_RepMaxVal = maxInd;
				}
				if ((i_RepMinVal > maxInd) || (i_RepMaxVal < minInd))
				{
					f_RangeMin = minInd.ToString();
					f_RangeMax = maxInd.ToString();
				}
				else if (i_RepMinVal > i_RepMaxVal)
				{
					f_RangeMin = i_RepMaxVal.ToString();
					f_RangeMax = i_RepMinVal.ToString();
				}

				sAllType = sAllType + '\t' + f_RangeMin + '\t' + f_RangeMax;
			}

			// The report's TimeOut property applies to this one MAKEREPORT request.
			int currentTimeOut = m_CurrentApplicationPacketTimeOut;
			int timeOut;
			if (m_TableInfo.GetTableProperty("TimeOut", out timeOut, GetMaxRecorClass) == eGRetVal.AllOk)
				m_CurrentApplicationPacketTimeOut = timeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;
			result = SendReceivePacket(cReportCmd, sAllType, out sAllType);
			m_CurrentApplicationPacketTimeOut = currentTimeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;
			if (result == eGRetVal.AllOk)
				result = SplitDecodeErrorNumber(ref sAllType, cReportCmd);
			return LeaveFunction(cFncLev, result);
		}

		public override eGRetVal SetDateTime()
		{
			return eGRetVal.NotSupportedOperation; // Only simple EJ-220 have date and time setting. It is unnecessery.
		}

		/// <summary>
		/// Every name gets false.
		/// </summary>
		public override bool SupportFunction(string f_FnctName)
		{
			return false;
		}

		/// <summary>
		/// Runs the same checks as MakeReport without sending anything, but strictly. A missing or
		/// unparsable range is InvalidInputDataType and an out-of-range or reversed range is
		/// ItemIndexValueOutOfRange. For example, with Min 1, Max 100, "10","50" gives true and
		/// "50","10" gives false. Without Min/Max any range given is rejected. The mode characters
		/// start as '\0' and select the definition directly, with no property indirection.
		/// </summary>
		public override bool SupportReport(string f_ReportName, string f_Mode, string f_RangeMin, string f_RangeMax)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "MakeReport";
			string[] dParam = new string[] { f_ReportName, f_Mode, f_RangeMin, f_RangeMax };
			EnterFunction(cFncLev, cFncName, dParam);

			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, false, eGRetVal.Disposed);
			eGRetVal result = eGRetVal.NotConnected;
			if (!IsConnected())
				return LeaveFunction(cFncLev, false, result);
			switch (GetState())
			{
				case eEcrState.TableOpen:
					result = eGRetVal.TableIsOpen;
					return LeaveFunction(cFncLev, false, result);
				case eEcrState.ReceiptOpen:
					result = eGRetVal.ReceiptIsOpen;
					return LeaveFunction(cFncLev, false, result);
				case eEcrState.Connected:
					break;
				default:
					result = eGRetVal.UnknownError;
					return LeaveFunction(cFncLev, false, result);
			}
			char[] vldChars = new char[4];
			result = SplitReportType(f_Mode, ref vldChars, out bool bDayClose);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, false, result);

			string sReportType = "";
			foreach (var i in vldChars)
				sReportType += i;

			result = m_DeviceInfo.GetValue("Report_" + f_ReportName.ToUpper(), out string sCfgDef);
			if ((sCfgDef == null) || (sCfgDef.Length == 0))
				return LeaveFunction(cFncLev, false, eGRetVal.ReportNotSupported);

			result = m_TableInfo.LoadReport(sCfgDef, m_DeviceInfo);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, false, eGRetVal.ReportNotSupported);

			result = m_TableInfo.GetTableValueCfg(sReportType, out string sAllType, out eDataTypes eTp);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, false, eGRetVal.NotSupportedReportParams);
			result = CTableInfo.SplitDataCfg(sAllType, "Val", out string sType);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, false, eGRetVal.NotSupportedReportParams);
			result = CTableInfo.SplitDataCfg(sAllType, "Min", out int minInd, GetMaxRecorClass);
			int maxInd;
			if (result == eGRetVal.AllOk)
				result = CTableInfo.SplitDataCfg(sAllType, "Max", out maxInd, GetMaxRecorClass);
			else
				maxInd = 0;

			if (result == eGRetVal.AllOk)
			{
				int i_RepMinVal;
				int i_RepMaxVal;
				try
				{
					i_RepMinVal = int.Parse(f_RangeMin);
				}
				catch
				{
					return LeaveFunction(cFncLev, false, eGRetVal.InvalidInputDataType);
				}
				try
				{
					i_RepMaxVal = int.Parse(f_RangeMax);
				}
				catch
				{
					return LeaveFunction(cFncLev, false, eGRetVal.InvalidInputDataType);
				}
				if (i_RepMinVal < minInd)
					return LeaveFunction(cFncLev, false, eGRetVal.ItemIndexValueOutOfRange);
				if ((i_RepMaxVal == 0) || (i_RepMaxVal > maxInd))
					return LeaveFunction(cFncLev, false, eGRetVal.ItemIndexValueOutOfRange);
				if ((i_RepMinVal > maxInd) || (i_RepMaxVal < minInd))
					return LeaveFunction(cFncLev, false, eGRetVal.ItemIndexValueOutOfRange);
				if (i_RepMinVal > i_RepMaxVal)
					return LeaveFunction(cFncLev, false, eGRetVal.ItemIndexValueOutOfRange);
			}
			else
			{
				if ((f_RangeMin != null) && (f_RangeMin != ""))
					return LeaveFunction(cFncLev, false, eGRetVal.ItemIndexValueOutOfRange);
				if ((f_RangeMax != null) && (f_RangeMax != ""))
					return LeaveFunction(cFncLev, false, eGRetVal.ItemIndexValueOutOfRange);
			}
			return LeaveFunction(cFncLev, true, eGRetVal.AllOk);
		}

		/// <summary>
		/// Reads a logo from the device into a binary file. The logo type names a device value used
		/// as the table name. GETCOUNT gives the number of lines, GETHEAD returns the hex-encoded
		/// file header, and GETREC 1..count returns each line. All of them are decoded from hex and
		/// written in order.
		/// </summary>
		public override eGRetVal ReceiveGrLogo(string f_LogoType, string f_FileName)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "ReceiveGrLogo";
			string[] dParam = new string[] { f_LogoType, f_FileName };
			EnterFunction(cFncLev, cFncName, dParam);

			eGRetVal result = eGRetVal.NotConnected;
			if (!IsConnected())
				return LeaveFunction(cFncLev, result);
			result = eGRetVal.CommunicationInProgress;
			if (IsCommunication(false))
				return LeaveFunction(cFncLev, result);
			result = eGRetVal.TableIsOpen;
			if (IsTableOpen())
				return LeaveFunction(cFncLev, result);

			result = m_DeviceInfo.GetValue(f_LogoType, out string sCfgDef);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedOperationParam);

			// DelOnStart marks a file that holds nothing usable: it could not be opened, or the
			// header or first line could not be written. Such a file is deleted after the streams
			// are closed.
			bool DelOnStart = false;
			result = SendReceivePacket("GETCOUNT", sCfgDef, out string recPacket);
			if (result == eGRetVal.AllOk)
				result = SplitDecodeErrorNumber(ref recPacket, "GETCOUNT");
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			int count;
			try
			{
				count = int.Parse(recPacket);
			}
			catch
			{
				return LeaveFunction(cFncLev, eGRetVal.IncorectEcrReply);
			}

			FileStream fs = null;
			BinaryWriter bw = null;
			try
			{
				try
				{
					fs = new FileStream(f_FileName, FileMode.Create, FileAccess.Write, FileShare.Read);
					bw = new BinaryWriter(fs);
					fs.Position = 0;
				}
				catch
				{
					DelOnStart = true;
					if (result == eGRetVal.AllOk)
						return LeaveFunction(cFncLev, eGRetVal.ErrorOpeningFile);
					else
						return LeaveFunction(cFncLev, result);
				}
				int i = 0;
				StringBuilder sb = new StringBuilder(60);
				sb.Append(sCfgDef);
				sb.Append('\t');
				int len = sb.Length;
				StartCommunication();
				result = SendReceivePacket("GETHEAD", sCfgDef, out recPacket);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
				result = SplitDecodeErrorNumber(ref recPacket, "GETHEAD");
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
				// A header reply must be non-empty and start with a hex digit before anything is
				// written; otherwise the line loop is skipped and IncorectEcrReply is returned.
				if (recPacket == null || recPacket == "")
				{
					result = eGRetVal.IncorectEcrReply;
				}
				else if (CHexNum.HexToDec(recPacket[0]) < 0)
				{
					result = eGRetVal.IncorectEcrReply;
				}
				else
				{
					try
					{
						bw.Write(CHexNum.DecodeHexArrayToBin(recPacket));
					}
					catch
					{
						DelOnStart = true;
						result = eGRetVal.FileSaveError;
						count = 0;
					}
				}

				while ((result == eGRetVal.AllOk) && (i < count))
				{
					++i;
					sb.Length = len;
					sb.Append(i.ToString());
					result = SendReceivePacket("GETREC", sb.ToString(), out recPacket);
					if (result != eGRetVal.AllOk)
						break;
					result = SplitDecodeErrorNumber(ref recPacket, "GETREC " + i);
					if (result != eGRetVal.AllOk)
						break;
					if (string.IsNullOrEmpty(recPacket))
					{
						result = eGRetVal.IncorectEcrReply;
						break;
					}
					try
					{
						bw.Write(CHexNum.DecodeHexArrayToBin(recPacket));
					}
					catch
					{
						if (i == 1) DelOnStart = true;
						result = eGRetVal.FileSaveError;
						break;
					}
				}
			}
			finally
			{
				try
				{
					if (bw != null)
						bw.Flush();
					if (fs != null)
						fs.Flush();
					if (bw != null)
						bw.Close();
					if (fs != null)
					{
						fs.Close();
						fs.Dispose();
					}
					if (DelOnStart)
					{
						try
						{
							File.Delete(f_FileName);
						}
						catch { }
					}
				}
				catch
				{
					if (result == eGRetVal.AllOk)
						result = eGRetVal.FileSaveError;
				}
				EndCommunication();
			}

			return LeaveFunction(cFncLev, result);
		} // ReceiveGrLogo

		/// <summary>
		/// Validates an uncompressed 1-bit BMP with a 40-byte info header against the device
		/// limits, and returns the pixel-data offset, row count and row length. Rows are the width
		/// in bytes rounded up to a multiple of 4. For example, width 384 gives 48 and width 100
		/// gives 16. The file length must be exactly offset + rows × row length.
		/// </summary>
		protected eGRetVal ReadBmpHeader(BinaryReader f_BinaryRead, FileStream f_FileData,
				uint f_MaxXResolution, uint f_MaxYResolution,
				out uint f_HeaderLen, out uint f_LinesCount, out uint f_GrLineLen)
		{
			f_HeaderLen = 0;
			f_LinesCount = 0;
			f_GrLineLen = 0;

			eGRetVal result = eGRetVal.FileFormatError;

			const uint cBitsInLine = 16;
			if (f_FileData.Length < 54L) 
				return result;
			if (f_BinaryRead.ReadUInt16() != 0x4D42) 
				return result; // USER_TYPE:"BM"
			f_BinaryRead.ReadUInt32(); // FILE_SIZE:Length

			uint ui32 = f_BinaryRead.ReadUInt32();
			if (ui32 != 0) 
				return result; // GLOBAL_3:0

			uint cHeaderLen = f_BinaryRead.ReadUInt32(); // HEADER_SIZE:54

			if (f_BinaryRead.ReadUInt32() != 40) 
				return result; // BM_SIZE_40:40

			uint PicWidth = f_BinaryRead.ReadUInt32(); // PIC_WIDTH
			uint mLinesCount = f_BinaryRead.ReadUInt32(); // LINES_COUNT
			if (f_BinaryRead.ReadUInt16() != 1) 
				return result; // PLANETS_1:1
			if (f_BinaryRead.ReadUInt16() != 1) 
				return result; // BITS_PER_PIX_1:1
			if (f_BinaryRead.ReadUInt32() != 0) 
				return result; // COMPRESSION_CODE_0:0
			f_BinaryRead.ReadUInt32(); // UNUSED_LINE_LENGTH
			f_BinaryRead.ReadUInt32(); // ONE_METER_IN_PIXELS
			f_BinaryRead.ReadUInt32(); // ONE_METER_IN_PIXELS
			f_BinaryRead.ReadUInt32(); // COLOUR_COUNT_2
			ui32 = f_BinaryRead.ReadUInt32(); // IMPORTANT_COLOUR_COUNT_2

			if ((PicWidth > f_MaxXResolution) || (mLinesCount > f_MaxYResolution)) 
				return result;

			f_LinesCount = mLinesCount;
			if ((PicWidth & (cBitsInLine - 1)) == 0)
				f_GrLineLen = ((PicWidth >> 3) + 3) >> 2 << 2;
			else
				f_GrLineLen = ((PicWidth >> 3) + 4) >> 2 << 2;
			f_HeaderLen = cHeaderLen;
			// Rewinds the stream so the caller reads the header bytes from the start of the file.
			f_FileData.Seek(0, SeekOrigin.Begin);
			if (((uint)(f_HeaderLen + f_LinesCount * f_GrLineLen)) != f_FileData.Length) return result;
			return eGRetVal.AllOk;
		} // ReadBmpHeader

		/// <summary>
		/// Sends a BMP logo to the device. The size limits come from "max_&lt;type&gt;_x" and
		/// "max_&lt;type&gt;_y" device info; for example, type "Logo" reads "max_logo_x" and then
		/// "max_logo_y". The file header, including everything up to the pixel data, goes
		/// hex-encoded with SETHEAD. Each row follows as "table\ti\thex" with SETREC for i from 1,
		/// stopping at the first error.
		/// </summary>
		public override eGRetVal SendGrLogo(string f_LogoType, string f_FileName)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "SendGrLogo";
			string[] dParam = new string[] { f_LogoType, f_FileName };
			EnterFunction(cFncLev, cFncName, dParam);

			eGRetVal result = eGRetVal.NotConnected;
			if (!IsConnected())
				return LeaveFunction(cFncLev, result);
			result = eGRetVal.CommunicationInProgress;
			if (IsCommunication(false))
				return LeaveFunction(cFncLev, result);
			result = eGRetVal.TableIsOpen;
			if (IsTableOpen())
				return LeaveFunction(cFncLev, result);

			result = m_DeviceInfo.GetValue(f_LogoType, out string sCfgDef);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedOperationParam);

			StringBuilder sb = new StringBuilder(260);
			sb.Append("max_");
			sb.Append(f_LogoType.ToLower());
			sb.Append("_x");
			result = GetDeviceInfo(sb.ToString(), out string s_MaxLogoX);
			if (result != eGRetVal.AllOk)
			{
				result = eGRetVal.NotSupportedOperationParam;
				return LeaveFunction(cFncLev, result);
			}
			uint MaxLogoX;
			try
			{
				MaxLogoX = uint.Parse(s_MaxLogoX);
			}
			catch
			{
				result = eGRetVal.NotSupportedOperationParam;
				return LeaveFunction(cFncLev, result);
			}

			sb.Length -= 1;
			sb.Append("y");
			result = GetDeviceInfo(sb.ToString(), out string s_MaxLogoY);
			if (result != eGRetVal.AllOk)
			{
				result = eGRetVal.NotSupportedOperationParam;
				return LeaveFunction(cFncLev, result);
			}
			uint MaxLogoY;
			try
			{
				MaxLogoY = uint.Parse(s_MaxLogoY);
			}
			catch
			{
				result = eGRetVal.NotSupportedOperationParam;
				return LeaveFunction(cFncLev, result);
			}
			FileStream fs = null;
			BinaryReader br = null;
			uint HeaderLen;
			uint LinesCount;
			uint GrLineLen;
			try
			{
				fs = new FileStream(f_FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				br = new BinaryReader(fs);
				fs.Position = 0;
				result = ReadBmpHeader(br, fs,
						MaxLogoX, MaxLogoY,
						out HeaderLen, out LinesCount, out GrLineLen);
				if (result != eGRetVal.AllOk)
				{
					br.Close();
					fs.Close();
					fs.Dispose();
					return LeaveFunction(cFncLev, result);
				}
			}
			catch
			{
				if (result == eGRetVal.AllOk)
					return LeaveFunction(cFncLev, eGRetVal.ErrorOpeningFile);
				else
					return LeaveFunction(cFncLev, result);
			}

			StartCommunication();

			uint i = 0;
			sb.Length = 0;
			sb.Append(sCfgDef);
			sb.Append('\t');
			int len = sb.Length;
			// The first read takes the whole header length; every later read takes one row of
			// GrLineLen bytes.
			int readLen = (int)HeaderLen;
			try
			{
				try
				{
					s_MaxLogoX = CHexNum.EncodeBinToHex(br.ReadBytes(readLen)).ToString();
					readLen = (int)GrLineLen;
				}
				catch
				{
					return LeaveFunction(cFncLev, eGRetVal.FileReadError);
				}
				result = SendReceivePacket("SETHEAD", sCfgDef + '\t' + s_MaxLogoX, out s_MaxLogoX);
				if (result == eGRetVal.AllOk)
					result = SplitDecodeErrorNumber(ref s_MaxLogoX, "SETHEAD");
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
				while (i < LinesCount)
				{
					++i;
					sb.Length = len;
					sb.Append(i);
					sb.Append('\t');
					try
					{
						sb.Append(CHexNum.EncodeBinToHex(br.ReadBytes(readLen)));
					}
					catch
					{
						result = eGRetVal.FileReadError;
						break;
					}
					result = SendReceivePacket("SETREC", sb.ToString(), out s_MaxLogoY);
					if (result != eGRetVal.AllOk)
						break;
					result = SplitDecodeErrorNumber(ref s_MaxLogoY, "SETREC " + i);
					if (result != eGRetVal.AllOk)
						break;
					readLen = (int)GrLineLen;
				} // while
			}
			finally
			{
				try
				{
					if (br != null)
						br.Close();
					if (fs != null)
					{
						fs.Close();
						fs.Dispose();
					}
				}
				catch { }
				EndCommunication();
			}
			return LeaveFunction(cFncLev, result);
		} // SendGrLogo
		#endregion

		#region Methods for integration of Receipt commands to ECR communication
		/// <summary>
		/// Starts a receipt. The SaleMode definition is loaded into the shared table info. Every
		/// name in its comma-separated LoadDefinitions list has its record count fetched into the
		/// cache beforehand. The mode and type commands from Mode_&lt;MODE&gt;/Mode_null and
		/// Type_&lt;TYPE&gt;/Type_null are then sent in that order, and a missing definition fails
		/// with the matching NotSupported code.
		/// </summary>
		public override eGRetVal OpenReceipt(string f_ReceiptMode, string f_ReceiptType)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			const string cFncName = "OpenReceipt";
			string[] dParam = new string[] { f_ReceiptMode, f_ReceiptType };
			EnterFunction(cFncLev, cFncName, dParam);

			m_FiscalInfoData = null;

			eGRetVal result = TryEnterEcrMode(eAppCommStates.OpenReceipt);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			if (IsCommunication(false))
				return LeaveFunction(cFncLev, eGRetVal.CommunicationInProgress);

			result = m_DeviceInfo.GetValue("SaleMode", out string sCfgDef);
			if ((result != eGRetVal.AllOk) || (string.IsNullOrEmpty(sCfgDef)))
				return LeaveFunction(cFncLev, eGRetVal.ReceiptNotSupported);

			result = m_TableInfo.LoadSaleMode(sCfgDef, m_DeviceInfo);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.ReceiptNotSupported);

			result = m_TableInfo.GetTableProperty("LoadDefinitions", out sCfgDef);
			if (result == eGRetVal.AllOk)
			{
				string[] sparams = sCfgDef.Split(',');
				foreach (var sp in sparams)
					GetMaxRecorClass.GetValue(sp);
			}

			bool SetModeIgnored;
			if (string.IsNullOrEmpty(f_ReceiptMode))
			{
				m_ReceiptMode = null;
				result = m_TableInfo.GetTableProperty("Mode_null", out sCfgDef);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, eGRetVal.ReceiptModeNotGiven);
				SetModeIgnored = false;
			}
			else
			{
				m_ReceiptMode = f_ReceiptMode.ToUpper();
				result = m_TableInfo.GetTableProperty("Mode_" + m_ReceiptMode, out sCfgDef);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptMode);
				result = m_TableInfo.GetTableProperty("SetModeIgnored", out SetModeIgnored, GetMaxRecorClass);
			}
			if (!string.IsNullOrEmpty(sCfgDef))
			{
				result = SendCmdPacket(sCfgDef);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
			}

			if (string.IsNullOrEmpty(f_ReceiptType))
			{
				m_ReceiptType = null;
				result = m_TableInfo.GetTableProperty("Type_null", out sCfgDef);
			}
			else
			{
				m_ReceiptType = f_ReceiptType.ToLower();
				result = m_TableInfo.GetTableProperty("Type_" + f_ReceiptType.ToUpper(), out sCfgDef);
			}
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptType);

			if (!string.IsNullOrEmpty(sCfgDef))
			{
				result = SendCmdPacket(sCfgDef);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
			}
			// The receipt timeout is the definition's TimeOut or three times the connect timeout,
			// for example 3000 for 1000. When SetModeIgnored is configured, a successful open
			// returns ReceiptModeIsIgnored instead of AllOk.
			result = EnterEcrMode(eAppCommStates.OpenReceipt);
			if (result == eGRetVal.AllOk)
			{
				if (m_TableInfo.GetTableProperty("TimeOut", out int timeOut, GetMaxRecorClass) == eGRetVal.AllOk)
					m_CurrentApplicationPacketTimeOut = timeOut;
				else
					m_CurrentApplicationPacketTimeOut = 3 * m_ConnectPacketTimeOut;
				if (m_CurrentApplicationPacketTimeOut < 100)
					m_CurrentApplicationPacketTimeOut = 1000;
			}
			if (SetModeIgnored && (result == eGRetVal.AllOk))
				result = eGRetVal.ReceiptModeIsIgnored;
			return LeaveFunction(cFncLev, result);
		}

		/// <summary>
		/// Requires an open receipt. A type-specific definition "&lt;COMMAND&gt;_&lt;type&gt;" is
		/// tried first, with the type in lower case, and then the plain command. For example,
		/// command "sale" with type "Cash" tries "SALE_cash" and then "SALE".
		/// </summary>
		protected eGRetVal GetReceiptCmdDef(string f_Command, out string f_Definition)
		{
			m_FiscalInfoData = null;
			f_Definition = null;
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.Internal1;
			EnterFunction(cFncLev, "GetReceiptCmdDef", f_Command);
			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);
			eGRetVal result = IsEcrMode(eAppCommStates.OpenReceipt);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			if (string.IsNullOrEmpty(f_Command))
				return LeaveFunction(cFncLev, eGRetVal.InvalidInputZeroData);
			f_Command = f_Command.ToUpper();

			if (!string.IsNullOrEmpty(m_ReceiptType))
			{	// Commands added to xml file for specific type
				result = m_TableInfo.GetTableProperty(f_Command + "_" + m_ReceiptType, out f_Definition);
				if (result == eGRetVal.AllOk)
					return LeaveFunction(CAppProtocol.eFunctionLevel.Internal1, eGRetVal.AllOk);
			}

			result = m_TableInfo.GetTableProperty(f_Command, out f_Definition);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptCommand);
			return LeaveFunction(cFncLev, eGRetVal.AllOk);
		}

		/// <summary>
		/// Only an InvalidValue from the Min/Max lookups rejects the command. A definition without
		/// File takes its parameter as one number in Min..Max, and an empty header is returned.
		/// Otherwise the File table gives the header, converted for the user with the Min/Max
		/// limits.
		/// </summary>
		public override eGRetVal GetReceiptHeader(string f_Command, out string f_Header)
		{
			m_FiscalInfoData = null;
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "GetReceiptHeader", f_Command);
			f_Header = null;

			eGRetVal result = GetReceiptCmdDef(f_Command, out string fullDef);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			result = CTableInfo.SplitDataCfg(fullDef, "Min", out int nMin, GetMaxRecorClass);
			if (result == eGRetVal.InvalidValue) // Only this way (defaults cannot be checked().
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptCommand);
			result = CTableInfo.SplitDataCfg(fullDef, "Max", out int nMax, GetMaxRecorClass);
			if (result == eGRetVal.InvalidValue) // Only this way (defaults cannot be checked().
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptCommand);
			result = CTableInfo.SplitDataCfg(fullDef, "File", out string fileDef);
			if (result == eGRetVal.InvalidValue) // have not defined svHeader (Parameters are given as one number alowed in range <Min;Max>.
			{
				f_Header = "";
				return LeaveFunction(cFncLev, eGRetVal.AllOk);
			}

			CTableInfo cmdTableInfo = CreateTableInfo();
			result = cmdTableInfo.LoadSaleMode(fileDef, m_DeviceInfo);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptCommand);
			CHeaderDataList headList = new CHeaderDataList(m_HeaderData);
			result = headList.OpenTable(cmdTableInfo, null);
			result = CHeaderDataList.GetHeaderFromTableInfo(GetMaxRecorClass, cmdTableInfo, out string header);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			result = headList.ConvertHeaderForUser(header, out f_Header, nMin, nMax, false);
			return LeaveFunction(cFncLev, result, f_Header);
		}

		/// <summary>
		/// Uses the definition fields Min, Max, Param (a prefix for the data), Cmd (the request
		/// type, required) and File. With File, the parameters are matched against that table's
		/// header, checked against its ';'-separated Error tests, and converted with the value
		/// nDefVal from SetDataFromUser.
		/// </summary>
		public override eGRetVal ReceiptCommand(string f_Command, string f_Parameters)
		{
			m_FiscalInfoData = null;
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "ReceiptCommand", f_Command);

			eGRetVal result = GetReceiptCmdDef(f_Command, out string _fullDef);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			result = CTableInfo.SplitDataCfg(_fullDef, "Min", out int nMin, GetMaxRecorClass);
			if (result == eGRetVal.InvalidValue) // Only this way (defaults cannot be checked().
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptCommand);
			result = CTableInfo.SplitDataCfg(_fullDef, "Max", out int nMax, GetMaxRecorClass);
			if (result == eGRetVal.InvalidValue) // Only this way (defaults cannot be checked().
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptCommand);
			result = CTableInfo.SplitDataCfg(_fullDef, "Param", out string nCmdParam); // It is header prefix.
			result = CTableInfo.SplitDataCfg(_fullDef, "Cmd", out string cmdDef);
			if ((result == eGRetVal.InvalidValue) || string.IsNullOrEmpty(cmdDef))
				return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptCommand);
			result = CTableInfo.SplitDataCfg(_fullDef, "File", out string fileDef);

			CTableInfo cmdTableInfo = CreateTableInfo();
			if (result == eGRetVal.AllOk)
			{
				result = cmdTableInfo.LoadSaleMode(fileDef, m_DeviceInfo);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, eGRetVal.NotSupportedReceiptCommand);
				CHeaderDataList headList = new CHeaderDataList(m_HeaderData);
				result = headList.OpenTable(cmdTableInfo, null);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
				result = CHeaderDataList.GetHeaderFromTableInfo(GetMaxRecorClass, cmdTableInfo, out string header);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
				result = headList.SetNewHeader(header.Split('\t'), false, GetMaxRecorClass);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
				if ((nMin > 0) || (!string.IsNullOrEmpty(f_Parameters)))
				{
					result = headList.SetDataFromUser(f_Parameters, nMin, nMax, out int nDefVal);
					if (result != eGRetVal.AllOk)
						return LeaveFunction(cFncLev, result);
					// When nDefVal comes back below Min, InvalidInputZeroData is returned.
					if (nMin > nDefVal) // In this case option was not set.
						return LeaveFunction(cFncLev, eGRetVal.InvalidInputZeroData);
					cmdTableInfo.GetTableProperty("Error", out string testArr);
					if (!string.IsNullOrEmpty(testArr))
					{
						result = headList.TestError(testArr.Split(';'), GetMaxRecorClass);
						if (result != eGRetVal.AllOk)
							return LeaveFunction(cFncLev, result);
					}

					f_Parameters = headList.GetDataForEcr(nDefVal);
				}
				result = eGRetVal.AllOk;
			} // Standard 
			else if (result == eGRetVal.InvalidValue) 
			{ // Na CmdDef a nCmdParam nezáleží

				// Without File the command takes no parameters. A positive Min or any parameter
				// text is rejected as InvalidInputTooMuchData.
				if ((nMin > 0) || (!string.IsNullOrEmpty(f_Parameters))) // Zde se očekává tabulka k obsluze parametrů.
					 return LeaveFunction(cFncLev, eGRetVal.InvalidInputTooMuchData);
				f_Parameters = "";
			}
			else 
				// Zde nelze očekavat vyhodnocování parametrů f_Parameters.
				return LeaveFunction(cFncLev, result);

			int currentTimeOut = m_CurrentApplicationPacketTimeOut;
			if (cmdTableInfo.GetTableProperty("TimeOut", out int timeOut, GetMaxRecorClass) == eGRetVal.AllOk)
				m_CurrentApplicationPacketTimeOut = timeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;
			// Param is joined to the parameters with no separator. For example, Param "1\t" and
			// parameters "5" send "1\t5". The TimeOut lookup uses the command's own table, which
			// stays empty when the definition has no File.
			result = SendReceivePacket(cmdDef, nCmdParam + f_Parameters, out string recPacket);
			m_CurrentApplicationPacketTimeOut = currentTimeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result, recPacket);
			result = SplitDecodeErrorNumber(ref recPacket, cmdDef);

			return LeaveFunction(cFncLev, result);
		}

		/// <summary>
		/// Receipt state is cleared before the mode is left. The timeout goes back to the connect
		/// value only if leaving succeeded.
		/// </summary>
		public override eGRetVal CloseReceipt()
		{
			m_FiscalInfoData = null;
			m_ReceiptMode = null;
			m_ReceiptType = null;
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.External;
			EnterFunction(cFncLev, "CloseReceipt");
			eGRetVal result = LeaveEcrMode(eAppCommStates.OpenReceipt);
			if (result == eGRetVal.AllOk)
				m_CurrentApplicationPacketTimeOut = m_ConnectPacketTimeOut;
			if (m_CurrentApplicationPacketTimeOut < 100)
				m_CurrentApplicationPacketTimeOut = 1000;
			return LeaveFunction(cFncLev, result);
		}

		/// <summary>
		/// The definition comes from SaleInfo's "fiscalinfo" entry, which needs both Cmd and File.
		/// The File table is loaded once into m_ReceiptTableInfo and reused afterwards.
		/// </summary>
		private eGRetVal GetFiscalInfoValue(string f_Name, out string f_Value)
		{
			const CAppProtocol.eFunctionLevel cFncLev = CAppProtocol.eFunctionLevel.Internal1;
			EnterFunction(cFncLev, "GetFiscalInfoValue", f_Name);

			// Fiscal info is cached per request and invalidated by every receipt operation; a
			// later name, but not the header request, is answered from the cache without a device
			// round trip.
			if ((m_FiscalInfoData != null) && !string.IsNullOrEmpty(f_Name) && (f_Name != "gethead"))
			{	// Data received by the previous request.
				f_Value = m_FiscalInfoData.GetHeaderCsvDataForUser(f_Name);
				if (string.IsNullOrEmpty(f_Value))
					return LeaveFunction(cFncLev, eGRetVal.UnknownVariable);
				return LeaveFunction(cFncLev, eGRetVal.AllOk, f_Value);
			}
			f_Value = null;
			if (string.IsNullOrEmpty(f_Name))
				return LeaveFunction(cFncLev, eGRetVal.InvalidInputZeroData);

			CTableInfo saleInfo = CreateTableInfo();
			eGRetVal result = m_DeviceInfo.GetValue("SaleInfo", out string sCfgDef);
			if ((result != eGRetVal.AllOk) || string.IsNullOrEmpty(sCfgDef))
				return LeaveFunction(cFncLev, eGRetVal.ReceiptNotSupported);
			result = saleInfo.LoadSaleMode(sCfgDef, m_DeviceInfo);
			result = saleInfo.GetTableProperty("fiscalinfo", out string fiscalDef);
			if ((result != eGRetVal.AllOk) || string.IsNullOrEmpty(fiscalDef))
				return LeaveFunction(cFncLev, eGRetVal.ReceiptNotSupported);
			result = CTableInfo.SplitDataCfg(fiscalDef, "Cmd", out string cmd);
			if ((result != eGRetVal.AllOk) || string.IsNullOrEmpty(cmd))
				return LeaveFunction(cFncLev, eGRetVal.ReceiptNotSupported);

			if (m_ReceiptTableInfo == null)
			{
				result = CTableInfo.SplitDataCfg(fiscalDef, "File", out string fileDef);
				if ((result != eGRetVal.AllOk) || string.IsNullOrEmpty(fileDef))
					return LeaveFunction(cFncLev, eGRetVal.ReceiptNotSupported);
				m_ReceiptTableInfo = CreateTableInfo();
				result = m_ReceiptTableInfo.LoadSaleMode(fileDef, m_DeviceInfo);
				if (result != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, eGRetVal.ReceiptNotSupported);
			}
			if (m_TableInfo == null)
				return LeaveFunction(cFncLev, eGRetVal.Disposed);

			// Fiscal info may be read while a receipt is open, so ReceiptIsOpen is accepted here
			// as well as AllOk.
			result = TryEnterEcrMode(eAppCommStates.OpenReceipt);
			if ((result != eGRetVal.AllOk) && (result != eGRetVal.ReceiptIsOpen))
				return LeaveFunction(cFncLev, result);

			CHeaderDataList.GetHeaderFromTableInfo(GetMaxRecorClass, m_ReceiptTableInfo, out string header);
			// "gethead" returns the fiscal table's header for the user without any device request.
			if (f_Name == "gethead")
			{
				result = m_HeaderData.ConvertHeaderForUser(header, out f_Value);
				if ((result != eGRetVal.AllOk) || string.IsNullOrEmpty(f_Value))
					return LeaveFunction(cFncLev, eGRetVal.NotSupportedOperation);
				return LeaveFunction(cFncLev, eGRetVal.AllOk);
			}
			if (IsCommunication(false))
				return LeaveFunction(cFncLev, eGRetVal.CommunicationInProgress);

			result = SendReceivePacket(cmd, null, out string recPacket);
			if (result == eGRetVal.AllOk)
				result = SplitDecodeErrorNumber(ref recPacket, cmd);
			// Even when the device reports an error, any reply data is still parsed into the
			// cache. The requested value is then returned together with that error.
			if (result != eGRetVal.AllOk)
			{
				if (string.IsNullOrEmpty(recPacket))
					return LeaveFunction(cFncLev, result);
				m_FiscalInfoData = new CHeaderDataList(m_HeaderData);
				m_FiscalInfoData.OpenTable(m_ReceiptTableInfo, null);
				if (m_FiscalInfoData.SetNewHeader(header.Split('\t'), true, null) != eGRetVal.AllOk)
					return LeaveFunction(cFncLev, result);
				m_FiscalInfoData.SetDataWithHeader(header, recPacket, null);
				GetFiscalInfoValue(f_Name, out f_Value);
				return LeaveFunction(cFncLev, result, f_Value);
			}

			// The reply is parsed against the fiscal header. The recursive call then answers from
			// the new cache, because m_FiscalInfoData is now set.
			m_FiscalInfoData = new CHeaderDataList(m_HeaderData);
			m_FiscalInfoData.OpenTable(m_ReceiptTableInfo, null);
			result = m_FiscalInfoData.SetNewHeader(header.Split('\t'), true, null);
			if (result != eGRetVal.AllOk)
				return LeaveFunction(cFncLev, result);
			m_FiscalInfoData.SetDataWithHeader(header, recPacket, null);
			result = GetFiscalInfoValue(f_Name, out f_Value);
			return LeaveFunction(cFncLev, result, f_Value);
		} // GetFiscalInfoValue
		#endregion

		#region IDeviceInfo implementation
		/// <summary>
		/// Parses GETDEVINFO: tab-separated type, country, firmware version, protocol version, "N"
		/// or "F", and an optional serial number. It loads the capability set chosen by protocol
		/// version and fiscal flag, and then answers capability and device-info lookups from that
		/// set or the device-info table.
		/// </summary>
		private sealed class E50DeviceInfo : IDeviceInfo, ICapabilities
		{
			internal E50DeviceInfo(string getDevInfoStr, CE50AppProtocol baseClass, out eGRetVal result)
			{
				CashRegCap = null;
				BaseClass = baseClass;
				FullInfoString = getDevInfoStr;
				ShortInfoString = getDevInfoStr;
				result = SplitDeviceInfo(getDevInfoStr);
				if (result == eGRetVal.AllOk)
					result = LoadCapabilities(baseClass.m_EcrTypesList);
			}

			/// <summary>
			/// At least five fields are required, and the fifth must be exactly "N" or "F". A
			/// version the VersionInfo constructor rejects is kept as text through TextVersionInfo.
			/// </summary>
			private eGRetVal SplitDeviceInfo(string f_DeviceInfo)
			{
				if (string.IsNullOrEmpty(f_DeviceInfo))
					return eGRetVal.InvalidInputZeroData;
				string[] s = f_DeviceInfo.Split('\t');
				if (s.Length < 5)
					return eGRetVal.IncorectEcrReply;
				ShortInfoString = s[0] + '\t' + s[1] + '\t' + s[2] + '\t' + s[3] + '\t' + s[4];
				EcrType = s[0];
				Country = s[1];
				try
				{
					FirmwareVersion = new VersionInfo(s[2], true);
				}
				catch
				{
					FirmwareVersion = new TextVersionInfo(s[2]);
				}
				try
				{
					ProtocolVersion = new VersionInfo(s[3], true);
				}
				catch
				{
					ProtocolVersion = new TextVersionInfo(s[3]);
				}

				if (s.Length > 5) SerialNumber = s[5];

				switch ( s[4])
				{
				case "N":
					IsFiscal = false;
					break;

				case "F":
					IsFiscal = true;
					break;

				default:
					return eGRetVal.IncorectEcrReply;
				}
				return eGRetVal.AllOk;
			} // SplitDeviceInfo

			/// <summary>
			/// The capability set is looked up under GetVersionLoadStr in the cash-register list,
			/// for example "Ver_3_F". A missing entry, or one that cannot be opened, becomes
			/// NotSupportedEcrProtocolVersion, which Connect reports with the version string.
			/// </summary>
			private eGRetVal LoadCapabilities(ICashRegList ecrList)
			{
				TableInfo = null;
				CCashRegCapabilities ecrCaps = new CCashRegCapabilities();
				CashRegCap = ecrCaps;
				eGRetVal result = ecrList.GetValue(GetVersionLoadStr(), out string s);
				if (result == eGRetVal.AllOk)
					result = ecrCaps.OpenCashRegisterDefinition(s, this);
				if (result != eGRetVal.AllOk)
					return eGRetVal.NotSupportedEcrProtocolVersion;

				return eGRetVal.AllOk;
			}

			private CE50AppProtocol BaseClass { get; set; }
			private ICapabilitiesList CashRegCap { get; set; }
			private CTableInfo TableInfo { get; set; }
			public string FamilyType { get { return "E50"; } }
			public eProtocolUID ProtocolType { get { return eProtocolUID.Euro50; } }
			public string EcrType { get; private set; }

			public string GetEcrName()
			{
				return CCommLib.GetEcrName(this);
			}

			public string Country { get; private set; }
			/// <summary>
			/// This is the string Connect compares with the configured type name.
			/// </summary>
			public string TypeName { get { return EcrType + '\t' + Country; } }
			public string ShortInfoString { get; private set; }
			public string FullInfoString { get; private set; }
			/// <summary>
			/// Loads the info table on first use. Its name is the GetDevInfoHead capability, and
			/// "InfoHead" is used when that yields InvalidInputZeroData. On the first call
			/// TableInfo is still null, so the capability lookup cannot recurse into this method.
			/// If the table is not open, the raw reply is used with NotSupportedEcrType.
			/// </summary>
			public eGRetVal GetDeviceInfo(string infoHeader, bool addUnknown, out string infoData)
			{
				eGRetVal result;
				if (TableInfo == null)
				{
					TableInfo = BaseClass.CreateTableInfo();
					result = TableInfo.LoadTable(GetInfoStrTableName(), this);
					if (result == eGRetVal.InvalidInputZeroData) // Try default
						result = TableInfo.LoadTable("InfoHead", this);
					if (result != eGRetVal.AllOk)
					{
						infoData = null;
						return result;
					}
				}
				string data;
				if (TableInfo.IsOpen)
					result = CHeaderDataList.GetHeaderFromTableInfo(null, TableInfo, out data);
				else
				{
					result = eGRetVal.NotSupportedEcrType;
					data = FullInfoString;
				}

				// With a header, the raw reply is mapped onto the table's columns, and synthetic
				// fields for fiscal type, names and type are added. Without one, only the
				// user-facing header list is returned.
				if (infoHeader != null)
				{ // Simple base class
					CHeaderDataList infoList = new CHeaderDataList(BaseClass.m_HeaderData);
					infoList.OpenTable(TableInfo, null);
					result = infoList.SetUserHeader(infoHeader, BaseClass.GetMaxRecorClass);
					infoList.SetDataWithHeader(data, FullInfoString, null);
					infoList.SetData("fiscal_type", IsFiscal ? "fiscal" : "non fiscal");
					infoList.SetData("fiscal", IsFiscal ? "1" : "0");

					string ecrName = GetEcrName();
					infoList.SetData("dev_name", ecrName);
					infoList.SetData("ecr_name", ecrName);
					infoList.SetData("ecr_type", EcrType);
					infoData = infoList.GetDataForUser(null);
				}
				else
					BaseClass.m_HeaderData.ConvertHeaderForUser(data, out infoData);
				return result;
			} // GetDeviceInfo

			public IVersionInfo FirmwareVersion { get; private set; }
			public IVersionInfo ProtocolVersion { get; private set; }
			public bool IsFiscal { get; private set; }
			public string SerialNumber { get; private set; }

			public string GetInfoStrTableName()
			{
				string s;
				GetValue("GetDevInfoHead", out s);
				return s;
			}

			/// <summary>
			/// The key selects the capability set: "Ver_", the first version component, then "_F"
			/// or "_NF".
			/// </summary>
			public string GetVersionLoadStr()
			{
				string s = "Ver_" + ProtocolVersion.ToString(1);
				if (IsFiscal)
					s = s + "_F";
				else
					s = s + "_NF";
				return s;
			}
			/// <summary>
			/// Used in error messages: the full protocol version followed by "F" or "NF".
			/// </summary>
			public string GetVersionStr()
			{
				string s = "Ver: " + ProtocolVersion;
				if (IsFiscal)
					s = s + "F";
				else
					s = s + "NF";
				return s;
			}

			/// <summary>
			/// Copies capability values whose key starts with identStr, without the prefix, into
			/// valuesList. It returns how many were accepted; with rewrite false, existing entries
			/// are not counted.
			/// </summary>
			public int SetValues(string identStr, CE50AppProtocol.IInitValuesList valuesList, bool rewrite)
			{
				if (string.IsNullOrEmpty(identStr) || (valuesList == null) || (CashRegCap == null))
					return 0;

				int retVal = 0;
				foreach (KeyValuePair<string, string> it in CashRegCap)
				{
					if (string.IsNullOrEmpty(it.Key) || string.IsNullOrEmpty(it.Value))
						continue;
					if (it.Key.StartsWith(identStr))
					{
						if (valuesList.SetValue(it.Key.Substring(identStr.Length), it.Value, rewrite))
							retVal++;
					}
				}
				return retVal;
			} // SetValues

			#region ICapabilities
			/// <summary>
			/// Capabilities are checked first, and any result other than UnknownVariable is final.
			/// After that, the name is looked up as a field of the open info table, and an empty
			/// value still counts as unknown.
			/// </summary>
			public eGRetVal GetValue(string capabilityName, out string capabilityValue)
			{
				eGRetVal result;
				if (CashRegCap != null)
				{
					result = ((ICapabilities)CashRegCap).GetValue(capabilityName, out capabilityValue);
					if (result != eGRetVal.UnknownVariable)
						return result; // Je to známá proměnná, vracíme hodnotu.
				}
				if ((TableInfo == null) || (!TableInfo.IsOpen))
				{
					capabilityValue = null;
					return eGRetVal.UnknownVariable;
				}

				result = GetDeviceInfo(capabilityName, false, out capabilityValue);
				if (string.IsNullOrEmpty(capabilityValue) || (result != eGRetVal.AllOk))
					return eGRetVal.UnknownVariable; // Je to známá proměnná, vracíme-li null string!!! - používá se to na zabezpečená pole.
				return eGRetVal.AllOk;
			} // GetValue

			/// <summary>
			/// A value that exists but is not a decimal integer is reported as UnknownVariable.
			/// </summary>
			public eGRetVal GetValue(string capabilityName, out int capabilityValue)
			{
				capabilityValue = 0;
				eGRetVal eTp = GetValue(capabilityName, out string txtVal);
				if (eTp != eGRetVal.AllOk)
					return eTp;
				try
				{
					capabilityValue = int.Parse(txtVal);
					return eTp;
				}
				catch { }
				return eGRetVal.UnknownVariable; // Je to známá proměnná, ale nelze číst jako číselnou hodnotu.
			} // GetValue 
			#endregion
		}

		#endregion
		#region Local classes and types

		/// <summary>
		/// Receives the "$" defaults from E50DeviceInfo.SetValues.
		/// </summary>
		protected interface IInitValuesList
		{
			bool SetValue(string key, string value, bool rewrite);
		}

		/// <summary>
		/// Caches the open table's maximum record id in Value and named table counts in recCounts.
		/// Names are upper-cased, and the values resolve "$" references in configuration
		/// expressions.
		/// </summary>
		[DebuggerDisplay("CGetMaxRecord: Value = {Value}")]
		internal class CGetMaxRecord : IGetValueByType, IGetSingleValue, IInitValuesList
		{
			private CE50AppProtocol RootClass { get; set; }
			public CGetMaxRecord(CE50AppProtocol rootClass)
			{
				RootClass = rootClass;
			}
			public void ClearMaxId()
			{
				Value = null;
			}
			public void ClearAll()
			{
				ClearMaxId();
				if (recCounts != null)
					recCounts.Clear();
			}
			public int? Value { get; private set; }

			/// <summary>
			/// Only positive counts are cached. When a table is open, the count is also stored
			/// under that table's wire name.
			/// </summary>
			public virtual int GetValue()
			{
				if (Value != null) return (int)Value;
				int recCount = RootClass.GetMaxRecorID();
				if (recCount > 0)
				{
					Value = recCount;
					if (recCounts != null)
					{
						string sKey = RootClass.CurrentTable;
						if (!string.IsNullOrEmpty(sKey))
							SetValue(sKey, recCount, true);
					}
				}
				return recCount;
			}

			/// <summary>
			/// Names that fail CTextConvert.IsAlphaUpStr give 0. A name is looked up in the cache
			/// first. On a miss, GETCOUNT is sent through GetRecordCountExt and the result cached.
			/// If that fails, the "&lt;NAME&gt;_DEF" default seeded from "$" capabilities is used,
			/// and 0 when none exists.
			/// </summary>
			public int GetValue(string valueName)
			{
				if (recCounts == null)
					throw new InvalidOperationException();
				if (string.IsNullOrEmpty(valueName))
					return 0;
				valueName = valueName.ToUpper();
				if (!CTextConvert.IsAlphaUpStr(valueName, false))
					return 0;

				if (recCounts.ContainsKey(valueName))
					return (int)recCounts[valueName];
				else
				{
					int rCount;
					eGRetVal result = RootClass.GetRecordCountExt(valueName, out rCount);
					if (result == eGRetVal.AllOk)
					{
						SetValue(valueName, rCount, true);
						return rCount;
					}
					valueName = valueName + "_DEF";
					if (recCounts.ContainsKey(valueName))
					{
						return (int)recCounts[valueName];
					}
				}
				return 0;
			}

			/// <summary>
			/// Returns false, without changing anything, for an empty key or an existing key when
			/// rewrite is false.
			/// </summary>
			public bool SetValue(string key, int value, bool rewrite)
			{
				if (string.IsNullOrEmpty(key))
					return false;
				key = key.ToUpper();
				if (!recCounts.ContainsKey(key))
				{
					recCounts.Add(key, value);
				}
				else if (rewrite)
					recCounts[key] = value;
				else
					return false;
				return true;
			}

			/// <summary>
			/// Each access builds a new view that shares this cache but whose GetValue() returns
			/// -1. GetMaxRecorID uses it so that evaluating Record_ID Max cannot call back into
			/// itself.
			/// </summary>
			internal IGetValueByType NoDefault { get { return new CGetMaxRecordRestrict(this); } }
			private class CGetMaxRecordRestrict : CGetMaxRecord
			{
				public CGetMaxRecordRestrict(CGetMaxRecord root) : base(root.RootClass)
				{
					recCounts = root.recCounts;
				}
				public override int GetValue()
				{
					return -1;
				}
			}
			/// <summary>
			/// Text that is not a decimal integer is refused, so the value is not stored.
			/// </summary>
			public bool SetValue(string key, string value, bool rewrite)
			{
				try
				{
					return SetValue(key, int.Parse(value), rewrite);
				}
				catch
				{
					return false;
				}
			}
			Dictionary<string, int> recCounts = new Dictionary<string, int>(63);
		}

		/// <summary>
		/// The inline comments show the reset values, which only Clear applies; the constructor
		/// calls it so that GetCount starts at -2 and not 0. GetCount is the device record count,
		/// -2 until fetched. MinID..MaxID is the filtered range, and CurrentID is the last index
		/// read.
		/// </summary>
		[DebuggerDisplay("Filter: Active = {IsSet}, ReadedCount = {GetCount}, Min = {MinID}, Max = {MaxID}, Position = {CurrentID}")]
		protected struct SFilterIndex
		{
			public bool IsSet; // false
			public int GetCount; // = -2;
			public uint MinID; // = 0;
			public uint MaxID; // = 0;
			public uint CurrentID; // = 0;

			public void Clear()
			{
				CurrentID = 0;
				GetCount = -2;
				IsSet = false;
				MinID = 0;
				MaxID = 0;
			}
		}
		#endregion

		#region local_members
		protected const string s_ConnectString = "CONNECT";
		protected const string s_DisconnectString = "DISCONNECT";

		/// <summary>
		/// The timeout passed to the link for each reply. Operations raise it temporarily, and the
		/// value they set is clamped to 1000 when below 100.
		/// </summary>
		protected int m_CurrentApplicationPacketTimeOut = 1000;
		protected int m_ConnectPacketTimeOut = 1000;
		/// <summary>
		/// Set by SetRecord and ClearRecords; it makes reads call FlushRecords first.
		/// </summary>
		protected bool m_bChangedTable = false;
		/// <summary>
		/// Delayed clears. Entry i stands for record i+1, and null means nothing is pending.
		/// </summary>
		protected bool[] m_RecordsToClear = null;
		/// <summary>
		/// Upper-cased list that must contain the "&lt;version&gt;F" or "&lt;version&gt;NF" tag of
		/// a connecting device; null disables the check.
		/// </summary>
		protected string m_LimitProtocolVersion = null;
		protected readonly string m_EcrTypeName;
		private CGetMaxRecord GetMaxRecorClass { get; set; }

		/// <summary>
		/// Fiscal info table definition, loaded on the first fiscal info request.
		/// </summary>
		protected CTableInfo m_ReceiptTableInfo = null;
		/// <summary>
		/// Cached parsed fiscal info reply; cleared by every receipt operation.
		/// </summary>
		protected CHeaderDataList m_FiscalInfoData = null; // supports simple "raw" fiscal status table
		protected SFilterIndex m_FilterSettings;

		protected IRawTxtJrnFile m_RawDataFile = null;
		/// <summary>
		/// Copied from the open table's SplitMode property; 0 or 3, and reset to 0 on close.
		/// </summary>
		protected int m_SplitMode = 0;
		protected string m_ReceiptMode = null;
		protected string m_ReceiptType = null;

		/// <summary>
		/// Prefix of device-info names answered through GetFiscalInfoValue.
		/// </summary>
		protected const string s_FiscalInfoStartStr = "fiscalinfo\\";
		#endregion
	}
}
