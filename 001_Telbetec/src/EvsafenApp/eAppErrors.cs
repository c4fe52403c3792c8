/*
 * Lists the application's result codes and declares SetErrorCode, a callback that receives one
 * code together with additional text; AllOk is the first member, so it has value zero.
 */
namespace Telbetec.EvsafenApp
{
	internal delegate void SetErrorCode(eAppErrors f_ErrorCode, string f_AddText);

	internal enum eAppErrors
	{
		AllOk,
		IncorrectSettingsFile,
		MisingDataIO_Type,
		MissingDataSource,
		MissingDataDestination,
		DuplicateCmdLineParams,
		MissingCmdLineParams,
		UnknownCmdLineParam,
		IncorrectCmdLineParams,
		IncorrectHeader,
		IncorrectHeaderIgnored,
		DataFileOpeningError,
		DataFileWritingError,
		HeaderFileOpeningError,
		DataFileDataError,
		ReadOnlyData,
		WriteOnlyData,
		CoruptedData,
		TableNotSupported,
		ErrorOpeningTable,
		CommandNotSupported
	}
}
