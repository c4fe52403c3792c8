/*
 * Declares the COM-visible dual interface through which a client drives a cash register. It
 * initialises with a country code, enumerates registers by position, selects one by its
 * eCashRegisterUID, sets configuration values, connects, and reads and writes tables as a header
 * plus indexed records. Most members report status as eGRetVal, which GetErrorLevel, GetErrorType
 * and GetErrorText classify or describe. Further groups cover reports, graphic logos, setting the
 * clock and building receipts, with IsTableSupported and the Support queries checking
 * availability.
 */
using System;
using System.Runtime.InteropServices;

namespace Telbetec.RalriNex
{
	/// <summary>
	/// iCommlib - Interface to access Cash Register Communication library 
	/// </summary>
	[Guid("3FB2F51F-4891-3679-9F65-54EA3D9EAE57")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICommLib : IDisposable
	{
		eGRetVal Initialize(string f_CntrCode);
		int GetCashRegisterCount();
		/// <summary>
		/// Pairs with GetCashRegisterCount; the UID it returns is the value that
		/// SetActiveCashRegister takes.
		/// </summary>
		eGRetVal GetCashRegisterName(int f_Position, out eCashRegisterUID f_UniqueID, out string f_Name);
		eGRetVal SetActiveCashRegister(eCashRegisterUID f_UniqueID);
		eGRetVal GetConfigValue(string f_Name, out string f_Value);
		eGRetVal ResetConfigValues();
		eGRetVal SetConfigValue(string f_Name, string f_Value);

		eGRetVal Connect(string f_Name, string f_Password);
		eGRetVal Disconnect();
		eGRetVal Abort();
		eGRetVal ReceiveDeviceInfo(string f_Header, out string f_ReceivedData);
		eGRetVal GetDeviceInfo(string f_PropertyName, out string f_PropertyValue);

		bool IsTableSupported(string f_TableName);
		eGRetVal OpenTable(string f_TableName);
		eGRetVal SetTableParam(string f_Name, string f_Value);
		eGRetVal CloseTable();
		eGRetVal FlushRecords();
		eGRetVal ClearTable(string f_TableName);
		eGRetVal GetTableInfo(string f_PropertyName, out string f_PropertyValue);

		eGRetVal GetHeader(out string f_Header);
		eGRetVal SetHeader(string f_Header);
		eGRetVal ClearRecords(string f_LowerRecordIndex, string f_UpperRecordIndex, eClearRecord f_DeleteMode);
		int GetRecordCount();
		eGRetVal SetFilter(string f_LowerIndex, string f_UpperIndex, bool f_NonZeroSale);
		eGRetVal GetFirstRecord(out string f_RecordIndex, out string f_RecordData);
		eGRetVal GetNextRecord(out string f_RecordIndex, out string f_RecordData);
		eGRetVal GetRecord(string f_RecordIndex, out string f_RecordData);
		eGRetVal SetRecord(string f_RecordIndex, string f_RecordData);

		/// <summary>
		/// These take only a status code, with signatures matching SCErrorList.GetErrorLevel and
		/// GetErrorType.
		/// </summary>
		eErrLevel GetErrorLevel(eGRetVal f_ErrorCode);
		eErrTypes GetErrorType(eGRetVal f_ErrorCode);
		eGRetVal GetErrorText(eGRetVal f_ErrorCode, out string f_ErrorText);

		eGRetVal MakeReport(string f_ReportName, string f_Mode, string f_RangeMin, string f_RangeMax);
		bool SupportReport(string f_ReportName, string f_Mode, string f_RangeMin, string f_RangeMax);

		eGRetVal ReceiveGrLogo(string f_LogoType, string f_FileName);
		eGRetVal SendGrLogo(string f_LogoType, string f_FileName);

		eGRetVal SetDateTime();

		bool SupportFunction(string f_FnctName);

		eGRetVal OpenReceipt(String f_ReceiptMode, String f_ReceiptType);
		eGRetVal GetReceiptHeader(String f_Command, out String f_Header);
		eGRetVal ReceiptCommand(String f_Command, String f_Parameters);
		eGRetVal CloseReceipt();

	}

	/// <summary>
	/// iCommlib - Interface to access Cash Register Communication library with R/W function for RX and TX
	/// </summary>
	internal interface ICommLib2 : ICommLib
	{
		/// <summary>
		/// Unlike the public, COM-visible ICommLib, this interface is internal, so its raw command
		/// calls are reachable only inside this assembly and the Tests assembly named in
		/// InternalsVisibleTo.
		/// </summary>
		eGRetVal ReceiveInfo(string f_Command, string f_Header, out string f_Data);
		eGRetVal SendCommand(string f_Command, string f_Header, string f_Data);

	}
}
