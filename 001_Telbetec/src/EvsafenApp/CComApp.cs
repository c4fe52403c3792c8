/*
 * Runs one cash register operation per call, driven by command-line arguments. Execute loads a
 * ".cfg" file beside the executable into a communication library object and data file objects.
 * SplitParams then turns the arguments into an operation mode and options held in fields, and
 * StartComm dispatches to one operation method. Most operation methods connect, open a table or
 * receipt, move records between a data file and the device, flush, then close and disconnect in a
 * finally block. Each step is bracketed by StartFunction and EndFunction, which feed an optional
 * progress display and an optional result log, while problems collect in a bounded error list that
 * Execute prints before returning an exit code of 0 to 3.
 */
using System;
using System.Text;
using System.Reflection;
using Telbetec.RalriNex;    // ... moja kniznica
using Telbetec.Utils;        // ... poziadavka na trimovanie textu

namespace Telbetec.EvsafenApp
{
    /// <summary>
    /// Triedy a konstanty manipulujúce s dátami jednotlivých tabuliek dát.
    /// </summary>
    public sealed class CComApp
    {
        /// <summary>
        /// Capacity of both error arrays. Once all 15 slots are used, SetLastError shifts every
        /// entry down by one, so the oldest error is dropped and the newest is always the last
        /// valid slot.
        /// </summary>
        private const int c_ErrorCount = 15;
        /// <summary>
        /// Created at the start of LoadConfigFile. It is used by every operation, by IsError and
        /// IsWarningError to classify result codes, and by the error text lookups; Execute disposes
        /// it before returning.
        /// </summary>
        private Telbetec.RalriNex.ICommLib m_ECR;
        /// <summary>
        /// Table-level data interface handed out by the file class; StartComm switches it between
        /// the read and the send direction with SetDataMode before records are transferred.
        /// </summary>
        private IDataTable m_DataTableIO;
        /// <summary>
        /// Record source read by SendData and ReceiptSend. It may be the very same object as
        /// m_DataDestination, and CloseDataFile disposes the destination only when the two differ.
        /// </summary>
        private IDataSource m_DataSource;
        /// <summary>
        /// Record sink written by ReadData and SaveReceiptInfo. "/rsp" replaces it with a separate
        /// writer, and "/mode" puts such a separate writer back after it rebuilds the file class.
        /// </summary>
        private IDataDestination m_DataDestination;
        /// <summary>
        /// Result log created by "/result". EndFunction and the SetLastError overloads append one
        /// line to it for each logged step or error; it stays null when "/result" is not given.
        /// </summary>
        private IDataDestination m_DataLog;
        /// <summary>
        /// Encoding named by the "encoding" config key; it is applied to the configured file class
        /// and, when that class exists, to the writers created later by "/mode", "/rsp" and
        /// "/result".
        /// </summary>
        private Encoding m_Encoding;
        /// <summary>
        /// File class created by the "file_mode" key and recreated by "/mode"; it supplies the
        /// three data interfaces above and is disposed by CloseDataFile.
        /// </summary>
        private CDataTableFileReceive m_DataFileClass;
        /// <summary>
        /// Console display created by Execute or by "progres_info=con". DisplayLastError writes the
        /// error list only here, so the list is still shown when m_DisplayInfo has been set to
        /// null.
        /// </summary>
        private CCommProgressInfoCon m_ProgressInfo;
        /// <summary>
        /// Register name read right after the "ecr" key selects a register; StartComm shows it at
        /// the start of each operation.
        /// </summary>
        private string m_EcrName;
        /// <summary>
        /// Character encoding reported by the selected register. File classes created before the
        /// "ecr" key is read receive null here, so the key order in the config file matters.
        /// </summary>
        private string m_EcrCharacterEncoding;
        /// <summary>
        /// Stays None until an argument picks an operation; SetAppMode and the "receipt" case
        /// refuse a second one.
        /// </summary>
        private eOperationMode m_OperationMode = eOperationMode.None;
        private string m_ReportMode = null;         // "mode_r" alebo "mode_t"
        private string m_ReportPeriod = null;       // "day", "month" alebo "year"
        /// <summary>
        /// Kept with the letter case as typed, because the switch compares a lowercased copy but
        /// stores strCommand; "/Print_Both" stores "Print_Both". MakeReport appends it to the
        /// report parameters.
        /// </summary>
        private string m_ReportPrint = null;        // specif. zapsani reportu do pokladny
        private string m_ReportType = null;         // "x_report" nebo "z_report" 
        /// <summary>
        /// Stored only after the library accepts it in Initialize; it picks the usage text language
        /// and the default log format when "/resultmode" is absent.
        /// </summary>
        private string m_CountryCode = null;        // kod krajiny Sk/CR/En

        // Variable for setting filter (ClearRecords(), SetFilter())
        private string m_DataFilter;
        /// <summary>
        /// Range text from "/c:". Given without an operation it makes the operation ClearRecords;
        /// given with "/s", SendData clears that range before sending.
        /// </summary>
        private string m_ClearFilter;
        /// <summary>
        /// Comes from "/file:" or, when that is absent, is built from the table name after all
        /// arguments are parsed; "/addtime" inserts a timestamp into it.
        /// </summary>
        private string m_DataFileName;
        /// <summary>
        /// Text after "/receipt:"; ReceiptSend splits it at the first ':' into a mode and a receipt
        /// type.
        /// </summary>
        private string m_ReceiptMode;
        /// <summary>
        /// Null means "/resultmode" was not given; SplitParams may then choose a value by country,
        /// and EndFunction treats a remaining null like full text.
        /// </summary>
        private bool? m_FullDataLogMode = null;  // zda ukladat plne znení výsledkov (troška pomalsie) alebo len čisla
        /// <summary>
        /// Passed to the library as the "store_raw" table parameter, by ReadData only.
        /// </summary>
        private string m_RawFileName;
        /// <summary>
        /// Upper-cased bare argument. It names the library table, and it also names the logo when
        /// it contains "GRLOGO".
        /// </summary>
        private string m_TableName;
        /// <summary>
        /// Set by "/nz" and passed to SetFilter. The filter call is made only when a range is
        /// given, so without "/filter" this flag has no effect.
        /// </summary>
        private bool m_NonZeroSale;
        /// <summary>
        /// Value of the "dec_sep" key, kept so that "/mode" can apply it again to the newly created
        /// data interfaces.
        /// </summary>
        private string m_RequestedDecimalSeparator;
        /// <summary>
        /// Backing field shared by DataIOMode and DataMode; any non-empty value held here is lower
        /// case.
        /// </summary>
        string m_DataIOMode;
        /// <summary>
        /// Receives every StartFunction, EndFunction and progress call; when null, those calls do
        /// nothing.
        /// </summary>
        private ICommProgressInfo m_DisplayInfo;
        /// <summary>
        /// Parallel to m_ErrorTextList: slot i holds an error code and slot i of the other array
        /// holds its detail text. Only the first m_ErrorCount slots are valid.
        /// </summary>
        private eAppErrors[] m_ErrorCodesList;
        private string[] m_ErrorTextList;
        /// <summary>
        /// Number of valid entries, from 0 to c_ErrorCount; GetLastError, SetLastErrorText and
        /// GetLastErrorText treat the entry at m_ErrorCount - 1 as the newest.
        /// </summary>
        private int m_ErrorCount;
        /// <summary>
        /// Stores the data mode in lower case, so "/mode:XML" and "file_mode=xml" compare equal;
        /// null and empty values are stored unchanged.
        /// </summary>
        private string DataIOMode
        {
            get
            {
                return this.m_DataIOMode;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.m_DataIOMode = value;
                }
                else
                {
                    this.m_DataIOMode = value.ToLower();
                }
            }
        }
        /// <summary>
        /// Exposes the data mode only when it is "xml" or "raw". Any other value, such as "nul",
        /// yields null, and ReadData and SendData then open the library table by its bare name
        /// instead of "TABLE:mode".
        /// </summary>
        private string DataMode
        {
            get
            {
                switch (m_DataIOMode)    // Nastaveni modu'
                {
                    case "xml":
                    case "raw":
                        return this.m_DataIOMode;
                    default:
                        return null;
                }
            }
            // The setter routes through DataIOMode, so the lowercasing applies here too.
            set
            {
                this.DataIOMode = value;
            }
        }

