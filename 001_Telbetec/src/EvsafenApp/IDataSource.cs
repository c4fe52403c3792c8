/*
 * Defines the contracts for exchanging table data. IDataTableCore opens and closes a named table
 * and sets or reads its separators, reporting the outcome as eSeparatorsError. IDataSource reads a
 * header, a count, successive index and data lines and ids to clear, while IDataDestination writes
 * the same shapes. IDataTable combines both, and SetDataMode picks the direction. Because the two
 * GetHeader signatures are identical, one method can serve both parents.
 */
using System;

namespace Telbetec.EvsafenApp
{
	public enum eSeparatorType
	{
		ItemSeparator,
		LineSeparator,
		StringSeparator,
		DecimalSeparator,
		ThousandSeparator
	}

	public enum eSeparatorsError
	{
		OK,
		ReadOnly,
		CharacterOnly,
		NotSupported
	}

	public interface IDataTableCore
	{
		bool OpenTable(string f_TableName);

		bool CloseTable();

		eSeparatorsError SetSeparator(eSeparatorType f_SeparatorType, string f_NewSeparator);

		eSeparatorsError GetSeparator(eSeparatorType f_SeparatorType, out string f_Separator);
	}

	public interface IDataSource : IDataTableCore, IDisposable
	{
		bool GetHeader(out string f_Header);
		bool GetDataCount(out int f_DataCount);
		
		bool GetDataLine(out string f_RecordIndex, out string f_RecordData);

		bool GetIdToClearList(out string f_IdsToClear);
		
	}

	public interface IDataDestination : IDataTableCore, IDisposable
	{
		bool GetHeader(out string f_Header);

		bool SetHeader(string f_Header);

		void SetDataCount(int f_DataCount);

		bool SetDataLine(string f_RecordIndex, string f_RecordData);
	}

	public interface IDataTable : IDataSource, IDataDestination
	{
		bool SetDataMode(bool f_IsSource);
	}
}
