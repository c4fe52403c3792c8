/*
 * Provides file-backed data tables that a communication layer reads records from or writes records
 * to, with the class chosen by a format keyword in a static factory. The shared abstract base
 * holds the file name, encoding, separators and an output writer that is opened on the first
 * write, and it sends error reports through a callback delegate, shortening or summarizing long
 * text first. A second base adds reading: a header check, a pass that counts data lines and
 * collects their leading ids, and a reader opened on the first data-line request. The CSV and EDF
 * classes read and write separator-joined lines with an id column, while the XML, raw and null
 * classes expose only a destination interface, and the null one discards everything. Callers set a
 * file name and, where available, a data mode before opening a table; header and line calls come
 * after that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using Telbetec.Utils;
using Telbetec.RalriNex;


namespace Telbetec.EvsafenApp
{
    /// <summary>
    /// Abstract class for files used for communication with MoneyNet
    /// <para>Derived classes implement Telbetec.RalriNex interface IDataTableCore: CNulDataFile, CEDFdataFile, CCSVdataFile, CXMLdataFile, CRawDataFile</para>
    /// <para>For communication with POS for base class GetDefaultExtension and GetInterfaces are used</para>
    /// </summary>
    [DebuggerDisplay("AbstractFile: ({Mode}): {m_FileName}")]
    internal abstract class CDataTableFileReceive
    {
        #region Constants

        /// <summary>
        /// Set by the constructors and by SetDataMode. In Read mode a header failure is an error
        /// and the header read is followed by the line-count pass; in other modes a missing input
        /// file is accepted.
        /// </summary>
        public enum eFileMode
        {
            /// <summary>
            /// No data mode set
            /// </summary>
            None,
            /// <summary>
            /// Data file (read mode)
            /// </summary>
            Read,
            /// <summary>
            /// Data file (write mode)
            /// </summary>
            Write,
        }


        /// <summary>
        /// SetLastError(eFileReadError, int) turns the member name into the error text, so renaming
        /// a member changes the reported message.
        /// </summary>
        protected enum eFileReadError
        {
            NoError,
            MissingHeader,
            WrongHeader,
            EmptyLine,
            IncorrectData,
        }

        #endregion Constants

        #region Common variables

        /// <summary>
        /// Data file name
        /// </summary>
        protected string m_FileName;

        /// <summary>
        /// Delegate function, it is used to report communication errors
        /// </summary>
        protected SetErrorCode m_SetError;

        /// <summary>
        /// Opened by the first WriteLine call and set back to null by CloseOutputFile. While it is
        /// null, the next write recreates the target file from scratch.
        /// </summary>
        protected System.IO.StreamWriter m_WriteFile;
        /// <summary>
        /// Splits the index from the data when reading and joins them when writing. It is searched
        /// with IndexOf as a string, and SetSeparator keeps it to exactly one character, which the
        /// Remove call in GetDataLine relies on.
        /// </summary>
        protected string m_ItemSeparator = "\t";
        /// <summary>
        /// Copied into the writer's NewLine only when the output file is opened, so changing it
        /// later does not affect a writer that is already open.
        /// </summary>
        protected string m_LineSeparator = "\r\n";
        protected string m_DecimalSeparator = ".";
        /// <summary>
        /// When true, every data line must start with a non-empty index followed by the item
        /// separator: reading rejects lines without one, writing puts the index in front, and the
        /// CSV header gets a leading RECORD_ID column.
        /// </summary>
        protected bool m_bTestAddInputIndexes = true;
        /// <summary>
        /// When not null, TestHeader also accepts a header whose first column is wrapped in this
        /// string.
        /// </summary>
        protected string m_StringSeparator;
        /// <summary>
        /// Null means the header has not been read yet, so GetHeader and GetDataCount call
        /// ReceiveHeader while it stays null. An empty string marks a header that was skipped
        /// because headers are disabled.
        /// </summary>
        protected string m_CurrentHeader;
        /// <summary>
        /// When null, writers are created with the StreamWriter default encoding, which is UTF-8
        /// without a byte order mark.
        /// </summary>
        protected System.Text.Encoding m_Encoding;
        /// <summary>
        /// Set through the "disable_header" config value. When true, no header line is expected on
        /// read and none is written.
        /// </summary>
        protected bool m_bDisableHeader;

        #endregion Common variables

        #region Service methods

        /// <summary>
        /// The callback may be null; every SetLastError overload then drops the error without
        /// reporting it.
        /// </summary>
        protected CDataTableFileReceive(SetErrorCode f_SetError)
        {
            m_SetError = f_SetError;
        }

        /// <summary>
        /// SetFileName uses this to replace a trailing asterisk in a file name; it may return null,
        /// as the null class does.
        /// </summary>
        public abstract string GetDefaultExtension();
        /// <summary>
        /// Each subclass returns itself for the roles it serves and null for the others, so callers
        /// must check each out value.
        /// </summary>
        public abstract void GetInterfaces(out IDataTable f_DataTableI, out IDataSource f_DataSrcI, out IDataDestination f_DataDstI);

        public System.Text.Encoding FileEncoding
        {
            get
            {
                return m_Encoding;
            }
        }

        /// <summary>
        /// Create file class by file mode
        /// <para>edf</para>
        /// <para>csv</para>
        /// <para>csv_h</para>
        /// <para>xml</para>
        /// <para>raw</para>
        /// <para>nul, null</para>
        /// </summary>
        public static CDataTableFileReceive CreateFileClass(string f_FileMode, SetErrorCode f_SetError, string f_Encoding, ICommLib f_EcrClass)
        {
            // The keyword must not be null. Matching ignores case through ToLower, and an unknown
            // keyword returns null, so callers must check the result before using it.
            switch (f_FileMode.ToLower())
            {
                case "edf":
                    return new CEDFdataFile(f_SetError, f_Encoding, f_EcrClass);
                // "csv" and "csv_h" create the same class; any difference between them has to come
                // from later configuration.
                case "csv":
                case "csv_h":
                    return new CCSVdataFile(f_SetError, f_EcrClass);
                case "xml":
                    return new CXMLdataFile(f_SetError, f_EcrClass);
                // Only the raw and EDF classes receive the encoding name; the CSV and XML classes
                // leave m_Encoding null until SetFileEncoding is called.
                case "raw": // for receive
                    return new CRawDataFile(f_SetError, f_Encoding);
                case "nul":
                case "null": // for exit
                    return new CNulDataFile(f_SetError);

                default:
                    return null;
            }
        }

        public eFileMode Mode { get; protected set; }

        /// <summary>
        /// Closes any open output first, so the next write creates the new file instead of
        /// continuing the old one. A trailing asterisk becomes the default extension: "data.*" on
        /// the CSV class becomes "data.csv", and "out*" on the null class becomes "out", because
        /// appending a null string adds nothing.
        /// </summary>
        internal virtual bool SetFileName(string f_FileName)
        {
            CloseOutputFile();
            m_FileName = f_FileName;
            // A null name returns false, but the output has already been closed and m_FileName is
            // now null.
            if (m_FileName == null)
            {
                return false;
            }

            if (f_FileName.EndsWith("*"))
            {
                m_FileName = f_FileName.Substring(0, f_FileName.Length - 1) + GetDefaultExtension();
            }
            return true;
        }

        /// <summary>
        /// Handles only the two keys below and returns false for any other key or an empty key, so
        /// an override can try its own keys first and then fall back to this one.
        /// </summary>
        public virtual bool SetConfigValue(string f_Variable, string f_Value)
        {
            if (string.IsNullOrEmpty(f_Variable))
            {
                return false;
            }

            switch (f_Variable)
            {
                case "disable_header":
                    m_bDisableHeader = CIOConvNumTxt.IsTrue(f_Value);
                    return true;
                case "test_add_index":
                    m_bTestAddInputIndexes = CIOConvNumTxt.IsTrue(f_Value);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes an existing file and then creates a new one in overwrite mode. Any exception,
        /// such as a bad path or a locked file, is swallowed and reported as null, so callers only
        /// see the failure through the return value.
        /// </summary>
        protected virtual System.IO.StreamWriter OpenOutputFile(string f_FileName)
        {
            try
            {
                if (System.IO.File.Exists(f_FileName))
                {
                    System.IO.File.Delete(f_FileName);
                }

                System.IO.StreamWriter wFile;
                if (m_Encoding != null)
                {
                    wFile = new System.IO.StreamWriter(f_FileName, false, m_Encoding);    // OVERWRITTE MODE !!!
                }
                else
                {
                    wFile = new System.IO.StreamWriter(f_FileName);    // OVERWRITTE MODE !!!
                }
                wFile.BaseStream.Position = 0;
                // The line separator is fixed here for the whole lifetime of this writer.
                wFile.NewLine = m_LineSeparator;
                return wFile;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null line returns false before any file is touched. On the first non-null line the
        /// output file is created; an open failure or a write exception returns false instead of
        /// throwing.
        /// </summary>
        protected virtual bool WriteLine(string f_Line)
        {
            if (f_Line == null)
            {
                return false;
            }

            try
            {
                if (m_WriteFile == null)
                {
                    m_WriteFile = OpenOutputFile(m_FileName);
                    if (m_WriteFile == null)
                    {
                        return false;
                    }
                }
                m_WriteFile.WriteLine(f_Line);
                return true;
            }
            catch
            {
                return false;
            }
        }

        protected virtual void FlushDataFile()
        {
            if (m_WriteFile != null)
            {
                m_WriteFile.Flush();
            }
        }

        /// <summary>
        /// Returns false when no writer is open. It flushes before closing so that lines written
        /// since the last periodic flush reach the file.
        /// </summary>
        protected virtual bool CloseOutputFile()
        {
            if (m_WriteFile == null)
            {
                return false;
            }
            m_WriteFile.Flush();
            m_WriteFile.Close();
            m_WriteFile.Dispose();
            m_WriteFile = null;
            return true;
        }

        public virtual void Dispose()
        {
            CloseOutputFile();
        }

        /// <summary>
        /// Item and decimal separators must be exactly one character long, and a null value for
        /// them throws when Length is read. The line separator accepts any value and only affects
        /// writers opened afterwards. The string separator is checked for length only.
        /// </summary>
        public virtual eSeparatorsError SetSeparator(eSeparatorType f_SeparatorType, string f_NewSeparator)
        {
            switch (f_SeparatorType)
            {
                case eSeparatorType.StringSeparator:
                    if (f_NewSeparator == null)
                    {
                        return eSeparatorsError.OK;
                    }

                    if (f_NewSeparator.Length > 1)
                    {
                        return eSeparatorsError.CharacterOnly;
                    }
                    return eSeparatorsError.OK;

                // A multi-character value such as ",," is rejected with CharacterOnly and the
                // current separator is left unchanged.
                case eSeparatorType.DecimalSeparator:
                    if (f_NewSeparator.Length != 1)
                    {
                        return eSeparatorsError.CharacterOnly;
                    }
                    m_DecimalSeparator = f_NewSeparator;
                    return eSeparatorsError.OK;

                case eSeparatorType.ItemSeparator:
                    if (f_NewSeparator.Length != 1)
                    {
                        return eSeparatorsError.CharacterOnly;
                    }
                    m_ItemSeparator = f_NewSeparator;
                    return eSeparatorsError.OK;

                case eSeparatorType.LineSeparator:
                    m_LineSeparator = f_NewSeparator;
                    return eSeparatorsError.OK;

                case eSeparatorType.ThousandSeparator:
                // Thousand separators are not supported by the base class; only the EDF class
                // reports one.
                default:
                    return eSeparatorsError.NotSupported;
            }
        }

        public virtual void SetFileEncoding(System.Text.Encoding f_Encoding)
        {
            m_Encoding = f_Encoding;
        }

        public virtual eSeparatorsError GetSeparator(eSeparatorType f_SeparatorType, out string f_Separator)
        {
            switch (f_SeparatorType)
            {
                case eSeparatorType.StringSeparator:
                    f_Separator = m_StringSeparator;
                    return eSeparatorsError.OK;

                case eSeparatorType.DecimalSeparator:
                    f_Separator = m_DecimalSeparator;
                    return eSeparatorsError.OK;

                case eSeparatorType.ItemSeparator:
                    f_Separator = m_ItemSeparator.ToString();
                    return eSeparatorsError.OK;

                case eSeparatorType.LineSeparator:
                    f_Separator = m_LineSeparator;
                    return eSeparatorsError.OK;

                case eSeparatorType.ThousandSeparator:
                default:
                    f_Separator = null;
                    return eSeparatorsError.NotSupported;
            }
        }

        #region Set MoneyNet error

        /// <summary>
        /// Adjusts the text before passing it to the callback. Binary text becomes a size note, for
        /// example "Binary data (40 B)". Text longer than 250 characters is cut: a 300-character
        /// line is reported as its first 250 characters plus "...". Anything else is passed
        /// unchanged.
        /// </summary>
        protected virtual void SetLastError(eAppErrors f_ErrorCode, string f_AddText)
        {
            if (m_SetError != null)
            {
                if (f_AddText == null)
                {
                    m_SetError(f_ErrorCode, null);
                    return;
                }

                if (CUtil.IsTextBinary(f_AddText))
                {
                    m_SetError(f_ErrorCode, "Binary data (" + f_AddText.Length + " B)");
                    return;
                }

                if (f_AddText.Length > 250)
                {
                    m_SetError(f_ErrorCode, f_AddText.Substring(0, 250) + "...");
                    return;
                }

                m_SetError(f_ErrorCode, f_AddText);
            }
        }

        protected virtual void SetLastError(eAppErrors f_ErrorCode)
        {
            if (m_SetError != null)
            {
                m_SetError(f_ErrorCode, null);
            }
        }

        /// <summary>
        /// Reports the error name and line number under DataFileDataError; an empty third line, for
        /// example, is reported as "EmptyLine (3)".
        /// </summary>
        protected virtual void SetLastError(eFileReadError f_FileError, int f_LineNumber)
        {
            SetLastError(eAppErrors.DataFileDataError, f_FileError.ToString() + " (" + f_LineNumber.ToString() + ")");
        }

        #endregion Set MoneyNet error

        #endregion Service methods
    }


    /// <summary>
    /// Abstract file implementation for receiving and sending data
    /// </summary>
    [DebuggerDisplay("StandardFile: ({Mode}): {m_FileName}")]
    internal abstract class CDataTableFileReceiveSend : CDataTableFileReceive
    {
        #region Common variables

        /// <summary>
        /// Reader used by GetDataLine. It is opened on the first line request after OpenTable and
        /// closed by CloseInputFile, which SetFileName, CloseTable and Dispose all call.
        /// </summary>
        protected CDataFile m_ReadDataFile;

        /// <summary>
        /// Number of data lines after the header, counted by AnalyzeDataToSend and returned by
        /// GetDataCount.
        /// </summary>
        protected int m_LinesCount;
        /// <summary>
        /// Record ids of the data lines, joined with the item separator. Lines "A1\tx" and "B2\ty"
        /// give "A1\tB2". It stays null when no line is read or when index testing is off.
        /// </summary>
        protected string m_ItemsIdList;

        #endregion Common variables

        #region Service methods

        protected CDataTableFileReceiveSend(SetErrorCode f_SetError) : base(f_SetError)
        {
            Mode = eFileMode.None;
        }

        /// <summary>
        /// The input is closed before the base closes the output and stores the new name, so
        /// neither file stays open under the old name.
        /// </summary>
        internal override bool SetFileName(string f_FileName)
        {
            CloseInputFile();
            return base.SetFileName(f_FileName);
        }

        /// <summary>
        /// Returns null for any result other than AllOk, so callers treat null as "cannot open".
        /// </summary>
        protected virtual CDataFile OpenInputFile(string f_FileName)
        {
            CDataFile dataFile = new CDataFile();
            if (dataFile.OpenFile(f_FileName, m_Encoding) != eGRetVal.AllOk)
            {
                return null;
            }
            return dataFile;
        }

        /// <summary>
        /// Continues from wherever the caller left the reader, which after ReceiveHeader is just
        /// past the header. A header followed by three lines gives a count of 3. The first empty
        /// line, or a line without a non-empty index, stops the pass with an error naming that
        /// line's number. Once the file is known to be non-null it is closed on every path.
        /// </summary>
        protected virtual bool AnalyzeDataToSend(CDataFile f_DataFile)
        {
            m_LinesCount = 0;
            m_ItemsIdList = null;
            if (f_DataFile == null)
            {
                return false;
            }

            // read data
            string csv_Line;
            while (f_DataFile.ReadLine(out csv_Line))
            {
                m_LinesCount++;
                if (csv_Line.Length == 0)
                {
                    SetLastError(eFileReadError.EmptyLine, m_LinesCount);
                    f_DataFile.Close();
                    return false;
                }
                if (m_bTestAddInputIndexes)
                {
                    int CsvSepPos = csv_Line.IndexOf(m_ItemSeparator);
                    // A value below 1 covers both a missing separator (-1) and a separator at
                    // position 0, which would mean an empty id.
                    if (CsvSepPos < 1)
                    {
                        SetLastError(eFileReadError.IncorrectData, m_LinesCount);
                        f_DataFile.Close();
                        return false;
                    }
                    if (m_ItemsIdList == null)
                    {
                        m_ItemsIdList = csv_Line.Substring(0, CsvSepPos);
                    }
                    else
                    {
                        m_ItemsIdList = m_ItemsIdList + m_ItemSeparator + csv_Line.Substring(0, CsvSepPos);
                    }
                }
            }
            f_DataFile.Close();
            return true;
        }

        protected virtual bool CloseInputFile()
        {
            if (m_ReadDataFile == null)
            {
                return false;
            }
            m_ReadDataFile.Close();
            m_ReadDataFile.Dispose();
            m_ReadDataFile = null;
            return true;
        }

        /// <summary>
        /// Must be called before any header or count call, because ReceiveHeader, GetDataCount and
        /// SetHeader all branch on Mode.
        /// </summary>
        public virtual bool SetDataMode(bool f_IsSource)
        {
            Mode = f_IsSource ? eFileMode.Read : eFileMode.Write;
            return true;
        }

        /// <summary>
        /// Closes the output through the base first, then the input reader.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            CloseInputFile();
        }

        #endregion Service methods
    }



    /// <summary>
    /// CSV instance of file class
    /// </summary>
    [DebuggerDisplay("CsvDataFile: ({Mode}): {m_FileName}")]
    internal class CCSVdataFile : CDataTableFileReceiveSend, IDataTable, IDataSource, IDataDestination, IDataTableCore
    {
        /// <summary>
        /// Required first column of a CSV header; TestHeader compares it without regard to case.
        /// </summary>
        private const string m_RecordID = "RECORD_ID";

        protected string m_TableName;
        /// <summary>
        /// On write, the header line that SetDataLine emits before the first record. On read,
        /// TestHeader stores the raw header line here.
        /// </summary>
        protected string m_FirstDataLine;
        /// <summary>
        /// Zero means no record has been handled since OpenTable. GetDataLine then opens the reader
        /// and skips the header, and SetDataLine writes the header first.
        /// </summary>
        protected int m_CurrentLine;

        #region Service methods

        internal CCSVdataFile(SetErrorCode f_SetError, ICommLib f_EcrClass) : base(f_SetError)
        {
            if (f_EcrClass != null)
            {
                // The base CSV format asks the communication object for "no_transformation" set to
                // "0"; the EDF constructor runs after this and changes it to "1".
                f_EcrClass.SetConfigValue("no_transformation", "0");
            }
        }

        /// <summary>
        /// Only stores the name and resets the line counter. The parsed header, the line count and
        /// any open reader are kept.
        /// </summary>
        public virtual bool OpenTable(string f_TableName)
        {
            m_TableName = f_TableName;
            m_CurrentLine = 0;
            return true;
        }

        public virtual bool CloseTable()
        {
            CloseInputFile();
            CloseOutputFile();
            return true;
        }

        public override string GetDefaultExtension()
        {
            return "csv";
        }

        /// <summary>
        /// Reads the header on the first call and caches it. When headers are disabled it returns
        /// false even though f_Header is set (to "" after a read). In Write mode with no existing
        /// file, the header stays null and the method returns true.
        /// </summary>
        public virtual bool GetHeader(out string f_Header)
        {
            f_Header = null;

            if (m_CurrentHeader == null)
            {
                if (!ReceiveHeader())
                {
                    return false;
                }
            }

            f_Header = m_CurrentHeader;
            if (m_bDisableHeader)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens its own reader, separate from m_ReadDataFile. A missing file is an error only in
        /// Read mode. A file with no lines returns true and leaves the header null. An empty first
        /// line fails in Read mode; in Write mode it is accepted only if nothing follows it.
        /// </summary>
        protected virtual bool ReceiveHeader()
        {
            CDataFile dFile = OpenInputFile(m_FileName);
            if (dFile == null)
            {
                if (Mode == eFileMode.Read)
                {
                    SetLastError(eAppErrors.DataFileOpeningError, m_FileName);
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Cleared before parsing, so a failed TestHeader leaves it null and the next GetHeader
            // or GetDataCount tries again.
            m_CurrentHeader = null;

            if (!m_bDisableHeader)
            {
                string csv_Line;
                if (!dFile.ReadLine(out csv_Line))
                {
                    dFile.Close();
                    return true;
                }

                if (string.IsNullOrEmpty(csv_Line))
                {
                    if (Mode == eFileMode.Read)
                    {
                        SetLastError(eAppErrors.IncorrectHeader);
                        dFile.Close();
                        return false;
                    }
                    else
                    {
                        bool bEmptyFile = !dFile.ReadLine(out csv_Line);
                        dFile.Close();
                        dFile.Dispose();
                        return bEmptyFile;
                    }
                }

                if (!TestHeader(csv_Line))
                {
                    dFile.Close();
                    return false;
                }
            }
            else
            {
                // An empty string marks the header as handled, so it is not read again while
                // headers are disabled.
                m_CurrentHeader = "";
            }

            if (Mode == eFileMode.Read)
            {
                // In Read mode the same reader continues into the counting pass, which also closes
                // it.
                return AnalyzeDataToSend(dFile);
            }
            dFile.Close();
            return true;
        }

        public override void GetInterfaces(out IDataTable f_DataTableI, out IDataSource f_DataSrcI, out IDataDestination f_DataDstI)
        {
            f_DataTableI = this;
            f_DataSrcI = this;
            f_DataDstI = this;
        }

        /// <summary>
        /// Checks that the first column is RECORD_ID, ignoring case, and keeps the rest as the
        /// header. With a tab separator, "record_id\tNAME\tPRICE" gives "NAME\tPRICE". If a string
        /// separator is set and the line starts with it, the id must be wrapped on both sides, as
        /// in "'RECORD_ID'\tNAME" when the string separator is a single quote.
        /// </summary>
        protected virtual bool TestHeader(string f_HeaderLine)
        {
            bool bQuoted = false;
            if (m_StringSeparator != null)
            {
                bQuoted = f_HeaderLine.StartsWith(m_StringSeparator);
            }

            string strRest = f_HeaderLine;
            if (bQuoted)
            {
                strRest = strRest.Substring(m_StringSeparator.Length);
            }

            string strRecordId = null;
            // A line shorter than RECORD_ID leaves this null, which fails the comparison below.
            if (strRest.Length >= m_RecordID.Length)
            {
                strRecordId = strRest.Substring(0, m_RecordID.Length).ToUpper();
            }
            bool Err = true;
            // Set to the raw line whether or not the check passes.
            m_FirstDataLine = f_HeaderLine;
            if (strRecordId == m_RecordID)
            {
                strRest = strRest.Substring(m_RecordID.Length);
                bool bSepOk = true;
                if (bQuoted)
                {
                    if (strRest.StartsWith(m_StringSeparator))
                    {
                        strRest = strRest.Substring(m_StringSeparator.Length);
                    }
                    else
                    {
                        bSepOk = false;
                    }
                }

                if (bSepOk && strRest.StartsWith(m_ItemSeparator))
                {
                    Err = false;
                    m_CurrentHeader = strRest.Substring(m_ItemSeparator.Length);
                }
            }

            if (!Err)
            {
                return true;
            }

            m_CurrentHeader = null;
            SetLastError(eAppErrors.IncorrectHeader, f_HeaderLine);
            return false;
        }

        /// <summary>
        /// Works only in Write mode. The header is stored even when it is empty, but then false is
        /// returned. With indexes enabled, "NAME\tPRICE" becomes the first line
        /// "RECORD_ID\tNAME\tPRICE".
        /// </summary>
        public virtual bool SetHeader(string f_Header)
        {
            if (Mode != eFileMode.Write)
            {
                return false;
            }

            m_CurrentHeader = f_Header;

            if (string.IsNullOrEmpty(f_Header))
            {
                return false;
            }

            m_FirstDataLine = "";
            if (m_bTestAddInputIndexes)
            {
                m_FirstDataLine += m_RecordID;
                m_FirstDataLine += m_ItemSeparator;
            }

            m_FirstDataLine += f_Header;
            return true;
        }

        /// <summary>
        /// Read mode only. The first call reads the header and counts the data lines; later calls
        /// return the stored count without reading the file again.
        /// </summary>
        public virtual bool GetDataCount(out int f_DataCount)
        {
            f_DataCount = 0;

            if (Mode != eFileMode.Read)
            {
                return false;
            }

            if (m_CurrentHeader == null)
            {
                if (!ReceiveHeader())
                {
                    return false;
                }
            }

            f_DataCount = m_LinesCount;
            return true;
        }

        public virtual void SetDataCount(int f_DataCount)
        {
        }

        /// <summary>
        /// On the first call after OpenTable it opens the reader and, unless headers are disabled,
        /// takes the first line as the header, failing if that line is empty. The end of the file
        /// returns false without reporting an error. Each data line is split at the first item
        /// separator, so "A1\tfoo\tbar" gives index "A1" and data "foo\tbar".
        /// </summary>
        public virtual bool GetDataLine(out string f_RecordIndex, out string f_RecordData)
        {
            if (m_CurrentLine == 0)
            {
                if (m_ReadDataFile == null)
                {
                    m_ReadDataFile = OpenInputFile(m_FileName);
                }
            }

            f_RecordIndex = null;
            f_RecordData = null;

            if (m_ReadDataFile == null)
            {
                SetLastError(eAppErrors.DataFileOpeningError);
                return false;
            }

            if (m_CurrentLine == 0)
            {
                if (!m_bDisableHeader) 
                {
                    if (!m_ReadDataFile.ReadLine(out f_RecordData))
                    {
                        f_RecordData = null;
                    }
                    if (string.IsNullOrEmpty(f_RecordData))
                    {
                        SetLastError(eAppErrors.DataFileDataError);
                        return false;
                    }
                }
            }

            // read data
            if (!m_ReadDataFile.ReadLine(out f_RecordData))
            {
                return false;
            }
            // The counter is advanced before the line is checked, so a rejected line still moves
            // past the first-line handling.
            m_CurrentLine++;

            if (f_RecordData == null)
            {
                SetLastError(eAppErrors.DataFileDataError);
                return false;
            }

            int nDelimiter = f_RecordData.IndexOf(m_ItemSeparator);
            // Covers a missing separator and an empty index. When index testing is off, the whole
            // line is returned as the index and the data is null.
            if (nDelimiter < 1)
            {
                if (!m_bTestAddInputIndexes)
                {
                    f_RecordIndex = f_RecordData;
                    f_RecordData = null;
                    return true;
                }
                SetLastError(eAppErrors.DataFileDataError, f_RecordData);
                return false;
            }

            f_RecordIndex = f_RecordData.Substring(0, nDelimiter);
            // Removes exactly one separator character, which matches the single-character rule
            // SetSeparator enforces.
            f_RecordData = f_RecordData.Remove(0, nDelimiter + 1);

            return true;
        }

        /// <summary>
        /// Before the first record it writes the header line, but only when a header was set and
        /// headers are not disabled. With indexes on, the written line is index, separator and
        /// data, so a null data value still writes "A1\t". With indexes off, null data makes
        /// WriteLine return false.
        /// </summary>
        public virtual bool SetDataLine(string f_RecordIndex, string f_RecordData)
        {
            if (m_CurrentLine == 0)
            {
                if (m_CurrentHeader != null)
                {
                    if (!m_bDisableHeader)
                    {
                        if (!WriteLine(m_FirstDataLine))
                        {
                            return false;
                        }
                    }
                }
            }

            bool bWritten;
            if (m_bTestAddInputIndexes)
            {
                bWritten = WriteLine(f_RecordIndex + m_ItemSeparator + f_RecordData);
            }
            else
            {
                bWritten = WriteLine(f_RecordData);
            }

            // The check runs before the counter is increased, so the file is flushed after the
            // 1st, 101st, 201st and later records in that sequence.
            if ((m_CurrentLine % 100) == 0)
            {
                FlushDataFile();
            }
            m_CurrentLine++;
            return bWritten;
        }

        /// <summary>
        /// Returns the ids gathered by the counting pass. It is false when none were gathered, for
        /// example when index testing is off or the file has no data lines.
        /// </summary>
        public virtual bool GetIdToClearList(out string f_IdsToClear)
        {
            f_IdsToClear = m_ItemsIdList;
            return (m_ItemsIdList != null);
        }

        #endregion Service methods
    }


    /// <summary>
    /// XML instance of file class
    /// </summary>
    [DebuggerDisplay("XmlDataFile: ({Mode}): {m_FileName}")]
    internal class CXMLdataFile : CDataTableFileReceive, IDataDestination, IDataTableCore
    {
        /// <summary>
        /// The table name in lower case, used as the element name of the wrapping tags.
        /// </summary>
        protected string m_TableName;
        protected int m_CurrentLine;

        #region Service methods

        internal CXMLdataFile(SetErrorCode f_SetError, ICommLib f_EcrClass) : base(f_SetError)
        {
            if (f_EcrClass != null)
            {
                f_EcrClass.SetConfigValue("no_transformation", "0");
            }
            // Mode is fixed to Read because this class has no SetDataMode; the write calls below
            // do not check Mode.
            Mode = eFileMode.Read;
        }

        public override string GetDefaultExtension()
        {
            return "xml";
        }

        public override void GetInterfaces(out IDataTable f_DataTableI, out IDataSource f_DataSrcI, out IDataDestination f_DataDstI)
        {
            f_DataTableI = null;
            f_DataSrcI = null;
            f_DataDstI = this;
        }

        /// <summary>
        /// The name must not be null because ToLower is called on it; "Items" gives the tags
        /// "&lt;items&gt;" and "&lt;/items&gt;".
        /// </summary>
        public virtual bool OpenTable(string f_TableName)
        {
            m_TableName = f_TableName.ToLower();
            m_CurrentLine = 0;
            return true;
        }

        /// <summary>
        /// The closing tag is written only when a writer is open, which means at least one line was
        /// written; otherwise no file is created at all.
        /// </summary>
        public virtual bool CloseTable()
        {
            if (m_WriteFile != null)
            {
                WriteLine("</" + m_TableName + ">");
            }
            CloseOutputFile();
            return true;
        }

        public virtual bool GetHeader(out string f_Header)
        {
            f_Header = null;
            return true;
        }

        public virtual bool SetHeader(string f_Header)
        {
            return true;
        }

        public virtual void SetDataCount(int f_DataCount)
        {
        }

        /// <summary>
        /// Writes the opening tag before the first record, then each record's data exactly as
        /// given. The index is ignored, so the data must already be complete XML text. The flush
        /// rhythm is the same as in the CSV class.
        /// </summary>
        public virtual bool SetDataLine(string f_RecordIndex, string f_RecordData)
        {
            if (m_CurrentLine == 0)
            {
                if (!WriteLine("<" + m_TableName + ">"))
                {
                    return false;
                }
            }

            bool bWritten = WriteLine(f_RecordData);

            if ((m_CurrentLine % 100) == 0)
            {
                FlushDataFile();
            }
            m_CurrentLine++;
            return bWritten;
        }

        #endregion Service methods
    }



    /// <summary>
    /// RAW data file instance of file class
    /// </summary>
    [DebuggerDisplay("RawDataFile: ({Mode}): {m_FileName}")]
    internal class CRawDataFile : CDataTableFileReceive, IDataDestination, IDataTableCore
    {
        protected int m_CurrentLine;

        #region Service methods

        /// <summary>
        /// Falls back to a fixed code page when no encoding name is given. Encoding.GetEncoding
        /// throws for a name it does not recognize, so a bad name fails during construction.
        /// </summary>
        internal CRawDataFile(SetErrorCode f_SetError, string f_Encoding) : base(f_SetError)
        {
            if (f_Encoding == null)
            {
                f_Encoding = "Windows-1250";
            }
            m_Encoding = System.Text.Encoding.GetEncoding(f_Encoding);
            // Raw output separates lines with a single line feed, and GetSeparator reports that
            // same value.
            m_LineSeparator = "\n";
        }

        public override string GetDefaultExtension()
        {
            return "txt";
        }

        public override void GetInterfaces(out IDataTable f_DataTableI, out IDataSource f_DataSrcI, out IDataDestination f_DataDstI)
        {
            f_DataTableI = null;
            f_DataSrcI = null;
            f_DataDstI = this;
        }

        /// <summary>
        /// The table name is ignored; only the line counter is reset.
        /// </summary>
        public virtual bool OpenTable(string f_TableName)
        {
            m_CurrentLine = 0;
            return true;
        }

        public virtual bool CloseTable()
        {
            CloseOutputFile();
            return true;
        }

        public virtual bool GetHeader(out string f_Header)
        {
            f_Header = null;
            return true;
        }

        public virtual bool SetHeader(string f_Header)
        {
            return true;
        }

        public virtual void SetDataCount(int f_DataCount)
        {
        }

        /// <summary>
        /// Writes only the data and drops the index. A null data value returns false without
        /// writing anything.
        /// </summary>
        public virtual bool SetDataLine(string f_RecordIndex, string f_RecordData)
        {
            bool bWritten = WriteLine(f_RecordData);

            if ((m_CurrentLine % 100) == 0)
            {
                FlushDataFile();
            }
            m_CurrentLine++;
            return bWritten;
        }

        /// <summary>
        /// The four supported separators are reported as fixed rather than changed; the thousand
        /// separator is not supported.
        /// </summary>
        public override eSeparatorsError SetSeparator(eSeparatorType f_SeparatorType, string f_NewSeparator)
        {
            switch (f_SeparatorType)
            {
                case eSeparatorType.ItemSeparator:
                case eSeparatorType.LineSeparator:
                case eSeparatorType.StringSeparator:
                case eSeparatorType.DecimalSeparator:
                    return eSeparatorsError.ReadOnly;

                default:
                    return eSeparatorsError.NotSupported;
            }
        }

        /// <summary>
        /// Item, string and decimal separators are reported as null with OK, meaning raw output has
        /// none of them.
        /// </summary>
        public override eSeparatorsError GetSeparator(eSeparatorType f_SeparatorType, out string f_Separator)
        {
            switch (f_SeparatorType)
            {
                case eSeparatorType.ItemSeparator:
                case eSeparatorType.StringSeparator:
                case eSeparatorType.DecimalSeparator:
                    f_Separator = null;
                    return eSeparatorsError.OK;

                case eSeparatorType.LineSeparator:
                    f_Separator = "\n";
                    return eSeparatorsError.OK;

                case eSeparatorType.ThousandSeparator:
                default:
                    f_Separator = null;
                    return eSeparatorsError.NotSupported;
            }
        }

        #endregion Service methods
    }


    /// <summary>
    /// EDF (Telbetec Data File - extended Telbetec CSV variation) instance of file class
    /// </summary>
    [DebuggerDisplay("EdfDataFile: ({Mode}): {m_FileName}")]
    internal class CEDFdataFile : CCSVdataFile
    {
        /// <summary>
        /// Thousand separator read from "th_sep" in the communication object's config. When it is
        /// null, GetSeparator reports the thousand separator as unsupported.
        /// </summary>
        private string m_Th_Separator;
        /// <summary>
        /// Kept after construction so that OpenTable can map table names to the names used in
        /// communication.
        /// </summary>
        private ICommLib m_EcrClass;

        #region Service methods

        /// <summary>
        /// Config values from the communication object take priority: "ecr_encoding" replaces the
        /// f_Encoding parameter, and "dec_sep" and "th_sep" set the separators. A missing or empty
        /// encoding falls back to a fixed code page. The encoding is settled here because
        /// SetFileEncoding is ignored in this class.
        /// </summary>
        internal CEDFdataFile(SetErrorCode f_SetError, string f_Encoding, ICommLib f_EcrClass) : base(f_SetError, f_EcrClass)
        {
            // Reason, why there are these fixed defaults: these separators are defined in XML tags
            m_LineSeparator = "\n";
            m_DecimalSeparator = ".";

            m_EcrClass = f_EcrClass;
            if (f_EcrClass != null)
            {
                // set POS character encoding
                string strValue;
                if (f_EcrClass.GetConfigValue("ecr_encoding", out strValue) == eGRetVal.AllOk)
                {
                    f_Encoding = strValue;
                }

                if (f_EcrClass.GetConfigValue("dec_sep", out strValue) == eGRetVal.AllOk)
                {
                    m_DecimalSeparator = strValue;
                }

                if (f_EcrClass.GetConfigValue("th_sep", out strValue) == eGRetVal.AllOk)
                {
                    m_Th_Separator = strValue;
                }

                // The base constructor has already set this key to "0"; this later call leaves it
                // at "1".
                m_EcrClass.SetConfigValue("no_transformation", "1");
            }

            if (string.IsNullOrEmpty(f_Encoding))
            {
                f_Encoding = "Windows-1250";
            }
            m_Encoding = System.Text.Encoding.GetEncoding(f_Encoding);
        }

        /// <summary>
        /// Left empty so that the encoding settled in the constructor cannot be replaced.
        /// </summary>
        public override void SetFileEncoding(System.Text.Encoding f_Encoding)
        {
        }

        /// <summary>
        /// Looks up "table_comm_name_" plus the given name in the communication object's config.
        /// With the name "ITEMS" and a config entry "table_comm_name_ITEMS" of "PLU", the table
        /// becomes "PLU". That name is then used by TestHeader and SetHeader. When headers are
        /// disabled, the name is kept as given.
        /// </summary>
        public override bool OpenTable(string f_TableName)
        {
            m_TableName = f_TableName;
            if (m_bDisableHeader)
            {
                return true;
            }

            string ComTableName;
            if (m_EcrClass != null)
            {
                if (m_EcrClass.GetConfigValue("table_comm_name_" + m_TableName, out ComTableName) == eGRetVal.AllOk)
                {
                    m_TableName = ComTableName;
                }
            }
            return true;
        }

        /// <summary>
        /// Item, line and decimal separators are fixed for this format and reported as read-only;
        /// the string and thousand separators fall to the default branch and are reported as not
        /// supported.
        /// </summary>
        public override eSeparatorsError SetSeparator(eSeparatorType f_SeparatorType, string f_NewSeparator)
        {
            switch (f_SeparatorType)
            {
                case eSeparatorType.ItemSeparator:
                case eSeparatorType.LineSeparator:
                case eSeparatorType.DecimalSeparator:
                    return eSeparatorsError.ReadOnly;

                case eSeparatorType.ThousandSeparator:
                default:
                    return eSeparatorsError.NotSupported;
            }
        }

        public override eSeparatorsError GetSeparator(eSeparatorType f_SeparatorType, out string f_Separator)
        {
            switch (f_SeparatorType)
            {
                // This value is reported even when "dec_sep" has set m_DecimalSeparator to
                // something else.
                case eSeparatorType.DecimalSeparator:
                    f_Separator = "."; // synchronized with send
                    return eSeparatorsError.OK;

                case eSeparatorType.ItemSeparator:
                    f_Separator = m_ItemSeparator.ToString();
                    return eSeparatorsError.OK;

                case eSeparatorType.LineSeparator:
                    f_Separator = "\n";
                    return eSeparatorsError.OK;

                case eSeparatorType.ThousandSeparator:
                    f_Separator = m_Th_Separator;
                    if (m_Th_Separator == null)
                    {
                        return eSeparatorsError.NotSupported;
                    }
                    return eSeparatorsError.OK;

                default:
                    f_Separator = null;
                    return eSeparatorsError.NotSupported;
            }
        }

        public override string GetDefaultExtension()
        {
            return "edf";
        }

        /// <summary>
        /// Uses the table name in place of RECORD_ID and does not handle quoting. With the table
        /// "PLU", the line "plu\tNAME\tPRICE" gives the header "NAME\tPRICE". A null table name, or
        /// a line shorter than the name, fails the check.
        /// </summary>
        protected override bool TestHeader(string f_HeaderLine)
        {
            string strRest = f_HeaderLine;
            string strTableName = null;
            if (m_TableName != null && strRest.Length >= m_TableName.Length)
            {
                strTableName = strRest.Substring(0, m_TableName.Length).ToUpper();
            }
            bool Err = true;
            m_FirstDataLine = f_HeaderLine;
            if (strTableName != null && strTableName == m_TableName.ToUpper())
            {
                strRest = strRest.Substring(m_TableName.Length);
                if (strRest.StartsWith(m_ItemSeparator))
                {
                    Err = false;
                    m_CurrentHeader = strRest.Substring(m_ItemSeparator.Length);
                }
            }

            if (!Err)
            {
                return true;
            }

            m_CurrentHeader = null;
            SetLastError(eAppErrors.IncorrectHeader, f_HeaderLine);
            return false;
        }

        /// <summary>
        /// Same as the CSV version, except that the first column is the table name in upper case.
        /// The table "plu" with the header "NAME" gives "PLU\tNAME". An empty table name leaves
        /// only the separator in front of the header.
        /// </summary>
        public override bool SetHeader(string f_Header)
        {
            if (Mode != eFileMode.Write)
            {
                return false;
            }

            m_CurrentHeader = f_Header;

            if (string.IsNullOrEmpty(f_Header))
            {
                return false;
            }

            m_FirstDataLine = "";
            if (m_bTestAddInputIndexes)
            {
                if (!string.IsNullOrEmpty(m_TableName))
                {
                    m_FirstDataLine += m_TableName.ToUpper();
                }

                m_FirstDataLine += m_ItemSeparator;
            }

            m_FirstDataLine += f_Header;
            return true;
        }

        #endregion Service methods
    }



    /// <summary>
    /// NUL data file instance of file class
    /// </summary>
    [DebuggerDisplay("NulDataFile: ({Mode}): {m_FileName}")]
    internal class CNulDataFile : CDataTableFileReceive, IDataDestination, IDataTableCore
    {
        #region Service methods

        public CNulDataFile(SetErrorCode f_SetError) : base(f_SetError)
        {
            // Mode is fixed to Read; none of the methods below depend on it.
            Mode = eFileMode.Read;
        }

        public override string GetDefaultExtension()
        {
            // A null extension makes SetFileName simply drop a trailing asterisk.
            return null;
        }

        public override void GetInterfaces(out IDataTable f_DataTableI, out IDataSource f_DataSrcI, out IDataDestination f_DataDstI)
        {
            f_DataTableI = null;
            f_DataSrcI = null;
            f_DataDstI = this;
        }

        public bool OpenTable(string f_TableName)
        {
            return true;
        }

        public bool CloseTable()
        {
            return true;
        }

        public override eSeparatorsError SetSeparator(eSeparatorType f_SeparatorType, string f_NewSeparator)
        {
            return eSeparatorsError.NotSupported;
        }

        /// <summary>
        /// Always returns OK with fixed default values, whatever was set before. The thousand
        /// separator and any other kind come back as null, still with OK.
        /// </summary>
        public override eSeparatorsError GetSeparator(eSeparatorType f_SeparatorType, out string f_Separator)
        {
            switch (f_SeparatorType)
            {
                case eSeparatorType.DecimalSeparator:
                    f_Separator = ".";
                    break;

                case eSeparatorType.ItemSeparator:
                    f_Separator = "\t";
                    break;

                case eSeparatorType.LineSeparator:
                    f_Separator = "\r\n";
                    break;

                case eSeparatorType.ThousandSeparator:
                default:
                    f_Separator = null;
                    break;
            }
            return eSeparatorsError.OK;
        }

        public bool GetHeader(out string f_Header)
        {
            f_Header = null;
            return true;
        }

        public bool SetHeader(string f_Header)
        {
            return true;
        }

        public void SetDataCount(int f_DataCount)
        {
        }

        /// <summary>
        /// Discards the record and reports success, so a caller can run a full write pass without
        /// creating a file.
        /// </summary>
        public bool SetDataLine(string f_RecordIndex, string f_RecordData)
        {
            return true;
        }

        #endregion Service methods
    }
}