        /// <summary>
        /// Set application work mode from command line
        /// </summary>
        /// <param name="f_Mode">Requested app mode</param>
        /// <param name="f_Argument">Parameter (for lastErroMessage)</param>
        /// <param name="f_Value">If command don't have parameter (is equal to null) that method SetAppMode returns value is True</param>
        /// <returns>Application was set to wirk mode</returns>
        private bool SetAppMode(eOperationMode f_Mode, string f_Argument, string f_Value)
        {
            // These commands take no value, so "/r:5" fails with IncorrectCmdLineParams.
            if (f_Value != null)
            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, f_Argument, false); }
            // Only one operation per run: "/r /s" fails on "/s" with DuplicateCmdLineParams.
            if (this.m_OperationMode != eOperationMode.None)
            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, f_Argument, false); }
            this.m_OperationMode = f_Mode;
            return true;
        }
        /// <summary>
        /// Set application work mode to "print report mode" from command line parameters
        /// </summary>
        /// <param name="f_Argument">Parameter (for lastErroMessage)</param>
        /// <param name="f_Value">If command don't have parameter (is equal to null) that method SetAppMode returns value is True</param>
        /// <param name="f_ReportInterval">Report period interval</param>
        /// <returns>Application was set to wirk mode</returns>
        private bool SetAppModeReport(string f_Argument, string f_Value, string f_ReportInterval)
        {
            // report period day / month / year interval'
            if (this.m_ReportPeriod != null)
            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, f_Argument, false); }
            // The period is checked and stored before the mode. For example, "/d /zd" fails on
            // "/zd" because the period is already set, even though no operation was chosen yet.
            this.m_ReportPeriod = f_ReportInterval;
            // The mode check comes second, so "/r /zd" stores the period before failing as a
            // duplicate operation.
            return this.SetAppMode(eOperationMode.Report, f_Argument, f_Value);
        }
        /// <summary>
        /// Reads the arguments left to right into fields, then checks that the combination is
        /// usable. An option starting with '/' or '-' is split at its first ':' into a command and
        /// a value, and anything else is the table name. Most cases return SetLastError, which
        /// always returns false, so the first rejected argument ends parsing. LoadConfigFile must
        /// run first, because several cases build file objects through m_ECR and use the configured
        /// encoding.
        /// </summary>
        private bool SplitParams(string[] args)
        {
            // m_ECR is set only by LoadConfigFile, so this catches parsing without a loaded
            // configuration.
            if (this.m_ECR == null)
            { return this.SetLastError(eAppErrors.IncorrectSettingsFile, false); }
            // Tracks whether a table name was seen; a second bare argument is a duplicate.
            bool bTableParamSet = false;
            // Set by "/addtime" and used after the loop, once the final file name is known.
            bool bCreateDateTime = false;
            // Set by "/mode" so that a second "/mode" counts as a duplicate even when the first
            // one had no value.
            bool bDataMode = false;
            foreach (string strLine in args)
            {
                // Null entries in the argument array are skipped.
                if (strLine == null) // vo vysledku je mozny aj NULL ???
                { continue; }
                // A lone "/" or "-" fails the length test and falls through to the else branch,
                // where it becomes the table name.
                if (
                    (strLine.StartsWith("/") || strLine.StartsWith("-"))   // Command starts with / or -
                    && (strLine.Length > 1)
                    )
                {
                    #region Procesing command parameters
                    // Vyhodim lomitko alebo minus
                    string strCommand = strLine.Substring(1);
                    // Example: "/file:out.csv" gives command "file" and value "out.csv".
                    // "/filter:" has nothing after the colon, so the command stays "filter:" and
                    // reaches the unknown-parameter case. "/:x" has the colon at position 0, so
                    // ":x" stays the command.
                    int iParamStart = strCommand.IndexOf(':');
                    string strParameter = null;
                    // Ak dany parameter obsahuje dvojbodku za ktorou ide hodnota parnametra
                    // pricom ani parameter, ani hodnota parametra nie je prazdna
                    if (
                        (iParamStart > 0)
                        && (strCommand.Length > (iParamStart + 1))
                        )
                    {
                        strParameter = strCommand.Substring(iParamStart + 1);
                        strCommand = strCommand.Substring(0, iParamStart);
                    }
                    else
                    {
                        // No usable value: strParameter stays null, which cases such as "filter"
                        // and "file" reject and which SetAppMode requires.
                        iParamStart = strCommand.Length;
                    }
                    // Vytiahnem velkost pismen z nazvu prikazu
                    // Nasledne nastavim informacie jansko nastaveneho modu
                    // Klucove prikazy, ako su rapporty su nastavene podla
                    // operaci ulozenych v LoCase.
                    switch (strCommand.ToLower())
                    {
                        // Read data from ECR - Ziskat data z pokladnice
                        case "x":
                        // "/x" and "/r" both select reading.
                        case "r":
                            if (!this.SetAppMode(eOperationMode.Read, strLine, strParameter))
                            { return false; }
                            break;
                        // Send data to ECR - Odoslat data do pokladnice
                        case "s":
                            // "/s" selects sending from the data file to the register.
                            if (!this.SetAppMode(eOperationMode.Send, strLine, strParameter))
                            { return false; }
                            break;
                        // Print Z - Z report - vypis Z zaverky na pokladnici
                        case "repz":
                        case "rep_z":
                        case "z":
                            // These forms set only the report type; the period comes from a
                            // separate "/d", "/m" or "/y", or stays null.
                            if (!this.SetAppMode(eOperationMode.Report, strLine, strParameter))
                            { return false; }
                            // MakeReport puts this type first in the parameter string it sends to
                            // the library.
                            this.m_ReportType = "z_report";
                            break;
                        // Print X - X report - vypis X zaverky na pokladnici
                        case "repx":
                        case "rep_x":
                            if (!this.SetAppMode(eOperationMode.Report, strLine, strParameter))
                            { return false; }
                            this.m_ReportType = "x_report";
                            break;
                        case "zd":
                            // Combined forms set the period and the type in one argument, going
                            // through SetAppModeReport for both checks.
                            if (!this.SetAppModeReport(strLine, strParameter, "day"))
                            { return false; }
                            this.m_ReportType = "z_report";
                            break;
                        case "zm":
                        // "/zm" and "/zp" both map to the "month" period.
                        case "zp":
                            if (!this.SetAppModeReport(strLine, strParameter, "month"))
                            { return false; }
                            this.m_ReportType = "z_report";
                            break;
                        case "zy":
                            if (!this.SetAppModeReport(strLine, strParameter, "year"))
                            { return false; }
                            this.m_ReportType = "z_report";
                            break;
                        // The X-report combined forms mirror the Z forms and differ only in the
                        // stored type.
                        case "xd":
                            if (!this.SetAppModeReport(strLine, strParameter, "day"))
                            { return false; }
                            this.m_ReportType = "x_report";
                            break;
                        case "xm":
                        // "/xm" and "/xp" both map to the "month" period.
                        case "xp":
                            if (!this.SetAppModeReport(strLine, strParameter, "month"))
                            { return false; }
                            this.m_ReportType = "x_report";
                            break;
                        case "xy":
                            if (!this.SetAppModeReport(strLine, strParameter, "year"))
                            { return false; }
                            this.m_ReportType = "x_report";
                            break;
                        case "day":
                        case "d":
                            // Standalone period selectors complete "/z", "/repz" or "/repx"; used
                            // together with a combined form such as "/zd" they count as a
                            // duplicate.
                            if (this.m_ReportPeriod != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            this.m_ReportPeriod = "day";
                            break;
                        case "month":
                        case "m":
                            if (this.m_ReportPeriod != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            this.m_ReportPeriod = "month";
                            break;
                        case "year":
                        case "y":
                            if (this.m_ReportPeriod != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            this.m_ReportPeriod = "year";
                            break;
                        // This only raises a flag; the timestamp is added after the loop, when the
                        // final file name is known.
                        case "addtime":
                            if (bCreateDateTime)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            bCreateDateTime = true;
                            break;
                        case "filter":
                            // A range value is required, e.g. "/filter:10-50".
                            if (strParameter == null)
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            if (this.m_DataFilter != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            this.m_DataFilter = strParameter;
                            break;
                        case "receipt":
                            // Receipt is set here instead of through SetAppMode because this
                            // command requires a value.
                            if (this.m_OperationMode != eOperationMode.None)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            this.m_OperationMode = eOperationMode.Receipt;
                            // The mode is already Receipt when a missing value is reported.
                            if (strParameter == null)
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            if (this.m_ReceiptMode != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            this.m_ReceiptMode = strParameter;
                            break;
                        case "clear":
                            // "/clear" takes no value and empties a whole table, unlike "/c:",
                            // which clears an index range.
                            if (this.SetAppMode(eOperationMode.ClearTable, strLine, strParameter))
                            { break; }
                            return false;
                        // Clear records (range for index, or all)
                        case "c":
                            // A range value is required, e.g. "/c:1-50" or "/c:0".
                            if (strParameter == null)
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            if (this.m_ClearFilter != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            this.m_ClearFilter = strParameter;
                            break;
                        case "mode":
                            if (bDataMode)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            // The mode is stored first, so DataMode reflects it even when no file
                            // class exists and nothing is rebuilt.
                            this.DataIOMode = strParameter;    // Nastavenie data modu'
                            bDataMode = true;
                            // Only a configuration that declared "file_mode" has a file class to
                            // replace. The new one is built for the requested format with the same
                            // error callback, register encoding and file encoding.
                            if (this.m_DataFileClass != null)
                            {
                                this.m_DataFileClass = CDataTableFileReceive.CreateFileClass(strParameter, SetLastErrorNoLog, this.m_EcrCharacterEncoding, this.m_ECR);
                                if (this.m_DataFileClass == null)
                                { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                                this.m_DataFileClass.SetFileEncoding(this.m_Encoding);
                                // A destination that differs from the source came from an earlier
                                // "/rsp"; it is saved and restored, so the rebuilt class replaces
                                // only the table interface and the source.
                                if (this.m_DataDestination != null && this.m_DataSource != this.m_DataDestination)
                                {
                                    IDataDestination DestTmp = this.m_DataDestination;
                                    this.m_DataFileClass.GetInterfaces(out this.m_DataTableIO, out this.m_DataSource, out this.m_DataDestination);
                                    this.m_DataDestination = DestTmp;
                                }
                                else
                                {
                                    this.m_DataFileClass.GetInterfaces(out this.m_DataTableIO, out this.m_DataSource, out this.m_DataDestination);
                                }
                                // --- musim este raz nastavit oddelovace aby sa nastavili pripadne aj na vstupe / vystupe
                                if (this.m_RequestedDecimalSeparator != null)
                                { SetSeparator("dec_sep", eSeparatorType.DecimalSeparator, this.m_RequestedDecimalSeparator, strLine + " && dec_sep"); }
                                // The file name may still be null if "/file" comes later; the
                                // check after the loop sets it again.
                                this.m_DataFileClass.SetFileName(this.m_DataFileName);
                                if (this.m_ProgressInfo != null)
                                { this.m_ProgressInfo.SetErrorFileName(this.m_DataFileName); }
                            }
                            break;
                        case "wait":
                        case "_wait":
                            // Overrides the "wait" config key; Execute then waits for a key at the
                            // end even without errors.
                            this.m_WaitAfterComm = true;
                            break;
                        case "no_wait":
                            // Suppresses the final key wait even when errors occurred.
                            this.m_WaitAfterComm = false;
                            break;
                        case "help":
                        case "?":
                            // Help needs no table; SplitParams accepts it in the final check
                            // without a table or file name.
                            if (this.SetAppMode(eOperationMode.Help, strLine, strParameter))
                            { break; }
                            return false;
                        // --------- tlac  & file viewer options
                        case "no_print":
                        // Only one print option is accepted per run, whichever of the five it is.
                        case "print":
                        case "print_journal":
                        case "print_receipt":
                        case "print_both":
                            // Ulozim typ tlace pre reporty
                            if (this.m_ReportPrint != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            this.m_ReportPrint = strCommand;
                            break;
                        case "mode_r":  // mod I
                        case "mode_t":  // mod J
                            // OK nie je tu chyba. Ide o to ze bol ulozeny kompletny (na velke pismena) nazov operacie
                            if (this.m_ReportMode != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            // When no report mode is given, MakeReport sends "mode_r".
                            this.m_ReportMode = strCommand;
                            break;
                        // ------------- different filenames ?
                        case "file":
                            // A second "/file" and an empty value are both refused.
                            if (this.m_DataFileName != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            if (String.IsNullOrEmpty(strParameter))
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            this.m_DataFileName = strParameter;
                            break;
                        // Nastavenie mena suboru kam sa budu odpovede ulozat pri receipt
                        case "rsp":
                            // "/rsp" must follow "/receipt" in the argument list, because the mode
                            // is checked when this argument is read.
                            if (this.m_OperationMode != eOperationMode.Receipt)
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            if (this.m_DataDestination != null)
                                // Musiet sa jednat rovnakych objektov, pretoze vstup je aj vystup
                                // a nie je mozne nastavit subor s odpovedami, ak vobec nepozadam o odpoved
                            {
                                // The same object means the destination is still the one from the
                                // configured file class; a different one means an earlier "/rsp"
                                // already replaced it.
                                if (this.m_DataSource != this.m_DataDestination)
                                {
                                    return SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false);
                                }
                            }
                            if (String.IsNullOrEmpty(strParameter))
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            // The response writer uses the current data mode; the encoding is
                            // copied only when a configured file class exists.
                            CDataTableFileReceive FileOut = CDataTableFileReceive.CreateFileClass(this.DataIOMode, SetLastErrorNoLog, this.m_EcrCharacterEncoding, this.m_ECR);
                            if (this.m_DataFileClass != null)
                            { FileOut.SetFileEncoding(this.m_Encoding); }
                            if (!FileOut.SetFileName(strParameter))
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            // Do suboru s odpovediami chcem pisat aj hlavicku (ak ju budeme vediet ziskat).
                            FileOut.SetConfigValue("disable_header", "0");
                            // The response file gets no index column.
                            FileOut.SetConfigValue("test_add_index", "0");
                            IDataTable DataTableTmpIO;
                            IDataSource DataSourceTmp;
                            // Only the writer's destination is kept. Its table interface is put
                            // into the direction StartComm uses for reading, and its source is
                            // discarded.
                            FileOut.GetInterfaces(out DataTableTmpIO, out DataSourceTmp, out this.m_DataDestination);
                            if (Object.ReferenceEquals(DataTableTmpIO, null) == false)
                            { DataTableTmpIO.SetDataMode(false); }

                            break;
                        // Nastavenie mena suboru kam sa budu ukladat vysledky jednotlivych prikazov'
                        case "result":
                            if (this.m_DataLog != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            if (String.IsNullOrEmpty(strParameter))
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            // The result log is always a "raw" writer with no error callback,
                            // whatever "/mode" says.
                            CDataTableFileReceive FileResult = CDataTableFileReceive.CreateFileClass("raw", null, this.m_EcrCharacterEncoding, this.m_ECR);
                            if (this.m_DataFileClass != null)
                            { FileResult.SetFileEncoding(this.m_Encoding); }
                            if (!FileResult.SetFileName(strParameter))
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            IDataTable DataTableTmp;
                            IDataSource DataSourceTmp2;
                            FileResult.GetInterfaces(out DataTableTmp, out DataSourceTmp2, out this.m_DataLog);
                            break;
                        // Full text log or short number log
                        case "resultmode":
                            // Only one "/resultmode" is accepted, and it needs a value.
                            if (this.m_FullDataLogMode != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            if (String.IsNullOrEmpty(strParameter))
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            // The value is compared in any case, e.g. "/resultmode:NUM" gives
                            // numeric-only log lines and "/resultmode:text" gives full lines.
                            switch (strParameter.ToLower())
                            {
                                case "full":
                                case "text":
                                case "txt":
                                    this.m_FullDataLogMode = true;
                                    break;
                                case "short":
                                case "number":
                                case "num":
                                    this.m_FullDataLogMode = false;
                                    break;
                                default:
                                    return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false);
                            }
                            break;
                        // Nastavenie mena suboru kam sa budu ukladat vysledky odpovedi z tlaciarne'
                        case "store_raw":
                            // Stored as given; ReadData passes it to the library as a table
                            // parameter.
                            if (this.m_RawFileName != null)
                            { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, strLine, false); }
                            if (String.IsNullOrEmpty(strParameter))
                            { return this.SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            this.m_RawFileName = strParameter;
                            break;
                        // Display only non zero values from sale table.
                        case "nz":
                            // "/nz" takes no value.
                            if (strParameter != null)
                            { return SetLastError(eAppErrors.IncorrectCmdLineParams, strLine, false); }
                            this.m_NonZeroSale = true;
                            break;
                        // Display device info.
                        case "devinfo":
                            // Device info needs no table; the final check accepts it as it is.
                            if (!this.SetAppMode(eOperationMode.DeviceInfo, strLine, strParameter))
                            { return false; }
                            break;
                        // Display cash register list
                        case "ecrlist":
                            // The register list needs no table; the final check accepts it as it
                            // is.
                            if (!this.SetAppMode(eOperationMode.EcrList, strLine, strParameter))
                            { return false; }
                            break;
                        default:
                            // An unknown option is recorded but parsing continues; Execute shows
                            // it through DisplayLastError before the operation starts.
                            SetLastError(eAppErrors.UnknownCmdLineParam, strLine, false);
                            break;
                    }
                    #endregion
                }
                else
                {
                    // A bare argument is the table name, and only one is allowed.
                    if (bTableParamSet)
                    { return this.SetLastError(eAppErrors.DuplicateCmdLineParams, false); }
                    // Upper-cased so that the support check, the library calls and the default
                    // file name use one spelling, e.g. "plu" becomes "PLU".
                    this.m_TableName = strLine.ToUpper(); // zapamatanie si parametra operacie
                    bTableParamSet = true;
                }
            }
            //----------- KONTROLA DAT --------------------------
            if (this.m_ClearFilter != null && this.m_OperationMode == eOperationMode.None)
            { this.m_OperationMode = eOperationMode.ClearRecords; }
            // Default data log mode (full text / number) when command line set mode and result file
            if (this.m_FullDataLogMode == null)
            {
                // Without "/resultmode", a known country sets the log format: "ro" in any case
                // gives numeric-only lines and every other country gives full text. Without a
                // country the mode stays null, which EndFunction treats as full text.
                if (m_CountryCode != null)
                {
                    this.m_FullDataLogMode = (this.m_CountryCode.ToLower() != "ro");
                }
            }
            // Check valid operation parameters
            switch (this.m_OperationMode)
            {
                // These modes need neither a table nor a file name and pass unchanged.
                case eOperationMode.Help: // Je pozadovany help
                case eOperationMode.DeviceInfo:
                case eOperationMode.EcrList:
                    break;
                // Every other mode, including None, gets a default file name and the table check.
                default:    // Prechadzam vsetky ostatne operacie
                    // The default name is the table name plus ".*", e.g. "PLU" becomes "PLU.*", or
                    // "PLU_.*" with "/addtime". Logo tables get no default, because the logo
                    // methods require "/file". With no table the name becomes ".*", since
                    // concatenating null adds nothing.
                    if (String.IsNullOrEmpty(this.m_DataFileName) && !IsGrLogo(this.m_TableName))
                    {
                        if (bCreateDateTime == true)
                        { this.m_DataFileName = this.m_TableName + "_.*"; }
                        else
                        { this.m_DataFileName = this.m_TableName + ".*"; }
                    }
                    // This also applies to a name given with "/file", e.g. "/file:out.csv
                    // /addtime" gives "out" followed by the stamp and then ".csv".
                    if (bCreateDateTime)
                    { this.m_DataFileName = AddDateTime(this.m_DataFileName); }
                    // The file class receives the final name here, after all arguments, so "/file"
                    // and "/mode" may come in any order.
                    if (this.m_DataFileClass != null)
                    { this.m_DataFileClass.SetFileName(this.m_DataFileName); }
                    // The display uses this name when it reports file errors.
                    if (this.m_ProgressInfo != null)
                    { this.m_ProgressInfo.SetErrorFileName(this.m_DataFileName); }
                    // Normal success: both a table and an operation were given.
                    if (bTableParamSet && this.m_OperationMode != eOperationMode.None)
                    { return true; }
                    // Povolene operacie bez predpisanej tabulky
                    if (this.m_OperationMode == eOperationMode.Receipt)
                    { return true; }
                    // Reached when the table or the operation is missing, e.g. only "PLU" or only
                    // "/r"; a receipt alone was accepted just above.
                    return this.SetLastError(eAppErrors.MissingCmdLineParams, false);
            }
            // Reached only for help, device info and the register list.
            return true;
        }
        /// <summary>
        /// Inserts a local timestamp before the last '.', formatted as
        /// year-month-day_hour-minute-second with zero-padded fields. Example: "PLU_.*" becomes
        /// "PLU_" + "YYYY-MM-DD_hh-mm-ss" + ".*". A name without '.' gets the stamp at its end, and
        /// null yields the stamp alone.
        /// </summary>
        private string AddDateTime(string f_FileName)
        {
            System.Text.StringBuilder NewFileName;
            string strFileExt = null;
            if (f_FileName != null)
            {
                NewFileName = new StringBuilder(f_FileName.Length + 20);
                // Only the text after the last dot counts as the extension, so "a.b.csv" keeps
                // "a.b" in front of the stamp.
                int iExtPos = f_FileName.LastIndexOf('.');
                NewFileName.Append(f_FileName);
                if (iExtPos >= 0)
                {
                    strFileExt = f_FileName.Substring(iExtPos);
                    // Shortening the builder removes the extension that was just copied in with
                    // the whole name.
                    NewFileName.Length = iExtPos;
                }
            }
            else
            {
                NewFileName = new StringBuilder(20);
            }
            // DateTime.Now is read once, so all fields come from the same instant.
            DateTime Dtm = DateTime.Now;
            // Each field is written digit by digit using division, which zero-pads: month 3
            // becomes "03", and the year always takes four digits.
            NewFileName.Append(Dtm.Year / 1000);
            NewFileName.Append(Dtm.Year % 1000 / 100);
            NewFileName.Append(Dtm.Year % 100 / 10);
            NewFileName.Append(Dtm.Year % 10);
            NewFileName.Append('-');

            NewFileName.Append(Dtm.Month / 10);
            NewFileName.Append(Dtm.Month % 10);
            NewFileName.Append('-');

            NewFileName.Append(Dtm.Day / 10);
            NewFileName.Append(Dtm.Day % 10);
            NewFileName.Append('_');

            NewFileName.Append(Dtm.Hour / 10);
            NewFileName.Append(Dtm.Hour % 10);
            NewFileName.Append('-');
            NewFileName.Append(Dtm.Minute / 10);
            NewFileName.Append(Dtm.Minute % 10);
            NewFileName.Append('-');
            NewFileName.Append(Dtm.Second / 10);
            NewFileName.Append(Dtm.Second % 10);
            if (strFileExt != null)
            { NewFileName.Append(strFileExt); }
            return NewFileName.ToString();
        }
        /// <summary>
        /// True when the name contains "GRLOGO" in any case, so "up_grlogo" and "DOWN_GRLOGO" both
        /// match; null or empty gives false. A match sends Read and Send to the logo methods and
        /// skips the default file name.
        /// </summary>
        private bool IsGrLogo(string f_OperationName)
        {
            if (String.IsNullOrEmpty(f_OperationName))
            { return false; }
            f_OperationName = f_OperationName.ToUpper();
            if (f_OperationName.IndexOf("GRLOGO") < 0)
            { return false; }
            return true;
        }
        /// <summary>
        /// Applies one separator first to the data side, then to the library under the same key
        /// name. The data source is preferred over the destination, and with neither one the config
        /// needs "file_mode" first. On failure it returns false after recording MisingDataIO_Type
        /// or IncorrectSettingsFile.
        /// </summary>
        private bool SetSeparator(string f_SepName, eSeparatorType f_SepType, string f_Value, string f_ConfigLineValue)
        {
            IDataTableCore DataIO;  // ..move iterface variable
            if (this.m_DataSource != null)
            { DataIO = this.m_DataSource; }
            else if (this.m_DataDestination != null)
            {
                DataIO = this.m_DataDestination;
            }
            else
            {
                return SetLastError(eAppErrors.MisingDataIO_Type, f_ConfigLineValue, false);
            }
            eSeparatorsError ret = DataIO.SetSeparator(f_SepType, f_Value);
            switch (ret)
            {
                case eSeparatorsError.CharacterOnly:
                    // The data side rejected this value, and it is reported as a settings error
                    // for that config line.
                    return SetLastError(eAppErrors.IncorrectSettingsFile, f_ConfigLineValue, false);
                case eSeparatorsError.OK:
                    // ulozenie spratora prvkov pre vypis informacii o pokladnici.
                    if (f_SepType == eSeparatorType.ItemSeparator)
                    {
                        // The first character of an accepted item separator is kept for
                        // MakeReport, GetReceiptInfo and the device info display, e.g.
                        // "item_sep=;" stores ';'.
                        if (f_Value != null)
                        { this.m_ItemSeparator = f_Value[0]; }
                    }
                    break;
                case eSeparatorsError.ReadOnly:
                // When the data side cannot take the value, the value it actually uses is read
                // back into f_Value, so the library gets the same separator as the file. If it
                // reports none, nothing is sent to the library.
                case eSeparatorsError.NotSupported:
                    // musim sa vypocitat a nastavit to co je dostupne, kedze ona nepreferuje zdrojovy subor
                    if (DataIO.GetSeparator(f_SepType, out f_Value) == eSeparatorsError.OK)
                    {
                        if (f_SepType == eSeparatorType.ItemSeparator)
                        {
                            if (f_Value != null)
                            { this.m_ItemSeparator = f_Value[0]; }
                        }
                        if (f_Value == null)
                        { return true; }   // je mozno volat dalsie metody pretoze nie je potrebne nastavovat compu prvok oddelovaca
                    }
                    break;
            }
            // The line separator is never passed to the library. Every other separator must be
            // accepted by SetConfigValue under its own key, e.g. "dec_sep".
            if (
                (f_SepType == eSeparatorType.LineSeparator)
                || this.m_ECR.SetConfigValue(f_SepName, f_Value) == eGRetVal.AllOk
                )
            { return true; }
            return SetLastError(eAppErrors.IncorrectSettingsFile, f_ConfigLineValue, false);
        }
        /// <summary>
        /// Reads "&lt;executable name&gt;.cfg" next to the assembly; for "Evsafen.exe" that is
        /// "Evsafen.cfg". Lines starting with ";" and lines without a "name=" part are ignored.
        /// Key order matters: "file_mode" must come before the separators and "encoding", and "ecr"
        /// needs "country" before it. On most failures f_RetVal is AllOk and the reason is in the
        /// error list.
        /// </summary>
        private bool LoadConfigFile(out eGRetVal f_RetVal)
        {
            // A new library object replaces any earlier one before any config line is read.
            this.m_ECR = new Telbetec.RalriNex.CCommLib();
            string strConfigFile;
            string strLine;
            Telbetec.Utils.CDataFile Parser = new Telbetec.Utils.CDataFile();
            strConfigFile = Assembly.GetExecutingAssembly().Location;
            strConfigFile = strConfigFile.Substring(0, strConfigFile.Length - 3) + "cfg";
            // The parser is opened before the try, and the finally block closes it on every exit
            // from the loop, including the early returns.
            Parser.OpenFile(strConfigFile);
            try
            {
                // Each line is handled as "key=value": the key is lowercased, the value is kept as
                // written.
                while (Parser.ReadLine(out strLine))
                {
                    //linia komentaru (;) sa ignoruje
                    if (strLine.StartsWith(";"))
                    { continue; }    // komentar
                    int iDelimiterPos = strLine.IndexOf('=');
                    // Lines with no '=' or with '=' in first position have no key and are skipped.
                    if (iDelimiterPos < 1)
                    { continue; }    // nie je to riadok typu Nazov=hodnota?
                    string strValue = null;
                    // "key=" leaves strValue null rather than empty, so the handlers below receive
                    // null for an empty value.
                    if ((iDelimiterPos + 1) < strLine.Length)
                    { strValue = strLine.Substring(iDelimiterPos + 1); }
                    string strParam = strLine.Substring(0, iDelimiterPos).ToLower();
                    switch (strParam)
                    {
                        case "country":
                            if (this.m_ECR == null)
                            { this.m_ECR = new Telbetec.RalriNex.CCommLib(); }
                            // The country string goes to the library's Initialize, and it is kept
                            // for the usage text and the log format only after that call succeeds.
                            f_RetVal = m_ECR.Initialize(strValue);
                            if (f_RetVal != eGRetVal.AllOk)
                            { return this.SetLastError(eAppErrors.IncorrectSettingsFile, strLine, false); }
                            this.m_CountryCode = strValue;
                            break;
                        case "file_mode":
                            // Ak je nastaveny niektory z interfaceov preskoc dalsie nastavovanie (pouziva sa command line)
                            if (this.m_DataTableIO != null || this.m_DataSource != null || this.m_DataDestination != null)
                                continue;
                            // A second "file_mode" after a failed first one is refused as a
                            // settings error.
                            if (this.m_DataFileClass != null)
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return this.SetLastError(eAppErrors.IncorrectSettingsFile, strLine, false);
                            }
                            // Uses the register encoding known so far, so it is passed only when
                            // "ecr" came earlier in the file.
                            this.m_DataFileClass = CDataTableFileReceive.CreateFileClass(strValue, SetLastErrorNoLog, this.m_EcrCharacterEncoding, this.m_ECR);
                            if (this.m_DataFileClass == null)
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return this.SetLastError(eAppErrors.IncorrectSettingsFile, strLine, false);
                            }
                            // The mode is stored as well, so DataMode can later build names such
                            // as "PLU:xml".
                            this.DataIOMode = strValue;
                            this.m_DataFileClass.GetInterfaces(out this.m_DataTableIO, out this.m_DataSource, out this.m_DataDestination);
                            break;
                        case "ecr":
                            try
                            {
                                if (this.m_ECR == null)
                                {
                                    f_RetVal = eGRetVal.AllOk;
                                    return false;
                                }
                                // The value must be an integer register id; a non-number throws,
                                // and the catch reports it as a settings error.
                                int EcrUID = int.Parse(strValue);
                                eCashRegisterUID EcrRealUID = (eCashRegisterUID)EcrUID;
                                // The name and the encoding are read right after the selection,
                                // before its result is checked.
                                f_RetVal = m_ECR.SetActiveCashRegister(EcrRealUID);
                                this.m_ECR.GetCashRegisterName(EcrUID, out EcrRealUID, out this.m_EcrName);
                                this.m_ECR.GetDeviceInfo("Encoding", out this.m_EcrCharacterEncoding);
                                if (f_RetVal != eGRetVal.AllOk)
                                {
                                    // A rejected register switches the mode to EcrList, so
                                    // Execute, seeing exit code 1, lists the registers available
                                    // for the configured country.
                                    this.m_OperationMode = eOperationMode.EcrList;
                                    return this.SetLastError(eAppErrors.IncorrectSettingsFile, strLine, false);
                                }
                            }
                            catch
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return this.SetLastError(eAppErrors.IncorrectSettingsFile, strLine, false);
                            }
                            break;
                        case "str_sep":
                            // A rejected separator aborts loading, and SetSeparator has already
                            // recorded the reason.
                            if (!SetSeparator(strParam, eSeparatorType.StringSeparator, strValue, strLine))
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return false;
                            }
                            break;
                        case "dec_sep":
                            if (!SetSeparator(strParam, eSeparatorType.DecimalSeparator, strValue, strLine))
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return false;
                            }
                            // Stored only after both the data side and the library accepted it.
                            this.m_RequestedDecimalSeparator = strValue;
                            break;
                        case "item_sep":
                            if (!SetSeparator(strParam, eSeparatorType.ItemSeparator, strValue, strLine))
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return false;
                            }
                            break;
                        case "line_sep":
                            // "cr", "crlf" and "lf" in any case map to the control characters. An
                            // unknown value is recorded as an error, but the current separator,
                            // "\r\n" by default, is still applied.
                            switch (strValue.ToLower())
                            {
                                case "cr":
                                    this.m_LineSeparator = "\r";
                                    break;
                                case "crlf":
                                    this.m_LineSeparator = "\r\n";
                                    break;
                                case "lf":
                                    this.m_LineSeparator = "\n";
                                    break;
                                default:
                                    SetLastError(eAppErrors.IncorrectSettingsFile, strLine, false);
                                    break;
                            }
                            if (!SetSeparator(strParam, eSeparatorType.LineSeparator, this.m_LineSeparator, strLine))
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return false;
                            }
                            break;
                        case "wait":
                            // "wait=" or a non-integer value leaves the choice automatic, so
                            // Execute waits only after errors. A positive integer forces waiting,
                            // and zero or a negative number suppresses it.
                            if (string.IsNullOrEmpty(strValue))
                            {
                                this.m_WaitAfterComm = null;
                            }
                            else
                            {
                                try
                                {
                                    this.m_WaitAfterComm = (int.Parse(strValue) > 0);
                                }
                                catch
                                {
                                    this.m_WaitAfterComm = null;
                                }
                            }
                            break;
                        case "encoding":
                            // "encoding" must follow "file_mode", because it is applied to the
                            // file class.
                            if (this.m_DataFileClass == null)
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return this.SetLastError(eAppErrors.MisingDataIO_Type, strLine, false);
                            }
                            try
                            {
                                // Encoding.GetEncoding throws for an unknown name, which the catch
                                // turns into a settings error.
                                this.m_Encoding = Encoding.GetEncoding(strValue);
                                this.m_DataFileClass.SetFileEncoding(this.m_Encoding);
                            }
                            catch
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return this.SetLastError(eAppErrors.IncorrectSettingsFile, strLine, false);
                            }
                            break;
                        case "progres_info":
                            // An empty value removes the display and silences step and progress
                            // output; the error list still goes to m_ProgressInfo. Values other
                            // than "con" leave the display unchanged.
                            if (string.IsNullOrEmpty(strValue))
                            {
                                // aktualne je podporovany len "Con"
                                this.SetDisplayInfo(null);
                            }
                            else if (strValue.Equals("con", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The new console display gets the item separator known at this
                                // point; the call after the loop updates it.
                                this.m_ProgressInfo = new CCommProgressInfoCon();
                                this.m_ProgressInfo.SetDevInfoSplitChar(this.m_ItemSeparator);
                                this.SetDisplayInfo(this.m_ProgressInfo);
                            }
                            break;
                        default:
                            if (this.m_ECR == null)
                            {
                                f_RetVal = eGRetVal.AllOk;
                                return this.SetLastError(eAppErrors.IncorrectSettingsFile, strLine, false);
                            }
                            // Any other key goes to the library as it is. A rejected key is
                            // recorded together with the library code, but loading continues.
                            f_RetVal = this.m_ECR.SetConfigValue(strParam, strValue);
                            if (f_RetVal != eGRetVal.AllOk)
                            { this.SetLastError(eAppErrors.IncorrectSettingsFile, string.Format("{0} ( {1} )", f_RetVal, strLine), false); }
                            break;
                    }
                }
            }
            finally
            {
                Parser.Close();
            }
            // Refreshes the split character in case "item_sep" came after "progres_info".
            if (this.m_ProgressInfo != null)
            {
                m_ProgressInfo.SetDevInfoSplitChar(this.m_ItemSeparator);
            }
            // Problems from keys the library rejected exist only in the error list; the method
            // still reports success.
            f_RetVal = eGRetVal.AllOk;
            return (this.m_ECR != null);
        }
        /// <summary>
        /// Shows the register and table names, sets the data direction where one applies, and
        /// dispatches on m_OperationMode. Help and None reach the default branch and return false
        /// with AllOk.
        /// </summary>
        private bool StartComm(out eGRetVal f_RetVal)
        {
            if (this.m_DisplayInfo != null)
            {
                this.m_DisplayInfo.InfoText(eInfoText.EcrName, this.m_EcrName);
                this.m_DisplayInfo.InfoText(eInfoText.TableName, this.m_TableName);
            }
            switch (this.m_OperationMode)
            {
                // -------------------- data READING
                case eOperationMode.Read:
                    // Reading uses false; sending and receipts use true.
                    if (this.m_DataTableIO != null)
                    { this.m_DataTableIO.SetDataMode(false); }
                    if (this.m_DisplayInfo != null)
                    { this.m_DisplayInfo.InfoText(eInfoText.Operation, "r"); }
                    // Logo tables bypass the data file objects, and the logo method reads into the
                    // file named by "/file".
                    if (this.IsGrLogo(this.m_TableName))
                    { return this.ReadGrLogo(out f_RetVal); }
                    // Read needs a destination, normally from "file_mode" or "/mode".
                    if (this.m_DataDestination == null)
                    {
                        f_RetVal = eGRetVal.AllOk;
                        return this.SetLastError(eAppErrors.MissingDataDestination, true);
                    }
                    return this.ReadData(out f_RetVal);
                case eOperationMode.Report:
                    return this.MakeReport(out f_RetVal);
                // -------------------- data SENDING
                case eOperationMode.Send:
                    // Sending uses true.
                    if (this.m_DataTableIO != null)
                    { this.m_DataTableIO.SetDataMode(true); }
                    if (this.m_DisplayInfo != null)
                    { this.m_DisplayInfo.InfoText(eInfoText.Operation, "s"); }
                    // Logo sending also bypasses the data file objects.
                    if (this.IsGrLogo(this.m_TableName))
                    { return this.SendGrLogo(out f_RetVal); }
                    if (this.m_DataSource == null)
                    {
                        f_RetVal = eGRetVal.AllOk;
                        return this.SetLastError(eAppErrors.MissingDataSource, true);
                    }
                    return this.SendData(out f_RetVal);
                case eOperationMode.ClearRecords:
                    if (this.m_DisplayInfo != null)
                    { this.m_DisplayInfo.InfoText(eInfoText.Operation, "c"); }
                    return this.ClearRecords(out f_RetVal);
                case eOperationMode.ClearTable:
                    if (this.m_DisplayInfo != null)
                    { this.m_DisplayInfo.InfoText(eInfoText.Operation, "clear"); }
                    return this.ClearTable(out f_RetVal);
                case eOperationMode.DeviceInfo:
                    return this.ProcessDeviceInfo(out f_RetVal);
                case eOperationMode.EcrList:
                    return this.DisplayCahRegisterList(out f_RetVal);
                case eOperationMode.Receipt:
                    // A receipt uses the sending direction and needs a source file.
                    if (this.m_DataTableIO != null)
                    { this.m_DataTableIO.SetDataMode(true); }
                    if (this.m_DisplayInfo != null)
                    { this.m_DisplayInfo.InfoText(eInfoText.Operation, "receipt"); }
                    if (this.m_DataSource == null)
                    {
                        f_RetVal = eGRetVal.AllOk;
                        return this.SetLastError(eAppErrors.MissingDataSource, true);
                    }
                    return this.ReceiptSend(out f_RetVal);
                // -------------- ostatne operacie nevyzaduju specifikaciu tabulky ?
                default:
                    // No method exists for this mode, so it fails without a library code.
                    f_RetVal = eGRetVal.AllOk;
                    return false;
            }
        }
        /// <summary>
        /// Connects, opens the table, checks that the open result grants writing, clears the index
        /// range from "/c:" and flushes. The finally block closes the table, disconnects and closes
        /// all files on every path, and f_RetVal ends up holding the first error-class result of
        /// all steps.
        /// </summary>
        private bool ClearRecords(out eGRetVal f_RetVal)
        {
            f_RetVal = eGRetVal.AllOk;
            //----------- otvorenie connectu a tabulky do vystupneho suboru
            try // finally blok
            {
                StartFunction(eTextsCodes.Connect, null, true);
                // Connect must return exactly AllOk; anything else, even a warning, ends the
                // operation and logs the result.
                f_RetVal = m_ECR.Connect(null, null);
                if (f_RetVal != eGRetVal.AllOk)
                {
                    //------------- Closing connection. Exiting application
                    return this.EndFunctionErrorLog(f_RetVal);
                }
                this.EndFunction(f_RetVal, null);
                // An unsupported table is also written to the result log, and no open is
                // attempted.
                if (m_ECR.IsTableSupported(this.m_TableName) == false)
                { return this.SetLastError(eAppErrors.TableNotSupported, this.m_TableName, true); }
                StartFunction(eTextsCodes.OpenTable, this.m_TableName, true);
                f_RetVal = this.m_ECR.OpenTable(this.m_TableName);
                this.EndFunction(f_RetVal, null);
                // The open result is a set of bits: it must have no bits outside
                // TableOpenReadAllWriteAll, and it must not be NoMoreDataToRead alone.
                if (((f_RetVal & eGRetVal.TableOpenReadAllWriteAll) != f_RetVal)
                    || f_RetVal == eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.ErrorOpeningTable, f_RetVal, this.m_TableName); }
                // Every bit of NoMoreDataToRead must be present in a valid open result.
                if ((f_RetVal & eGRetVal.NoMoreDataToRead) != eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.ErrorOpeningTable, f_RetVal, this.m_TableName); }
                // If masking with TableOpenReadNoneWriteAll leaves only the NoMoreDataToRead bits,
                // no write right was granted, and the table is reported as read-only.
                if ((f_RetVal & eGRetVal.TableOpenReadNoneWriteAll) == eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.ReadOnlyData, f_RetVal, this.m_TableName); }
                StartFunction(eTextsCodes.ClearRecords, this.m_ClearFilter, true);
                string IndexLower = null, IndexUpper = null;
                // Example: "/c:17" gives bounds 17 and 17, and "/c:1-50" gives 1 and 50; "-5" and
                // "5-" are refused.
                if (SplitRangeToIndexes(this.m_ClearFilter, out IndexLower, out IndexUpper) == false)
                { return false; }   // SetLastError already called
                f_RetVal = m_ECR.ClearRecords(IndexLower, IndexUpper, eClearRecord.PrefferImmediately);
                // When ClearRecords returns CommandAccepted, the log line is written for
                // FlushRecords instead, so the log holds one line for the clear in either case.
                bool bImmediately = f_RetVal == eGRetVal.CommandAccepted;
                if (bImmediately)
                { EndFunction(f_RetVal, null); }
                else
                { EndFunction(f_RetVal, m_DataLog); }
                // An error-class result skips the flush, but the finally block still runs.
                if (IsError(f_RetVal))
                { return false; }

                StartFunction(eTextsCodes.FlushRecords, null, true);
                f_RetVal = m_ECR.FlushRecords();
                if (bImmediately)
                { EndFunction(f_RetVal, m_DataLog); }
                else
                { EndFunction(f_RetVal, null); }
            }
            finally
            {
                // The display is told that cleanup begins before any close call.
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.EnterFinallyBlock(); }
                //---------- Ukoncenie prace s pokladnicnou kniznicou. Zatvorenie vystupneho suboru su
                if (this.m_ECR != null)
                {
                    StartFunction(eTextsCodes.CloseTable, null, true);
                    // In each cleanup step the result replaces f_RetVal only while f_RetVal is not
                    // an error. The first error survives, and an earlier warning is replaced by
                    // later results.
                    eGRetVal f_RetTmp = this.m_ECR.CloseTable();
                    EndFunction(f_RetTmp, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetTmp; }
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    f_RetTmp = this.m_ECR.Disconnect();
                    EndFunction(f_RetTmp, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetTmp; }
                }
                // Files are closed here even when connecting failed.
                CloseDataFile();
            }
            // Warnings count as success.
            return !IsError(f_RetVal);
        }
        /// <summary>
        /// Closes the destination and the source, disposes the destination only when it is a
        /// separate object such as the "/rsp" writer, then closes and disposes the result log and
        /// disposes the file class.
        /// </summary>
        private void CloseDataFile()
        {
            if (this.m_DataDestination != null)
            { this.m_DataDestination.CloseTable(); }
            if (this.m_DataSource != null)
            { this.m_DataSource.CloseTable(); }
            if (this.m_DataDestination != null && this.m_DataSource != this.m_DataDestination)
            { this.m_DataDestination.Dispose(); }
            if (this.m_DataLog != null)
            {
                this.m_DataLog.CloseTable();
                this.m_DataLog.Dispose();
            }
            if (this.m_DataFileClass != null)
            { this.m_DataFileClass.Dispose(); }
            // Clearing these references makes later calls skip the source, table interface, file
            // class and destination.
            this.m_DataSource = null;
            this.m_DataTableIO = null;
            this.m_DataFileClass = null;
            this.m_DataDestination = null;
        }
        /// <summary>
        /// Connects and asks the library to clear the whole table named on the command line,
        /// logging the result. Unlike ClearRecords there is no support check, table open or flush;
        /// the finally block disconnects and closes the files.
        /// </summary>
        private bool ClearTable(out eGRetVal f_RetVal)
        {
            f_RetVal = eGRetVal.AllOk;
            //----------- otvorenie connectu a tabulky do vystupneho suboru
            try
            {
                StartFunction(eTextsCodes.Connect, null, true);
                f_RetVal = m_ECR.Connect(null, null);
                if (f_RetVal != eGRetVal.AllOk)
                {
                    //------------- Closing connection. Exiting application
                    return this.EndFunctionErrorLog(f_RetVal);
                }
                this.EndFunction(f_RetVal, null);
                StartFunction(eTextsCodes.ClearTable, this.m_TableName, true);
                f_RetVal = this.m_ECR.ClearTable(this.m_TableName);
                EndFunction(f_RetVal, m_DataLog);
            }
            finally
            {
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.EnterFinallyBlock(); }
                if (this.m_ECR != null)
                {
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    eGRetVal f_RetTmp = this.m_ECR.Disconnect();
                    EndFunction(f_RetTmp, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetTmp; }
                }
                CloseDataFile();
            }
            return !IsError(f_RetVal);
        }
        /// <summary>
        /// Copies a device table into the destination file in two phases. The first phase connects,
        /// checks support, opens the output file and asks it for a header; it has no finally, so
        /// its failure paths clean up themselves. The second phase opens the library table, settles
        /// the header and filter, reads records one by one into the file and logs each record's
        /// result, and its finally block closes everything.
        /// </summary>
        private bool ReadData(out eGRetVal f_RetVal)
        {
            string strHeader = null;
            #region process PreReadLoop
            try
            {
                StartFunction(eTextsCodes.Connect, null, true);
                f_RetVal = m_ECR.Connect(null, null);
                if (f_RetVal != eGRetVal.AllOk)
                {
                    //------------- Closing connection. Exiting application
                    return this.EndFunctionErrorLog(f_RetVal);
                }
                this.EndFunction(f_RetVal, null);
                if (m_ECR.IsTableSupported(this.m_TableName) == false)
                {
                    this.SetLastError(eAppErrors.TableNotSupported, this.m_TableName, true);
                    f_RetVal = eGRetVal.AllOk;
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    this.EndFunction(m_ECR.Disconnect(), null);
                    return false;
                }
                StartFunction(eTextsCodes.OpenOutput, null, true);
                // The output file is opened under the table name; on failure the connection and
                // the files are closed right here.
                if (m_DataDestination.OpenTable(this.m_TableName) == false)
                {
                    EndFunction(false);
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    EndFunction(m_ECR.Disconnect(), null);
                    CloseDataFile();
                    return false;
                }
                EndFunction(true);
                StartFunction(eTextsCodes.GetHeader, null, true);
                // The output may already supply a header; null means the register's header is used
                // later.
                if (m_DataDestination.GetHeader(out strHeader) == false)
                {
                    f_RetVal = eGRetVal.AllOk;
                    EndFunction(false);
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    EndFunction(m_ECR.Disconnect(), null);
                    CloseDataFile();
                    return false;
                }
                EndFunction(true);
            }
            catch (Exception Exc)
            {
                // Exceptions in the first phase are shown on the display, trimmed of surrounding
                // whitespace.
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.DisplayError(TrimMsg(Exc.Message), false); }
                f_RetVal = eGRetVal.AllOk;
                return false;
            }
            #endregion
            // Stays -1 until the library returns the count.
            int iOutputRecordCount = -1;
            int iRecordNumber = 0;
            f_RetVal = eGRetVal.AllOk;
            string strBlockID = "";
            try
            {

                //------------- Opening requested operation to read
                if (this.DataMode != null)
                { strBlockID = m_TableName + ":" + this.DataMode; }
                else
                { strBlockID = m_TableName; }
                // With "/mode:xml" on table "PLU", the library table opened is "PLU:xml"; other
                // modes open just "PLU".
                StartFunction(eTextsCodes.OpenTable, strBlockID, true);
                f_RetVal = this.m_ECR.OpenTable(strBlockID);
                EndFunction(f_RetVal, null);
                // Same bit checks as in ClearRecords: only known bits, and not NoMoreDataToRead
                // alone.
                if (((f_RetVal & eGRetVal.TableOpenReadAllWriteAll) != f_RetVal)
                    || f_RetVal == eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.ErrorOpeningTable, f_RetVal, this.m_TableName); }
                if ((f_RetVal & eGRetVal.NoMoreDataToRead) != eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.ErrorOpeningTable, f_RetVal, this.m_TableName); }
                // If masking with TableOpenReadAllWriteNone leaves only the NoMoreDataToRead bits,
                // no read right was granted, and the table is reported as write-only.
                if ((f_RetVal & eGRetVal.TableOpenReadAllWriteNone) == eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.WriteOnlyData, f_RetVal, this.m_TableName); }
                if (this.m_RawFileName != null)
                {
                    StartFunction(eTextsCodes.SetRawFile, this.m_RawFileName, true);
                    // The raw copy is requested after the table is open and before any record is
                    // read.
                    f_RetVal = this.m_ECR.SetTableParam("store_raw", this.m_RawFileName);
                    if (IsError(f_RetVal))
                    { return EndFunctionErrorLog(f_RetVal); }
                    EndFunction(f_RetVal, null);
                }
                // Only when the output file had no header is the register's header fetched and
                // written to the file, so both sides hold the same column list.
                if (strHeader == null)
                {
                    StartFunction(eTextsCodes.GetHeader, null, true);
                    f_RetVal = this.m_ECR.GetHeader(out strHeader);
                    if (IsError(f_RetVal))
                    { return EndFunctionErrorLog(f_RetVal); }
                    EndFunction(f_RetVal, null);
                    this.m_DataDestination.SetHeader(strHeader);
                }
                StartFunction(eTextsCodes.SetHeader, null, true);
                // The header goes to the library before any record is read, whether it came from
                // the file or from the register.
                f_RetVal = this.m_ECR.SetHeader(strHeader);
                if (IsError(f_RetVal))
                { return EndFunctionErrorLog(f_RetVal); }
                EndFunction(f_RetVal, null);
                //---------------------------- Setting filter
                string IndexLower, IndexUpper;
                // An empty filter leaves both bounds null, and no SetFilter call is made below.
                if (SplitRangeToIndexes(this.m_DataFilter, out IndexLower, out IndexUpper) == false)
                { return false; }   // SetLastError already called

                if (this.m_DataFilter != null)
                {
                    int iIntervalPos = this.m_DataFilter.IndexOf('-');
                    if (iIntervalPos < 0)
                    {
                        IndexLower = this.m_DataFilter;
                        IndexUpper = IndexLower;
                    }
                    else
                    {
                        if (iIntervalPos == 0 || iIntervalPos + 1 == this.m_DataFilter.Length)
                        { return false; }
                        IndexLower = this.m_DataFilter.Substring(0, iIntervalPos);
                        IndexUpper = this.m_DataFilter.Substring(iIntervalPos + 1);
                    }
                }
                if (IndexLower != null)
                {
                    StartFunction(eTextsCodes.SetFilter, this.m_DataFilter, true);
                    f_RetVal = this.m_ECR.SetFilter(IndexLower, IndexUpper, this.m_NonZeroSale);
                    // The listed filter results are shown on the display but not written to the
                    // result log, and reading continues. Any other non-AllOk result ends reading
                    // with a logged error.
                    switch (f_RetVal)
                    {
                        case eGRetVal.AllOk:
                        case eGRetVal.FilterNotSupportNZeroSale:
                        case eGRetVal.FilterNotSupportRangeNZeroSale:
                        case eGRetVal.FilterOutOfRange:
                        case eGRetVal.FilterNotSupported:
                            EndFunction(f_RetVal, null); // Io all ok, for filter errors analyze just what filter was set
                            break;
                        default:
                            return EndFunctionErrorLog(f_RetVal);
                    }
                }
                //---------Getting # records. Record counts. For progress info
                StartFunction(eTextsCodes.GetRecordCount, null, true);
                // The count only drives the progress display; the loop ends on NoMoreDataToRead.
                iOutputRecordCount = m_ECR.GetRecordCount();
                EndFunction(iOutputRecordCount);
                StartOperationBlock(eTextsCodes.DataReading);
                //------------------------------------ Read data
                StartFunction(eTextsCodes.GetFirstRecord, null, false);
                this.SetupProgressCount(iOutputRecordCount);
                this.DisplayProgress(iRecordNumber);
                string strData, strIndex;
                f_RetVal = this.m_ECR.GetFirstRecord(out strData, out strIndex);
                // An empty table ends here with success, and no record line is logged.
                if (f_RetVal == eGRetVal.NoMoreDataToRead)
                {
                    EndFunction(f_RetVal, null);
                    EndOperationBlock();
                    return true;
                }
                // From here on, each record's result goes to the result log.
                EndFunction(f_RetVal, m_DataLog);
                // Warnings keep the loop running; each one is recorded as CoruptedData with the
                // zero-based record position, e.g. "0: <text>" for a warning on the first record.
                while (IsError(f_RetVal) == false)
                {
                    // If any warning error analyze vmpp\error
                    if (f_RetVal != eGRetVal.AllOk)
                    {
                        string strAppErr;
                        m_ECR.GetErrorText(f_RetVal, out strAppErr);
                        SetLastError(eAppErrors.CoruptedData, string.Format("{0}: {1}", iRecordNumber, strAppErr), false);
                    }
                    iRecordNumber++;
                    this.DisplayProgress(iRecordNumber);
                    // The record is written after the counter moves, so the progress shows records
                    // already received.
                    this.m_DataDestination.SetDataLine(strData, strIndex);
                    StartFunction(eTextsCodes.GetNextRecord, iRecordNumber.ToString(), false);
                    f_RetVal = this.m_ECR.GetNextRecord(out strData, out strIndex);
                    // The end-of-data result is not logged, which leaves exactly one log line per
                    // record read.
                    if (f_RetVal == eGRetVal.NoMoreDataToRead)
                    {
                        EndFunction(f_RetVal, null);
                        break;
                    }
                    EndFunction(f_RetVal, m_DataLog);
                }
                // After the loop, data still held from the last library call is written if both
                // its text and its index are non-empty; this covers a record returned together
                // with the ending code or with an error-class code.
                if (String.IsNullOrEmpty(strData) == false && String.IsNullOrEmpty(strIndex) == false)
                { this.m_DataDestination.SetDataLine(strData, strIndex); }
                EndOperationBlock();
            }
            finally
            {
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.EnterFinallyBlock(); }
                // The destination is closed before the library table and the connection.
                this.m_DataDestination.CloseTable();
                //---------- Ukoncenie prace s pokladnicnou kniznicou. Zatvorenie vystupneho suboru su
                if (this.m_ECR != null)
                {
                    StartFunction(eTextsCodes.CloseTable, null, true);
                    eGRetVal f_RetTmp = this.m_ECR.CloseTable();
                    EndFunction(f_RetTmp, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetTmp; }
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    f_RetTmp = this.m_ECR.Disconnect();
                    EndFunction(f_RetTmp, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetTmp; }
                }
                CloseDataFile();
            }
            return !IsError(f_RetVal);
        }
        /// <summary>
        /// Transfers a graphic logo from the register into the file named by "/file". The library
        /// handles that file itself, so no data interface is opened; the finally block disconnects
        /// and closes the files.
        /// </summary>
        private bool ReadGrLogo(out eGRetVal f_RetVal)
        {
            // Program ussage - logo can not miss file parameter
            f_RetVal = eGRetVal.AllOk;
            // The missing file name is also written to the result log.
            if (String.IsNullOrEmpty(m_DataFileName))
            { return this.SetLastError(eAppErrors.MissingCmdLineParams, "/file:", true); }
            try
            {
                StartFunction(eTextsCodes.Connect, null, true);
                f_RetVal = m_ECR.Connect(null, null);
                if (f_RetVal != eGRetVal.AllOk)
                {
                    //------------- Closing connection. Exiting application
                    return this.EndFunctionErrorLog(f_RetVal);
                }
                EndFunction(f_RetVal, null);
                StartOperationBlock(eTextsCodes.ReceiveGrLogo);
                StartFunction(eTextsCodes.ReceiveGrLogo, null, false);
                // The table name doubles as the logo selector, e.g. "UP_GRLOGO".
                f_RetVal = m_ECR.ReceiveGrLogo(this.m_TableName, this.m_DataFileName);
                EndFunction(f_RetVal, m_DataLog);
                EndOperationBlock();
            }
            finally
            {
                //---------- Ukoncenie prace s pokladnicnou kniznicou. Zatvorenie vystupneho suboru su
                if (m_ECR != null)
                {
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    eGRetVal f_RetTmp = this.m_ECR.Disconnect();
                    EndFunction(f_RetTmp, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetTmp; }
                }
                CloseDataFile();
            }
            return !IsError(f_RetVal);
        }
        /// <summary>
        /// Mirror of ReadGrLogo: sends the logo stored in the "/file" file to the register through
        /// the library.
        /// </summary>
        private bool SendGrLogo(out eGRetVal f_RetVal)
        {
            // Program ussage - logo can not miss file parameter
            f_RetVal = eGRetVal.AllOk;
            // Without "/file" nothing is sent, and the error is logged.
            if (String.IsNullOrEmpty(this.m_DataFileName))
            { return this.SetLastError(eAppErrors.MissingCmdLineParams, "/file:", true); }
            try
            {
                StartFunction(eTextsCodes.Connect, null, true);
                f_RetVal = m_ECR.Connect(null, null);
                if (f_RetVal != eGRetVal.AllOk)
                {
                    //------------- Closing connection. Exiting application
                    return EndFunctionErrorLog(f_RetVal);
                }
                EndFunction(f_RetVal, null);
                StartOperationBlock(eTextsCodes.SendGrLogo);
                StartFunction(eTextsCodes.SendGrLogo, null, false);
                f_RetVal = m_ECR.SendGrLogo(this.m_TableName, this.m_DataFileName);
                EndFunction(f_RetVal, m_DataLog);
                EndOperationBlock();
            }
            finally
            {
                if (m_ECR != null)
                {
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    eGRetVal f_RetTmp = this.m_ECR.Disconnect();
                    EndFunction(f_RetTmp, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetTmp; }
                }
                CloseDataFile();
            }
            return !IsError(f_RetVal);
        }
        /// <summary>
        /// Builds a parameter string and asks the library to run an X or Z report, with an optional
        /// index range from "/filter". Example: with the default tab separator, "/zd /print" sends
        /// "z_report", "day", "print" and "mode_r" joined by tabs. The finally block disconnects
        /// and closes the files.
        /// </summary>
        private bool MakeReport(out eGRetVal f_RetVal)
        {
            f_RetVal = eGRetVal.AllOk;
            try
            {
                if (this.m_DisplayInfo != null && this.m_ReportPeriod != null)
                {
                    // Without a period the operation is not shown; the library then refuses the
                    // report.
                    string strOperation = this.m_ReportType.Substring(0, 1) + this.m_ReportPeriod.Substring(0, 1);
                    m_DisplayInfo.InfoText(eInfoText.Operation, strOperation);
                }
                StartFunction(eTextsCodes.Connect, null, true);
                f_RetVal = this.m_ECR.Connect(null, null);
                if (f_RetVal != eGRetVal.AllOk)
                {
                    //------------- Closing connection. Exiting application
                    return this.EndFunctionErrorLog(f_RetVal);
                }
                this.EndFunction(f_RetVal, null);
                StartFunction(eTextsCodes.MakeReport, null, true);
                // Parts are joined with m_ItemSeparator; the print option appears only when given,
                // and "mode_r" is used when no report mode was chosen.
                StringBuilder Params = new StringBuilder(150);
                Params.Append(this.m_ReportType);
                Params.Append(this.m_ItemSeparator);
                Params.Append(this.m_ReportPeriod);
                Params.Append(this.m_ItemSeparator);
                if (this.m_ReportPrint != null)
                {
                    Params.Append(this.m_ReportPrint);
                    Params.Append(this.m_ItemSeparator);
                }
                if (this.m_ReportMode != null)
                { Params.Append(this.m_ReportMode); }
                else
                { Params.Append("mode_r"); }
                string IndexLower, IndexUpper;
                if (this.m_DataFilter == null)
                {
                    IndexUpper = null;
                    IndexLower = null;
                }
                else
                {
                    // Set in advance, so that a malformed range such as "-5" or "5-" leaves this
                    // code pending when the method returns before calling the library.
                    f_RetVal = eGRetVal.InvalidInputDataMismatch;
                    int iIntervalPos = this.m_DataFilter.IndexOf('-');
                    if (iIntervalPos < 0)
                    {
                        IndexLower = this.m_DataFilter;
                        IndexUpper = this.m_DataFilter;
                    }
                    else
                    {
                        if (iIntervalPos == 0 || iIntervalPos + 1 == this.m_DataFilter.Length)
                        { return false; }
                        IndexLower = this.m_DataFilter.Substring(0, iIntervalPos);
                        IndexUpper = this.m_DataFilter.Substring(iIntervalPos+1);
                    }
                }
                // The library receives the table name together with the parameters and the range
                // bounds.
                f_RetVal = this.m_ECR.MakeReport(this.m_TableName, Params.ToString(), IndexLower, IndexUpper);
                this.EndFunction(f_RetVal, m_DataLog);
                // Only an exact AllOk counts as success here, so even a warning makes the report
                // fail.
                if (f_RetVal != eGRetVal.AllOk)
                { return false; }
                return true;
            }
            finally
            {
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.EnterFinallyBlock(); }
                if (this.m_ECR != null)
                {
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    eGRetVal f_RetTmp = this.m_ECR.Disconnect();
                    EndFunction(f_RetTmp, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetTmp; }
                }
                CloseDataFile();
            }
        }
        /// <summary>
        /// Only results classed as AllOk or Warning pass; DataError, CriticalError, Unknown and any
        /// other class count as errors. Every operation uses it to decide whether to stop and which
        /// result to keep.
        /// </summary>
        private bool IsError(eGRetVal f_ErrCode)
        {
            switch (this.m_ECR.GetErrorType(f_ErrCode))
            {
                case eErrTypes.AllOk:
                case eErrTypes.Warning:
                    return false;
                case eErrTypes.DataError:
                case eErrTypes.CriticalError:
                case eErrTypes.Unknown:
                default:
                    return true;
            }
        }
        /// <summary>
        /// True for any result not classed AllOk; EndFunction combines it with IsError to find pure
        /// warnings.
        /// </summary>
        private bool IsWarningError(eGRetVal f_ErrCode)
        {
            switch (this.m_ECR.GetErrorType(f_ErrCode))
            {
                case eErrTypes.AllOk:
                    return false;
                case eErrTypes.Warning:
                case eErrTypes.DataError:
                case eErrTypes.CriticalError:
                case eErrTypes.Unknown:
                default:
                    return true;
            }
        }
        /// <summary>
        /// Sends the records of the input file to the register. The first phase connects, opens the
        /// source under the table name, counts its records, checks support and reads the required
        /// header, and its failures disconnect directly. The second phase opens the library table
        /// for writing, passes the header, optionally clears a range, sends each line and flushes.
        /// Its finally block closes the table, disconnects and closes the files.
        /// </summary>
        private bool SendData(out eGRetVal f_RetVal)
        {
            //--------------------------------- Get header
            string strHeader = null;
            int iOutputRecordCount = 0;
            try
            {
                StartFunction(eTextsCodes.Connect, null, true);
                f_RetVal = m_ECR.Connect(null, null);
                if (f_RetVal != eGRetVal.AllOk)
                {
                    //------------- Closing connection. Exiting application
                    return this.EndFunctionErrorLog(f_RetVal);
                }
                EndFunction(f_RetVal, null);
                StartFunction(eTextsCodes.OpenInput, null, true);
                if (m_DataSource.OpenTable(this.m_TableName) == false)
                {
                    EndFunction(false);
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    EndFunction(m_ECR.Disconnect(), null);
                    CloseDataFile();
                    f_RetVal = eGRetVal.AllOk;
                    return false;
                }
                // The record count is used only for the progress display.
                if (m_DataSource.GetDataCount(out iOutputRecordCount) == false)
                {

                    EndFunction(iOutputRecordCount);
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    EndFunction(m_ECR.Disconnect(), null);
                    CloseDataFile();
                    f_RetVal = eGRetVal.AllOk;
                    return false;
                }
                EndFunction(iOutputRecordCount);
                // Support is checked after the source file was opened and counted.
                if (m_ECR.IsTableSupported(this.m_TableName) == false)
                {
                    this.SetLastError(eAppErrors.TableNotSupported, this.m_TableName, true);
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    this.EndFunction(m_ECR.Disconnect(), null);
                    f_RetVal = eGRetVal.AllOk;
                    return false;
                }
                if (m_DataSource.GetHeader(out strHeader) == false)
                {
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    EndFunction(m_ECR.Disconnect(), null);
                    f_RetVal = eGRetVal.AllOk;
                    return false;
                }
                // A source without a header ends the operation, because the second phase has
                // nothing to pass to SetHeader.
                if (strHeader == null)   // Header is required
                {
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    EndFunction(m_ECR.Disconnect(), null);
                    f_RetVal = eGRetVal.AllOk;
                    return false;
                }
            }
            catch (Exception Exc)
            {
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.DisplayError(TrimMsg(Exc.Message), false); }
                StartFunction(eTextsCodes.Disconnect, null, true);
                EndFunction(m_ECR.Disconnect(), null);
                f_RetVal = eGRetVal.AllOk;
                return false;
            }
            f_RetVal = eGRetVal.AllOk;
            eGRetVal f_RetVal2;
            int iRecordNumber = 0;
            string strBlockID;
            try
            {
                bool ImediateNewData = false;
                if (this.DataMode != null)
                { strBlockID = m_TableName + ":" + this.DataMode; }
                else
                { strBlockID = m_TableName; }
                StartFunction(eTextsCodes.OpenTable, strBlockID, true);
                f_RetVal = this.m_ECR.OpenTable(strBlockID);
                this.EndFunction(f_RetVal, null);
                if (((f_RetVal & eGRetVal.TableOpenReadAllWriteAll) != f_RetVal)
                    || f_RetVal == eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.ErrorOpeningTable, f_RetVal, this.m_TableName); }
                if ((f_RetVal & eGRetVal.NoMoreDataToRead) != eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.ErrorOpeningTable, f_RetVal, this.m_TableName); }
                // If masking with TableOpenReadNoneWriteAll leaves only the NoMoreDataToRead bits,
                // no write right was granted.
                if ((f_RetVal & eGRetVal.TableOpenReadNoneWriteAll) == eGRetVal.NoMoreDataToRead)
                { return SetLastError(eAppErrors.ReadOnlyData, f_RetVal, this.m_TableName); }
                StartFunction(eTextsCodes.SetHeader, null, true);
                f_RetVal = this.m_ECR.SetHeader(strHeader);
                if (IsError(f_RetVal))
                { return EndFunctionErrorLog(f_RetVal); }
                this.EndFunction(f_RetVal, null);
                // Reset so that a warning from SetHeader does not become the send result.
                f_RetVal = eGRetVal.AllOk;
                ImediateNewData = false;
                // The clear runs before sending, e.g. "/s /c:0" clears records and then programs
                // the file's records.
                if (this.m_ClearFilter != null)
                { //----------- Realizacia ClearFilteru a ziskania indexov vleznom intervale
                    StartFunction(eTextsCodes.ClearRecords, null, true);
                    string IndexLower = null, IndexUpper = null;
                    if (this.SplitRangeToIndexes(this.m_ClearFilter, out IndexLower, out IndexUpper) == false)
                    { return false; }   // SetLastError already called
                    f_RetVal = m_ECR.ClearRecords(IndexLower, IndexUpper, eClearRecord.PrefferImmediately);
                    // When the clear is answered with CommandAccepted, the final flush gets
                    // logged.
                    ImediateNewData = f_RetVal == eGRetVal.CommandAccepted;
                    if (IsError(f_RetVal))
                    { return EndFunctionErrorLog(f_RetVal); }
                    EndFunction(f_RetVal, null);
                }
                StartOperationBlock(eTextsCodes.DataSending);
                //------------------------------------ Write / Read data
                this.SetupProgressCount(iOutputRecordCount);
                this.DisplayProgress(iRecordNumber);
                string strData, strIndex;
                // Each file line goes to SetRecord, one log line per record. The loop ends at the
                // end of the file or at the first error-class result.
                while (m_DataSource.GetDataLine(out strData, out strIndex))
                {
                    StartFunction(eTextsCodes.SetRecord, strData, false);
                    f_RetVal = this.m_ECR.SetRecord(strData, strIndex);
                    // Any CommandAccepted marks the flush for logging.
                    if (f_RetVal == eGRetVal.CommandAccepted)
                    { ImediateNewData = true; }
                    EndFunction(f_RetVal, m_DataLog);
                    if (IsError(f_RetVal))
                    { break; }
                    iRecordNumber++;
                    this.DisplayProgress(iRecordNumber);
                }
                {
                    // When the newest recorded error is DataFileDataError, its text is rewritten
                    // with the one-based number of the line being read. Example: after 4 sent
                    // records it becomes "5: = '<text>'", or "[ 5 ]" when there was no text. The
                    // ++ and -- leave iRecordNumber unchanged.
                    if (GetLastError() == eAppErrors.DataFileDataError)
                    {
                        string strAppErr = GetLastErrorText();
                        // iRecordNumber - the last line send to EXE has not been reported properly.
                        // Incorrect data in this message causes SetDataLine to return ErrDataFileDataError
                        // Thuis there is need so ask the specific SetDataLine code, which is in the text.
                        iRecordNumber++;
                        if (String.IsNullOrEmpty(strAppErr))
                        { strAppErr = string.Format("[ {0} ]", iRecordNumber); }
                        else
                        { strAppErr = string.Format("{0}: = '{1}'", iRecordNumber, strAppErr); }
                        iRecordNumber--;
                        this.SetLastErrorText(eAppErrors.DataFileDataError, strAppErr, true);
                    }
                }
                EndOperationBlock();
                StartFunction(eTextsCodes.FlushRecords, null, true);
                // The flush always runs; its result is logged only if some step was answered with
                // CommandAccepted.
                f_RetVal2 = m_ECR.FlushRecords();
                if (ImediateNewData)
                { EndFunction(f_RetVal2, m_DataLog); }
                else
                { EndFunction(f_RetVal2, null); }
                // The flush result is kept only when no error came before it.
                if (!this.IsError(f_RetVal))
                { f_RetVal = f_RetVal2; }
            }
            finally
            {
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.EnterFinallyBlock(); }
                // The source is closed before the library table and the connection.
                m_DataSource.CloseTable();
                //---------- Ukoncenie prace s pokladnicnou kniznicou. Zatvorenie vystupneho suboru su
                if (this.m_ECR != null)
                {
                    StartFunction(eTextsCodes.CloseTable, null, true);
                    f_RetVal2 = this.m_ECR.CloseTable();
                    EndFunction(f_RetVal2, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetVal2; }
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    f_RetVal2 = this.m_ECR.Disconnect();
                    EndFunction(f_RetVal2, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetVal2; }
                }
                CloseDataFile();
            }
            return !IsError(f_RetVal);
        }
        /// <summary>
        /// Sells items by replaying the source file as receipt commands. It reads the source before
        /// connecting, then opens a receipt with the requested mode and type and sends each line.
        /// Lines starting with "!" instead query receipt data into the response file. It flushes
        /// when needed, and its finally block closes the receipt, disconnects and closes the files.
        /// </summary>
        private bool ReceiptSend(out eGRetVal f_RetVal)
        {
            int iOutputRecordCount = 0;
            try
            {
                // The receipt source is read without a header line and without an index column.
                this.m_DataFileClass.SetConfigValue("disable_header", "1");
                this.m_DataFileClass.SetConfigValue("test_add_index", "0");
                StartFunction(eTextsCodes.OpenInput, null, true);
                // The source is opened under the fixed name "receipt".
                if (this.m_DataSource.OpenTable("receipt") == false)
                {
                    EndFunction(false);
                    f_RetVal = eGRetVal.AllOk;
                    return false;
                }
                if (this.m_DataSource.GetDataCount(out iOutputRecordCount) == false)
                {
                    EndFunction(iOutputRecordCount);
                    CloseDataFile();
                    f_RetVal = eGRetVal.AllOk;
                    return false;
                }
                EndFunction(iOutputRecordCount);
                StartFunction(eTextsCodes.Connect, null, true);
                f_RetVal = m_ECR.Connect(null, null);
                if (f_RetVal != eGRetVal.AllOk)
                {
                    //------------- Closing connection. Exiting application
                    CloseDataFile();
                    // A failed connect closes the files itself, because this part has no finally.
                    return this.EndFunctionErrorLog(f_RetVal);
                }
                EndFunction(f_RetVal, null);
            }
            catch (Exception Exc)
            {
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.DisplayError(TrimMsg(Exc.Message), false); }
                StartFunction(eTextsCodes.Disconnect, null, true);
                EndFunction(m_ECR.Disconnect(), null);
                f_RetVal = eGRetVal.AllOk;
                return false;
            }
            f_RetVal = eGRetVal.AllOk;
            eGRetVal f_RetVal2;
            int iRecordNumber = 0;
            try
            {
                // extracting mode and type information
                int iModeSeparatorPos = this.m_ReceiptMode.IndexOf(':');
                string strMode, strType;
                strType = this.m_ReceiptMode;
                strMode = "";
                if (iModeSeparatorPos > 0)
                {
                    strMode = this.m_ReceiptMode.Substring(0, iModeSeparatorPos);
                    strType = this.m_ReceiptMode.Substring(iModeSeparatorPos + 1);
                }
                StartFunction(eTextsCodes.OpenReceipt, this.m_ReceiptMode, true);
                f_RetVal = m_ECR.OpenReceipt(strMode, strType);
                if (this.IsError(f_RetVal))
                {
                    EndFunctionErrorLog(f_RetVal);
                    // The error text is rebuilt from the parts: "TRAINING:refund" gives
                    // "receipt:TRAINING:refund", "X:" gives "receipt:X", and an empty mode with
                    // type "sale" gives "receipt:???:sale".
                    if (string.IsNullOrEmpty(strType))
                    {
                        if (string.IsNullOrEmpty(strMode))
                        { strType = string.Format("receipt"); }
                        else
                        { strType = string.Format("receipt:{0}", strMode); }
                    }
                    else if (string.IsNullOrEmpty(strMode))
                    { strType = string.Format("receipt:???:{0}", strType); }
                    else
                    { strType = string.Format("receipt:{0}:{1}", strMode, strType); }
                    return this.SetLastError(eAppErrors.CommandNotSupported, strType, false);
                }
                EndFunction(f_RetVal, null);
                // Reset, so that a warning from OpenReceipt does not become the final result.
                f_RetVal = eGRetVal.AllOk;
                StartOperationBlock(eTextsCodes.DataSending);
                //------------------------------------ Write / Read data
                SetupProgressCount(iOutputRecordCount);
                this.DisplayProgress(iRecordNumber);
                string strData, strIndex;
                bool ImediateNewData = false;
                while (m_DataSource.GetDataLine(out strData, out strIndex))
                {
                    // A line of at least two characters starting with "!" is an info query, e.g.
                    // "!Total" calls GetReceiptInfo("Total"). A lone "!" is sent as an ordinary
                    // command.
                    if (
                        (string.IsNullOrEmpty(strData) == false)
                        && strData.Length >= 2
                        && strData.StartsWith("!") == true
                        )
                    {
                        // Nastala situacia ze nasledujuca operacia je operacia pozadujuca informacie
                        StartFunction(eTextsCodes.GetReceiptInfo, strData, false);
                        f_RetVal = this.GetReceiptInfo(strData.Substring(1));
                        EndFunction(f_RetVal, m_DataLog);
                        // Info errors are logged but do not stop the receipt. A successful query
                        // that is not CommandAccepted clears the flush flag.
                        if (!this.IsError(f_RetVal))
                        { ImediateNewData = (f_RetVal == eGRetVal.CommandAccepted); }
                    }
                    else
                    {
                        StartFunction(eTextsCodes.SendReceiptCommand, strData, false);
                        f_RetVal = this.m_ECR.ReceiptCommand(strData, strIndex);
                        EndFunction(f_RetVal, m_DataLog);
                        if (f_RetVal == eGRetVal.CommandAccepted)
                        { ImediateNewData = true; }
                        // An error-class result from a receipt command stops the loop.
                        if (IsError(f_RetVal))
                        { break; }
                    }
                    iRecordNumber++;
                    this.DisplayProgress(iRecordNumber);
                } // while
                // Flushes only after a CommandAccepted answer, and the flush is logged under the
                // GetReceiptInfo label.
                if (ImediateNewData)
                {
                    // ak by nastal zapis riadku do datoveho suboru s odpovedami, tak by som mu strData a strIndex
                    // zadal aj plantne hodnoty
                    // pozaduje flush
                    StartFunction(eTextsCodes.GetReceiptInfo, strData, false);
                    f_RetVal2 = this.m_ECR.FlushRecords();
                    EndFunction(f_RetVal2, m_DataLog);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetVal2; }
                }
                // The same renumbering of DataFileDataError as in SendData, using the one-based
                // number of the line being read.
                if (GetLastError() == eAppErrors.DataFileDataError)
                {
                    string strAppErr = GetLastErrorText();
                    // iRecordNumber - the last line send to EXE has not been reported properly.
                    // Incorrect data in this message causes SetDataLine to return ErrDataFileDataError
                    // Thuis there is need so ask the specific SetDataLine code, which is in the text.
                    iRecordNumber++;    // RecordNumber is shifted by one (before send record and the move cursor)
                    if (String.IsNullOrEmpty(strAppErr))
                    { strAppErr = string.Format("[ {0} ]", iRecordNumber); }
                    else
                    { strAppErr = string.Format("{0}: = '{1}'", iRecordNumber, strAppErr); }
                    iRecordNumber--;
                    this.SetLastErrorText(eAppErrors.DataFileDataError, strAppErr, true);
                }
                EndOperationBlock();
            }
            finally
            {
                if (this.m_DisplayInfo != null) { this.m_DisplayInfo.EnterFinallyBlock(); }
                // The source is closed before the receipt and the connection.
                this.m_DataSource.CloseTable();
                //---------- Ukoncenie prace s pokladnicnou kniznicou. Zatvorenie vystupneho suboru su
                if (this.m_ECR != null)
                {
                    StartFunction(eTextsCodes.CloseReceipt, null, true);
                    f_RetVal2 = this.m_ECR.CloseReceipt();
                    EndFunction(f_RetVal2, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetVal2; }
                    StartFunction(eTextsCodes.Disconnect, null, true);
                    f_RetVal2 = this.m_ECR.Disconnect();
                    EndFunction(f_RetVal2, null);
                    if (!IsError(f_RetVal))
                    { f_RetVal = f_RetVal2; }
                }
                CloseDataFile();
            }
            return !IsError(f_RetVal);
        }
        /// <summary>
        /// Queries "&lt;command&gt;\GetHead" for a field list, then "&lt;command&gt;\&lt;field&gt;"
        /// for each field, and writes the header plus one data row through SaveReceiptInfo. Example
        /// with a tab separator: header "Total\tCash\t" yields the fields "Total" and "Cash" and
        /// the row "v1\tv2\t".
        /// </summary>
        private eGRetVal GetReceiptInfo(string f_Command)
        {
            //------------- Get header
            string strHeader;
            eGRetVal f_RetVal = this.m_ECR.GetDeviceInfo(f_Command + "\\GetHead", out strHeader);
            if (f_RetVal != eGRetVal.AllOk)
                return f_RetVal;
            // Trailing separators are trimmed first, so no empty field name is queried.
            string[] strHeaderItems = strHeader.TrimEnd(m_ItemSeparator).Split(m_ItemSeparator);
            StringBuilder strData = new StringBuilder(150);
            int iUnknownItemCount = 0;
            int iTotalItemCount = 0;
            foreach (string strItemName in strHeaderItems)
            {
                eGRetVal f_RetVal2;
                string strItemValue;
                //------------- Get value for header item
                f_RetVal2 = this.m_ECR.GetDeviceInfo(f_Command + "\\" + strItemName, out strItemValue);
                // Unknown fields are counted; UnknownVariable becomes the pending result only
                // while nothing else is pending.
                if (f_RetVal2 == eGRetVal.UnknownVariable)
                {
                    iUnknownItemCount++;
                    if (f_RetVal == eGRetVal.AllOk)
                    { f_RetVal = f_RetVal2; }
                }
                else if (f_RetVal2 != eGRetVal.AllOk)
                {
                    // Another non-OK code replaces a pending AllOk or UnknownVariable. An
                    // error-class code stops the loop before that field is added.
                    if (f_RetVal == eGRetVal.UnknownVariable || f_RetVal == eGRetVal.AllOk)
                    { f_RetVal = f_RetVal2; }
                    if (this.IsError(f_RetVal2))
                    {
                        f_RetVal = f_RetVal2;
                        break;
                    }
                }
                //------------- add output records
                strData.Append(strItemValue);
                strData.Append(m_ItemSeparator);
                iTotalItemCount++;
            }
            // The row is saved even after an early stop. A failed save becomes ErrorSavingDataFile
            // only when nothing worse is pending.
            if (this.SaveReceiptInfo(strHeader, strData.ToString()) == false)
            {
                if (f_RetVal == eGRetVal.UnknownVariable || f_RetVal == eGRetVal.AllOk)
                { return eGRetVal.ErrorSavingDataFile; }
            }
            // No need to check - all uknown
            if (f_RetVal == eGRetVal.UnknownVariable && iUnknownItemCount == iTotalItemCount)
            {
                // This code is returned only when every queried field was unknown.
                return eGRetVal.UnknownAllHeaderItems;
            }

            return f_RetVal;
        }
        /// <summary>
        /// Writes the header and one data line to the response destination and returns true only
        /// when both writes succeed. It returns false when there is no destination, and it opens
        /// the table with a null name on each call.
        /// </summary>
        private bool SaveReceiptInfo(string f_Header, string f_Data)
        {
            if (this.m_DataDestination == null)
                return false;
            this.m_DataDestination.OpenTable(null);
            bool bHeader = this.m_DataDestination.SetHeader(f_Header);
            bool bData = this.m_DataDestination.SetDataLine(null, f_Data);
            return bHeader && bData;
        }
        /// <summary>
        /// Announces a step on the display, labelled through GetText, and passes f_InitFnct on. An
        /// EndFunction overload closes each step.
        /// </summary>
        private void StartFunction(eTextsCodes f_FunctName, string f_Param, bool f_InitFnct)
        {
            if (this.m_DisplayInfo != null)
            { this.m_DisplayInfo.StartFunction(GetText(f_FunctName), f_Param, f_InitFnct); }
        }
        /// <summary>
        /// Opens a display block that groups many steps, such as a whole record loop.
        /// </summary>
        private void StartOperationBlock(eTextsCodes f_FunctionBlock)
        {
            if (this.m_DisplayInfo != null)
            { this.m_DisplayInfo.StartOperationBlock(GetText(f_FunctionBlock)); }
        }
        /// <summary>
        /// Closes the block opened by StartOperationBlock.
        /// </summary>
        private void EndOperationBlock()
        {
            if (this.m_DisplayInfo != null)
            { this.m_DisplayInfo.EndOperationBlock(); }
        }
        /// <summary>
        /// Ends the current display step with the library's text and classification. When a log is
        /// passed, it also appends one result line. In full mode the line is "&lt;code&gt;:
        /// &lt;text&gt;", or just the text when the text equals the code number; in short mode it
        /// is the number alone.
        /// </summary>
        private void EndFunction(eGRetVal f_RetVal, IDataDestination f_DataLog)
        {
            string strDescription;
            bool bError, bWarning;
            // Without a library object, any non-AllOk result counts as both an error and a
            // warning.
            bError = (f_RetVal != eGRetVal.AllOk);
            bWarning = bError;
            if (Object.ReferenceEquals(this.m_ECR, null)) // may be null during last error output
            { strDescription = f_RetVal.ToString(); }
            else
            {
                this.m_ECR.GetErrorText(f_RetVal, out strDescription);

                // Before warning errors mapping with unknow types.
                // Analyze error code returned by ECR component and base on it decide
                // what type of error it is. Also normalize warnings to non error warnings.
                bError = this.IsError(f_RetVal);
                // A result counts as a warning only when it is not AllOk and not an error.
                bWarning = this.IsWarningError(f_RetVal) && !bError;
            }
            if (Object.ReferenceEquals(this.m_DisplayInfo, null) == false)
            { m_DisplayInfo.EndFunction(strDescription, bError, bWarning); }
            if (Object.ReferenceEquals(f_DataLog, null) == false)
            {
                switch (this.m_FullDataLogMode)
                {
                    // A null mode logs the same way as full text.
                    case null:
                    case true:
                        if (String.Equals(((int)f_RetVal).ToString(), strDescription))
                        { f_DataLog.SetDataLine(null, strDescription); }
                        else
                        { f_DataLog.SetDataLine(null, string.Format("{0}: {1}", (int)f_RetVal, strDescription)); }
                        break;
                    case false:
                        f_DataLog.SetDataLine(null, string.Format("{0}", (int)f_RetVal));
                        break;
                }
            }
        }
        /// <summary>
        /// Logs the result to the result log and returns false, so callers can write "return
        /// EndFunctionErrorLog(...)".
        /// </summary>
        private bool EndFunctionErrorLog(eGRetVal f_RetVal)
        {
            this.EndFunction(f_RetVal, this.m_DataLog);
            return false;
        }
        private void EndFunction()
        {
            if (this.m_DisplayInfo != null)
            { m_DisplayInfo.EndFunction(); }
        }
        /// <summary>
        /// Shows a count as plain text, never as an error or a warning.
        /// </summary>
        private void EndFunction(int f_RetVal)
        {
            if (this.m_DisplayInfo != null)
            { m_DisplayInfo.EndFunction(f_RetVal.ToString(), false, false); }
        }
        /// <summary>
        /// Shows a success flag as the text "True" or "False", never as an error.
        /// </summary>
        private void EndFunction(bool f_RetVal)
        {
            if (this.m_DisplayInfo != null)
            { m_DisplayInfo.EndFunction(f_RetVal.ToString(), false, false); }
        }
        /// <summary>
        /// Sets the total used by later DisplayProgress calls.
        /// </summary>
        private void SetupProgressCount(int f_Count)
        {
            if (this.m_DisplayInfo != null)
            { this.m_DisplayInfo.SetupProgressCount(f_Count); }
        }
        /// <summary>
        /// Reports the number of records handled so far.
        /// </summary>
        private void DisplayProgress(int f_ActPos)
        {
            if (this.m_DisplayInfo != null)
            { this.m_DisplayInfo.DisplayProgress(f_ActPos); }
        }
        /// <summary>
        /// Metoda vykonavajuca prikazy na CashRegister.
        /// </summary>
        /// <param name="f_args">Argumenty prikazovej riadky.
        /// Metoda vracia:
        /// 0 - Vykonanie klucoveho prikazu bolo uspesne;
        /// 1 - sa vrati ak nebol pritomny konfiguracny subor;
        /// 2 - ak nebol zadany ziaden prikaz alebo bola zadana napoveda (? /help);
        /// 3 - ak vykonanie operacie s pokladnicou zlyhalo
        /// </param>
        /// <returns></returns>
        public int Execute(string[] f_args)
        {
            // Nastavenie defaultnej funkcie pre zobrazovanie informacii
            // behom pripajania a pouzitia pokladnice. Mozno ne
            int iRetVal = 0;
            // Each run starts with an empty error list.
            this.ClearErrors();
            eGRetVal f_RetVal = eGRetVal.AllOk;
            // A console display is created only when none was set with SetDisplayInfo; the config
            // file may still replace or remove it.
            if (this.m_DisplayInfo == null)
            {
                this.m_ProgressInfo = new CCommProgressInfoCon();
                m_ProgressInfo.SetDevInfoSplitChar(this.m_ItemSeparator);
                this.SetDisplayInfo(this.m_ProgressInfo);
            }

            // A mode already set on this instance by an earlier run leads straight to the usage
            // text with code 2, without reading the configuration.
            if (this.m_OperationMode != eOperationMode.None)
            { iRetVal = 2; }   // necita sa ani config file
            else if (LoadConfigFile(out f_RetVal) == false)
            { iRetVal = 1; }    //------ Nenajdeny konfiguracny subor
            else if (SplitParams(f_args) == false)
            {
                // A parsing failure, including a missing table or operation, gives code 2 and the
                // usage text below.
                f_RetVal = eGRetVal.AllOk;
                iRetVal = 2;    //------ nebol zadany ziaden prikaz alebo bol zadany help
            }
            else
            {
                // Errors from parsing, such as unknown options, are shown and cleared before the
                // operation runs, so the later display holds only operation errors.
                DisplayLastError(); // We don't want to display messages after ? (HELP)
                ClearErrors();
                if (this.StartComm(out f_RetVal) == false)
                {
                    iRetVal = 3;
                }
            }
            // Shows any remaining error entries, then the final library result when it is an error
            // or a warning.
            DisplayLastError();
            this.DisplayLastError(f_RetVal);
            // The usage text appears for help and for code 2.
            if (m_OperationMode == eOperationMode.Help || iRetVal == 2) {
                DisplayUssage();
            }
            else if (this.m_OperationMode == eOperationMode.EcrList && iRetVal == 1)
            { this.DisplayCahRegisterList(out f_RetVal); }
            // Ukoncovacie veci
            try
            {
                // Exceptions thrown while disposing the library are ignored.
                if (this.m_ECR != null)
                {
                    this.m_ECR.Dispose();
                }
            }
            catch { }
            // Cakam na stlacenie klavesy.
            while (Console.KeyAvailable)
            { Console.ReadKey(true); }
            // Key presses already waiting were discarded just before, so an earlier key press
            // cannot end the wait below.
            Console.WriteLine();
            Console.WriteLine();
            bool bKeyWaitRequired;
            // "/wait" or a positive "wait" key forces the wait, and "/no_wait" or a zero value
            // suppresses it. Otherwise Execute waits only when errors were recorded or the final
            // result is error-class.
            if (this.m_WaitAfterComm == true)
            { bKeyWaitRequired = true; }
            else if (this.m_WaitAfterComm == false)
            { bKeyWaitRequired = false; }
            else
            { bKeyWaitRequired = ((this.m_ErrorCount > 0) || this.IsError(f_RetVal)); }
            if (bKeyWaitRequired)
            {
                Console.WriteLine(GetText(eTextsCodes.PressAnyKey));
                Console.ReadKey(true);
            }
            // 0 is success, 1 a configuration failure, 2 a parsing failure or usage request, and 3
            // a failed operation.
            return iRetVal;
        }
        /// <summary>
        /// Tab until "item_sep" changes it; it joins report parameters and splits receipt info
        /// fields.
        /// </summary>
        private char m_ItemSeparator = '\t';
        /// <summary>
        /// CRLF until "line_sep" changes it.
        /// </summary>
        private string m_LineSeparator = "\r\n";
        /// <summary>
        /// Null means automatic; the "wait" config key and the "/wait" and "/no_wait" arguments set
        /// it.
        /// </summary>
        private bool? m_WaitAfterComm = null;
        /// <summary>
        /// Example: "17" gives bounds "17" and "17", "1-50" gives "1" and "50", and null gives two
        /// nulls with true, meaning no range. "-5" and "5-" return false. Only the first '-'
        /// splits, so "1-5-9" gives "1" and "5-9".
        /// </summary>
        private bool SplitRangeToIndexes(string f_RangeFilter, out string f_LowerIndex, out string f_UpperIndex)
        {
            f_LowerIndex = null;
            f_UpperIndex = null;
            if (f_RangeFilter != null)
            {
                int iIntervalPos = f_RangeFilter.IndexOf('-');
                if (iIntervalPos < 0)
                {
                    f_LowerIndex = f_RangeFilter;
                    f_UpperIndex = f_LowerIndex;
                }
                else
                {
                    if (iIntervalPos == 0 || iIntervalPos + 1 == f_RangeFilter.Length)
                    { return false; }
                    f_LowerIndex = f_RangeFilter.Substring(0, iIntervalPos);
                    f_UpperIndex = f_RangeFilter.Substring(iIntervalPos + 1);
                }
            }
            return true;
        }
        /// <summary>
        /// Trims whitespace around an exception message; null and empty are returned unchanged.
        /// </summary>
        private static string TrimMsg(string msg)
        {
            if (String.IsNullOrEmpty(msg))
            { return msg; }
            return msg.Trim();
        }
        /// <summary>
        /// Allocates fresh arrays of c_ErrorCount slots and empties the list.
        /// </summary>
        private void ClearErrors()
        {
            this.m_ErrorCodesList = new eAppErrors[CComApp.c_ErrorCount];
            this.m_ErrorTextList = new string[CComApp.c_ErrorCount];
            this.m_ErrorCount = 0;
        }
        private bool ReplaceLastError(eAppErrors f_OldError, eAppErrors f_NewError)
        {
            if (this.m_ErrorCount == 0 || this.m_ErrorCodesList == null)
            { return false; }
            if (this.m_ErrorCodesList[this.m_ErrorCount - 1] != f_OldError)
            { return false; }
            if (f_NewError == eAppErrors.AllOk)
            {
                this.m_ErrorCount--;
            }
            else
            {
                this.m_ErrorCodesList[this.m_ErrorCount - 1] = f_NewError;
                this.m_ErrorTextList[this.m_ErrorCount - 1] = null;
            }
            return true;
        }
        private bool ReplaceLastError(eAppErrors f_NewError)
        {
            if (this.m_ErrorCount == 0 || this.m_ErrorCodesList == null)
            { return false; }
            if (f_NewError == eAppErrors.AllOk)
            {
                this.m_ErrorCount--;
            }
            else
            {
                this.m_ErrorCodesList[this.m_ErrorCount - 1] = f_NewError;
                this.m_ErrorTextList[this.m_ErrorCount - 1] = null;
            }
            return true;
        }
        /// <summary>
        /// Shows each entry, oldest first, as "&lt;ErrorName&gt; &lt;text&gt;" and then ends the
        /// list with DisplayError(null). It returns false when there is nothing to show or no
        /// console display exists.
        /// </summary>
        private bool DisplayLastError()
        {
            if (this.m_ErrorCount == 0 || this.m_ErrorCodesList == null)
            { return false; }
            if (m_ProgressInfo == null)
            { return false; }
            for (int iI = 0; iI < this.m_ErrorCount; iI++)
            {
                this.m_ProgressInfo.DisplayError(this.m_ErrorCodesList[iI].ToString() + " " + this.m_ErrorTextList[iI], false);
            }
            this.m_ProgressInfo.DisplayError(null, false);
            return true;
        }
        /// <summary>
        /// Returns the detail text of the newest entry, or null when the list is empty.
        /// </summary>
        private string GetLastErrorText()
        {
            if (this.m_ErrorCount == 0 || this.m_ErrorCodesList == null)
            { return null; }
            return this.m_ErrorTextList[this.m_ErrorCount - 1];
        }
        private void DisplayLastError(eGRetVal f_ErrorCode)
        {
            bool bError = true;
            bool bWarning = false;
            // An AllOk result with recorded errors is not shown again, because the list already
            // covered it.
            if (f_ErrorCode == eGRetVal.AllOk && this.m_ErrorCount != 0)
            { bError = false; }
            string strDescription;
            if (Object.ReferenceEquals(this.m_ECR, null) == false) // may be null during last error output
            {
                this.m_ECR.GetErrorText(f_ErrorCode, out strDescription);
                // With a library, the result is shown only when it is classed as an error or as a
                // warning.
                if (!IsError(f_ErrorCode))
                { bError = false; bWarning = IsWarningError(f_ErrorCode); }
            }
            else
            {
                strDescription = f_ErrorCode.ToString();
                // Without a library, the result counts as an error only when all AnyError bits are
                // set.
                bError = (f_ErrorCode & eGRetVal.AnyError) == eGRetVal.AnyError;
            }
            if (bError || bWarning)
            { m_ProgressInfo.DisplayError(strDescription, bWarning); }
        }
        /// <summary>
        /// Vypis prikazovej riadky.
        /// </summary>
        private void DisplayUssage()
        {
            // A missing country defaults to "gb", and the default is stored in the field.
            if (String.IsNullOrEmpty(this.m_CountryCode))
            { this.m_CountryCode = "gb"; }
            // "sk" and "cz" get the Slovak text; every other country gets the English text.
            switch (this.m_CountryCode.ToLower())
            {
                case "sk":
                case "cz":
                    System.Console.WriteLine("\r\n" +
                        "Použitie programu:\r\n" +
                        "  Evsafen.exe /?\r\n" +
                        "  Evsafen.exe /devinfo\r\n" +
                        "  Evsafen.exe /ecrlist\r\n" +
                        "  Evsafen.exe table /operation [parameters]\r\n" +
                        "  Evsafen.exe gr_logo /operation /file:meno_súboru\r\n" +
                        "  Evsafen.exe  /receipt:mód:typ  /file:meno_vstupného_súboru [/rsp:meno_info_súboru]\r\n" +
                        "\r\n" +
                        "Pričom:\r\n" +
                        "  - \"table\" je názov tabuľky dát, s\u00A0ktorou sa má pracovať.\r\n" +
                        "\r\n" +
                        "  - \"operation\" je požadovaná operácia (jedna z\u00A0následujúcich možností):\r\n" +
                        "    - /r - čítanie dát z\u00A0pokladnice,\r\n" +
                        "    - /s - posielanie dát zo súboru do pokladnice,\r\n" +
                        "    - /zd - vykonanie dennej uzávierky,\r\n" +
                        "    - /zm - vykonanie mesačnej/periodickej uzávierky.\r\n" +
                        "    - /clear - Vymaž žurnálovú tabuľku.\r\n" +
                        "    - /c:rozsah - Príkaz je platný len pre programovateľné tabuľky.\r\n" +
                        "                - Vymazanie záznamov v\u00A0požadovanom rozsahu indexov.\r\n" +
                        "                  Napríklad: /c:17 /c:1-50 /c:0 (0 = všetky záznamy)\r\n" +
                        "                - Tento príkaz je možné kombinovať s\u00A0operáciou /s. Potom\r\n" +
                        "                  bude zmazaný rozsah záznamov resp. celá tabuľka \r\n" +
                        "                  (s\u00A0výnimkou nových záznamov) pri operácii posielania \r\n" +
                        "                  dát do pokladnice.\r\n" +
                        "    Nie všetky operácie musia byť podporované všetkými tabuľkami.\r\n" +
                        "\r\n" +
                        "  - špeciálne operácie\r\n" +
                        "    - /? - Informácie o použití programu.\r\n" +
                        "    - /receipt - Predaj položiek z počítača na pokladnici.\r\n" +
                        "               - Doplňujúce hodnoty \"mód:typ\" špecifikuje mód pokladnice\r\n" +
                        "                 ako aj typ účtenky. Módy predaja sú \"REGISTRATION\" pre\r\n" +
                        "                 klasický predaj, alebo \"TRAINING\" pre tréningový režim.\r\n" +
                        "                 Typu predaja môže byť: \"sale\" (klasický predaj), \"refund\"\r\n" +
                        "                 (režim vrátenia tovaru) a\u00A0\"correct\" (opravná účtenka).\r\n" +
                        "                 V\u00A0aktuálnej verzii bude podporovaný len klasický predaj.\r\n" +
                        "    - /devinfo - Zobrazenie informácii o\u00A0pripojenej pokladnici.\r\n" +
                        "                 (Tento parameter nevyžaduje zadanie tabuľky.)\r\n" +
                        "    - /ecrlist - Zobrazí zoznam podporovaných pokladníc pre zvolenú krajinu.\r\n" +
                        "                 (Krajina je zadaná v konfiguračnom súbore.)\r\n" +
                        "\r\n" +
                        "  - \"gr_logo\" udáva typ grafického loga. Pokladnica môže mať horné (up_grlogo)\r\n" +
                        "    a dolné (down_grlogo) grafické logo. Skutočná podpora príslušného\r\n" +
                        "    grafického loga je závisla na type a verzii pokladnice.\r\n" +
                        "\r\n" +
                        "\r\n" +
                        "  - \"parameters\" sú doplňujúce možnosti/parametre operácii:\r\n" +
                        "    - /filter:rozsah - je nastavenie filtra pre čítanie z\u00A0pokladnice.\r\n" +
                        "                       Rozsah je možné nastaviť jednym číslom, alebo dvomi\r\n" +
                        "                       číslami oddelenými znakom \"-\". (Príklad: \'10-50\').\r\n" +
                        "    - /file:meno_súboru - Nastavenie mena dátového súboru pre čítanie/zápis.\r\n" +
                        "    - /store_raw:meno_súboru - umožňuje nastaviť ukladanie žurnálov \r\n" +
                        "                 v\u00A0nespracovanej podobe na disk. Do zadaného mena súboru\r\n" +
                        "                 komunikačná knižnica automaticky doplní dátum a\u00A0číslo \r\n" +
                        "                 exportu ak sú tieto potrebné pre overenie platnosti žurnálu.\r\n" +
                        "                 Ak nie je možné určiť tieto údaje je obsah uložený priamo\r\n" +
                        "                 do zvoleného súboru. Táto forma žurnálov je potrebná na\r\n" +
                        "                 overenie ich pravosti (nezmenenosti) podľa digitálneho\r\n" +
                        "                 podpisu uloženom v\u00A0pokladnici.\r\n" +
                        "    - /result:meno_súboru - umožňuje nastaviť ukladanie výsledkov vykonávania\r\n" +
                        "              jednotlivých operácii do logovacieho súboru. Pri programovaní,\r\n" +
                        "              čítaní údajov z pokladnice a predaji položiek je ku každému\r\n" +
                        "              spracovavanému riadku dátového súboru uložený jeden riadok\r\n" +
                        "              v súbore logu. Ak riadok obsahuje kód chyby, potom príslušný\r\n" +
                        "              riadok nebol spracovaný. Dátový riadok vstupného súboru, ktorý\r\n" +
                        "              nemá v log súbore vlastný výsledok, znamená to, že daný riadok\r\n" +
                        "              vôbec nebol spracovaný. Riadok navyše môže byť použitý v prípade\r\n" +
                        "              ak komunikácia prebieha až po blokoch (na konci celku).\r\n" +
                        "    - /rsp:meno_súboru - Nastavenie mena dátového súboru kam sa budú ukladať\r\n" +
                        "           prijaté informácie od pokladnice počas komunikácie. Tento režim\r\n" +
                        "           sa používa pri predaji, ak užívateľ požiada zvolí (zdrojový súbor\r\n" +
                        "           obsahuje) príkaz zistenia informácii o predaji.\r\n" +
                        "    - /no_print | /print | /print_journal | /print_receipt | /print_both\r\n" +
                        "           Určuje režim tlače uzávierky. Ak uzávierka neumožňuje nastaviť\r\n" +
                        "           režim tlače je parameter ignorovaný. Možné je použiť len jeden\r\n" +
                        "           z\u00A0týchto parametrov. Je možné zvoliť pásku, na ktorú vytlačená.\r\n" +
                        "           (Len pre pokladnice, ktoré podporujú tlač len na jednu pásku.)\r\n" +
                        "    - /mode:mód_dát - Týmto parametrom je možné prepnúť režim dát.\r\n" +
                        "                      Možné režimy sú: XML a RAW. Tieto režimy môžu byť\r\n" +
                        "                      použiteľné len pre čítanie dát. Parameter má prednosť\r\n" +
                        "                      pred nastavením v\u00A0konfiguračnom súbore.\r\n" +
                        "                      XML - Spôsobí, že výstup bude uložený do XML formátu.\r\n" +
                        "                      RAW - Výstup je určený pre žurnálové správy. V\u00A0tomto\r\n" +
                        "                            režime sú dáta ukladané presne vo rome ako ich\r\n" +
                        "                            posiela pokladnica.  Režim nie je ekvivalentom\r\n" +
                        "                            parametra \"/store_raw\". Prijaté riadky žurnálu\r\n" +
                        "                            sú ukladané jediného súboru a\u00A0nie sú rozdelené,\r\n" +
                        "                            do jednotlivých častí,  ako je to potrebné pre\r\n" +
                        "                            overenie žurnálu podľa kontrolných súm z\u00A0FM.\r\n" +
                        "                      NUL - Prázdne dáta, alebo výstup nikam. Prijaté dáta\r\n" +
                        "                            nie sú nikam ukladané. Tento mód je vhodný pri\r\n" +
                        "                            kombinácii  s\u00A0parametrom \"/store_raw:\", aby sa\r\n" +
                        "                            žurnál neukladal dvojmo ak to nie je potrebné.\r\n" +
                        "\r\n");
                    break;
                default:
                    System.Console.WriteLine("\r\n" +
                        "Program ussage:\r\n" +
                        "  Evsafen.exe /?\r\n" +
                        "  Evsafen.exe /devinfo\r\n" +
                        "  Evsafen.exe /ecrlist\r\n" +
                        "  Evsafen.exe table_name /operation [parameters]\r\n" +
                        "  Evsafen.exe gr_logo /operation /file:file_name\r\n" +
                        "  Evsafen.exe /receipt:mode:type /file:source_file_name [/rsp:response_file_name]\r\n" +
                        "\r\n" +
                        "Where:\r\n" +
                        "  - \"table_name\" is data table name to work with.\r\n" +
                        "\r\n" +
                        "  - \"operation\" is requested operation with data (one of following options):\r\n" +
                        "    - /r - read data from cash register,\r\n" +
                        "    - /s - send data to cash register,\r\n" +
                        "    - /zd - make daily Z report,\r\n" +
                        "    - /zm - make monthly/periodical Z report.\r\n" +
                        "    - /clear - Clear journal table.\r\n" +
                        "    - /c:range - Valid only for programable tables.\r\n" +
                        "               - Clear (remove/reset) record(s) within given range.\r\n" +
                        "                 Examples: /c:10 /c:1-50 /c:0 (0 = all records)\r\n" +
                        "               - This command can be used also with /s operation. In this case\r\n" +
                        "                 record(s) will be cleared (excepting new programmed records)\r\n" +
                        "                 with send operation.\r\n" +
                        "  Not all operations are supported by all tables.\r\n" +
                        "  \r\n" +
                        "  - Special operation\r\n" +
                        "    - /? - Ussage information\r\n" +
                        "    - /receipt - Sale items from PC. The \"mode:type\" parameters specifies\r\n" +
                        "                 cash register mode and type of receipt. Supported modes are:\r\n" +
                        "                 \"REGISTRATION\" (normal sale) and \"TRAINING\" (training mode).\r\n" +
                        "                 Receipt types: \"sale\" is standard sale of items, \"refund\"\r\n" +
                        "                 is refund receipt, and \"correct\" is correction mode receipt.\r\n" +
                        "                 Current version support only one receipt type (\"sale\").\r\n" +
                        "    - /devinfo - Display device info for connected cash register.\r\n" +
                        "                 (This parameter do not require selected table.)\r\n" +
                        "    - /ecrlist - Display cash register list for country selected in cfg file.\r\n" +
                        "  \r\n" +
                        "  - \"gr_logo\" select specific graphic logo. Possible values are: \r\n" +
                        "              - upper graphics logo (\"up_grlogo\") and \r\n" +
                        "              - bottom graphics logo (\"down_grlogo\").\r\n" +
                        "              Support of graphisc logo is specific to type and version\r\n" +
                        "              of cash register.\r\n" +
                        "  \r\n" +
                        "  - \"parameters\" are additionals parametrs for commands:\r\n" +
                        "    - /filter:range - This command allows to select filter/range for readed \r\n" +
                        "                      data from cash register. Select range as one number for\r\n" +
                        "                      one PLU, or two as numbers separated by character \'-\'\r\n" +
                        "                      (example: \'/filter:10-50\' or \'/filter:55\').\r\n" +
                        "    - /file:file_name - Select custom/different file name for reading/writing.\r\n" +
                        "    - /store_raw:file_name - allows to ser file for storing of journal in raw\r\n" +
                        "                 form to disc. Raw form is identical to data stored in ECR and\r\n" +
                        "                 is necessary for verification of digital signed journals.\r\n" +
                        "                 If the cash register sends information of sale date and export\r\n" +
                        "                 number of journal are these numbers automaticaly added to the\r\n" +
                        "                 given file name.\r\n" +
                        "    - /result:file_name - allows to set the file name of the log file.\r\n" +
                        "              A log file stores the results of the execution of each command\r\n" +
                        "              and/or operation. A log line is stored for each line for\r\n" +
                        "              programming commands, reading data commands and selling of items.\r\n" +
                        "              If the line contains an error code, then the corresponding line\r\n" +
                        "              was not processed. This also applies when there is not\r\n" +
                        "              a corresponding log line for data file.\r\n" +
                        "              Additional line in log file can be found/used when the\r\n" +
                        "              communication is a block communication (real data transfer\r\n" +
                        "              is at the end of group programming).\r\n" +
                        "    - /rsp:file_name - Select responfile file to store data received durring \r\n" +
                        "           communication. This file is used only for receipt mode to store\r\n" +
                        "           information about sale received from cash register. Informations\r\n" +
                        "           are received only if these are requestet in source data/cmd file.\r\n" +
                        "    - /no_print | /print | /print_journal | /print_receipt | /print_both\r\n" +
                        "           Select print mode. Disable (no_print), or enable. It is possible\r\n" +
                        "           to select side, or both, to print report.\r\n" +
                        "           It is possible to use only one of these parameters in one command.\r\n" +
                        "           This parameter can be ignored if the cash register do not support\r\n" +
                        "           selected print mode. In this case default print mode will be used.\r\n" +
                        "    - /mode:data_mode - This parameter set mode for data transfer and files.\r\n" +
                        "                      Available modes are: XML and RAW. These modes are\r\n" +
                        "                      read-only modes. If this parameter is set, config file\r\n" +
                        "                      value for data file is ignored.\r\n" +
                        "                      XML - Data infput (saved files) will be in XML format.\r\n" +
                        "                      RAW - This mode is dedicated for journal reports.\r\n" +
                        "                            In this mode are data stored in extact same form \r\n" +
                        "                            as they are send from cash register. This mode is\r\n" +
                        "                            not replacement for parameter \"/store_raw\", because\r\n" +
                        "                            all data are stored into one file and are not \r\n" +
                        "                            separated to parts required for verification of\r\n" +
                        "                            digital signing of journals stored in FM.\r\n" +
                        "                      NUL - No output. All received data are discarded, no data\r\n" +
                        "                            are stored to disc. This mode is suitable for use\r\n" +
                        "                            with \"/store_raw:\" parameter in order not to store\r\n" +
                        "                            journal twice to disc if it is not necessary.\r\n" +
                        "\r\n");
                    break;
            }
        }
        /// <summary>
        /// Formats a log line as "!&lt;number&gt;: {Name}", followed by " [ text ]" when a
        /// description is given; the doubled braces print literal braces. Example:
        /// TableNotSupported with "PLU" gives "!&lt;number&gt;: {TableNotSupported} [ PLU ]".
        /// </summary>
        private string GetErrorMsg(eAppErrors f_Error, string f_AddDescription)
        {
            if (String.IsNullOrEmpty(f_AddDescription))
            { return string.Format("!{0}: {{{1}}}", (int)f_Error, f_Error); }
            return string.Format("!{0}: {{{1}}} [ {2} ]", (int)f_Error, f_Error, f_AddDescription);
        }
        /// <summary>
        /// Replaces the text of the newest entry only when that entry has the given code, and logs
        /// the new text on request.
        /// </summary>
        private bool SetLastErrorText(eAppErrors f_Error, string f_AddDescription, bool f_bLogError)
        {
            if (this.m_ErrorCount == 0 || this.m_ErrorCodesList == null)
            { return false; }
            if (this.m_ErrorCodesList[this.m_ErrorCount - 1] != f_Error)
            { return false; }
            this.m_ErrorTextList[this.m_ErrorCount - 1] = f_AddDescription;
            if (f_bLogError && Object.ReferenceEquals(this.m_DataLog, null) == false)
            {
                this.m_DataLog.SetDataLine(null, GetErrorMsg(f_Error, f_AddDescription));
            }
            return true;
        }
        private bool SetLastError(eAppErrors f_Error, string f_AddDescription, bool f_bLogError)
        {
            // The arrays are created on first use, so SetLastError works even before Execute calls
            // ClearErrors.
            if (this.m_ErrorCount == 0 || this.m_ErrorCodesList == null)
            { this.ClearErrors(); }
            // When the list is full, entries 1 to 14 move down one slot and the new error
            // overwrites the last slot; otherwise the count grows by one.
            if (this.m_ErrorCount == this.m_ErrorCodesList.Length)
            {
                for (int iI = 1; iI < this.m_ErrorCount; iI++)
                {
                    this.m_ErrorCodesList[iI - 1] = this.m_ErrorCodesList[iI];
                    this.m_ErrorTextList[iI - 1] = this.m_ErrorTextList[iI];
                }
            }
            else
            {
                this.m_ErrorCount++;
            }
            this.m_ErrorCodesList[this.m_ErrorCount - 1] = f_Error;
            this.m_ErrorTextList[this.m_ErrorCount - 1] = f_AddDescription;
            if (f_bLogError && Object.ReferenceEquals(this.m_DataLog, null) == false)
            {
                this.m_DataLog.SetDataLine(null, GetErrorMsg(f_Error, f_AddDescription));
            }
            // Always false, so callers can write "return SetLastError(...)" in methods that return
            // bool.
            return false;
        }
        /// <summary>
        /// Callback handed to the file classes so they can record errors without writing to the
        /// result log.
        /// </summary>
        private void SetLastErrorNoLog(eAppErrors f_Error, string f_AddDescription)
        {
            this.SetLastError(f_Error, f_AddDescription, false);
        }
        /// <summary>
        /// Records the error without detail text.
        /// </summary>
        private bool SetLastError(eAppErrors f_Error, bool f_bLogError)
        {
            return this.SetLastError(f_Error, null, f_bLogError);
        }
        /// <summary>
        /// First logs the library code together with the application error, then records the error
        /// without a second log line. In full mode the line reads "&lt;code&gt;:
        /// {ErrorOpeningTable} &lt;text&gt;"; in short mode it is the code alone, and nothing is
        /// written for AllOk.
        /// </summary>
        private bool SetLastError(eAppErrors f_Error, eGRetVal f_ErrorCode, string f_AddDescription)
        {
            if (Object.ReferenceEquals(this.m_DataLog, null) == false)
            {
                string strDescription;
                if (Object.ReferenceEquals(this.m_ECR, null))
                { strDescription = f_ErrorCode.ToString(); }
                else
                { this.m_ECR.GetErrorText(f_ErrorCode, out strDescription); }
                switch (this.m_FullDataLogMode)
                {
                    case null:
                    case true:
                        if (String.Equals(((int)f_ErrorCode).ToString(), strDescription))
                        { this.m_DataLog.SetDataLine(null, string.Format("{0}: {{{1}}}", (int)f_ErrorCode, f_Error)); }
                        else
                        { this.m_DataLog.SetDataLine(null, string.Format("{0}: {{{1}}} {2}", (int)f_ErrorCode, f_Error, strDescription)); }
                        break;
                    case false:
                        if (f_ErrorCode != eGRetVal.AllOk)
                        { this.m_DataLog.SetDataLine(null, string.Format("{0}", (int)f_ErrorCode)); }
                        break;
                }
            }
            return this.SetLastError(f_Error, f_AddDescription, false);
        }
        /// <summary>
        /// AllOk when the list is empty; otherwise the newest code.
        /// </summary>
        private eAppErrors GetLastError()
        {
            if (this.m_ErrorCount == 0 || this.m_ErrorCodesList == null)
            { return eAppErrors.AllOk; }
            return this.m_ErrorCodesList[this.m_ErrorCount - 1];
        }
        /// <summary>
        /// Skonvertuje enum kod statusu na zakodovanu hodnotu pre zobrazenie na obrazovke.
        /// </summary>
        /// <param name="f_TextCode">Kod, ktorý sa má rozpýtať.</param>
        /// <returns>Rozpýtaný text.</returns>
        private string GetText(eTextsCodes f_TextCode)
        {
            // The enum name is the displayed label, e.g. Connect shows as "Connect".
            return f_TextCode.ToString();
        }
        private bool ProcessDeviceInfo(out eGRetVal f_RetVal)
        {
            //---------------- Ziskanie info o pokladnici
            string strListElements = "ecr_name\tcountry_id\tsw_version\tprotocol_version\tfiscal_type\tserial_num\tfiscal";
            string[] listItems = strListElements.Split('\t');
            string strData;
            foreach (string strItemName in listItems)
            {
                f_RetVal = this.m_ECR.ReceiveDeviceInfo(strItemName, out strData);
            }
            string strDevices;
            // With a null name the library returns the list of info items; passing that list back
            // returns their values, which are shown as a header row and a data row.
            f_RetVal = this.m_ECR.ReceiveDeviceInfo(null, out strDevices);
            if (f_RetVal != eGRetVal.AllOk)
            { return false; }
            f_RetVal = this.m_ECR.ReceiveDeviceInfo(strDevices, out strData);
            if (f_RetVal != eGRetVal.AllOk)
            { return false; }
            if (m_DisplayInfo != null)
            {
                m_DisplayInfo.InfoText(eInfoText.EcrInfoHeader, strDevices);
                m_DisplayInfo.InfoText(eInfoText.EcrInfoData, strData);
            }
            return true;
        }
        private bool DisplayCahRegisterList(out eGRetVal f_RetVal)
        {
            // Stays UnknownError when there is no display or no register to list.
            f_RetVal = eGRetVal.UnknownError;
            if (this.m_DisplayInfo == null)
            { return false; }
            // Names are fetched for ids 1 to the count. Example: a count of 3 makes iCount 4 and
            // the loop run for 1, 2 and 3. A count of 0 skips the loop, and the method then
            // returns false.
            int iCount = this.m_ECR.GetCashRegisterCount() + 1;
            int iI;
            for (iI = 1; iI < iCount; iI++)
            {
                eCashRegisterUID eUid;
                string strName;
                f_RetVal = m_ECR.GetCashRegisterName(iI, out eUid, out strName);
                if (f_RetVal != eGRetVal.AllOk)
                { break; }
                m_DisplayInfo.InfoText(eInfoText.EcrInfoHeader, ((int)eUid).ToString());
                m_DisplayInfo.InfoText(eInfoText.EcrInfoData, strName);
            }
            // True once at least the first name was fetched, because any successful pass leaves iI
            // above 1.
            return iI > 1;
        }
        #region pub metody
        /// <summary>
        /// Nastavenie Interface do ktoreho sa nasledne zapisuju textove hlasky a informacie
        /// o preprave/priprave dat.
        /// </summary>
        /// <param name="f_DisplayInfo">Instancia zapisovaca informacii.</param>
        public void SetDisplayInfo(ICommProgressInfo f_DisplayInfo)
        {
            // Null silences step and progress output; DisplayLastError keeps using m_ProgressInfo.
            this.m_DisplayInfo = f_DisplayInfo;
        }
        #endregion
        /// <summary>
        /// All setup happens in Execute, so a new instance is unconfigured.
        /// </summary>
        public CComApp()
        {
        }
        /// <summary>
        /// None means no operation argument was given; ClearRecords is set only when "/c:" appears
        /// without another operation.
        /// </summary>
        private enum eOperationMode : int
        {
            None = 0,
            Read = 1,
            Send = 2,
            Report = 3,
            ClearRecords = 4,
            ClearTable = 5,
            Receipt = 6,
            Help = 7,
            DeviceInfo = 8,
            EcrList = 9,
        }
        /// <summary>
        /// GetText turns these names into the labels passed to the display.
        /// </summary>
        private enum eTextsCodes : int
        {
            OK = 0,
            PressAnyKey = 1,
            OpenOutput = 2,
            OpenInput = 3,
            Connect = 4,
            OpenTable = 5,
            OpenReceipt = 6,
            GetHeader = 7,
            SetHeader = 8,
            ClearRecords = 9,
            ClearTable = 10,
            WriteFirstLine = 11,
            SetFilter = 12,
            GetRecordCount = 13,
            GetRecord = 14,
            GetFirstRecord = 15,
            GetNextRecord = 16,
            SetRecord = 17,
            SendReceiptCommand = 18,
            GetReceiptInfo = 19,
            FlushRecords = 20,
            CloseTable = 21,
            CloseReceipt = 22,
            Disconnect = 23,
            MakeReport = 24,
            DataReading = 25,
            DataSending = 26,
            ReceiveGrLogo = 27,
            SendGrLogo = 28,
            SetRawFile = 29,
        }
    }
}
