namespace Telbetec.RalriNex
{
using System;
using System.Text;
using System.IO;

using System.Threading;

/// в <summary>
/// Base class for communication protocol between application and ECR device
/// </summary>
internal abstract class CAppProtocol : IDisposable
{
    /// <summary>
    /// This is the number of slots in the array filled by SplitReportType: period, report type,
    /// register state and print mode.
    /// </summary>
    protected const byte c_ReportTypesCount = 4;
    ///в <summary>
    ///¬число одновременно сохран€емых кодов и текстов ошибок.
    ///</summary>
    protected const int c_ErrorCount = 15;

    protected eAppCommStates m_CommunicationState;
    protected FileStream m_DataFile;
    protected string m_CurrentDataTable;
    protected CLinkProtocol m_LinkProtocol;
    protected IDeviceInfo m_DeviceInfo;
    protected bool m_IsTableReadOnly;
    protected CTableInfo m_TableInfo;

    protected ICashRegList m_EcrTypesList;

    protected ITextBinConvert m_TextDataConvert;
    protected CHeaderDataList m_HeaderData;
    protected IIOConvNumTxt m_NumTxt;

    protected AutoResetEvent m_AbortEndCommEvent;
    protected int m_AbortTimeOut;

    /// <summary>
    /// ссылка на дополнительный регистратор вызовов
    /// </summary>
    private IAppCallLog m_AppCallLog;
    /// <summary>
    /// уровень регистрации вызовов
    /// </summary>
    protected eFunctionLevel m_FunctionLevel;


    /// <summary>
    /// Flag that <see cref="GetDeviceInfo"/>  is active after a request for the protocol header. 
    /// </summary>
    protected bool m_LastRequestSearchDevInfHeader;

    ///в <summary>
    ///Ќомера последних произошедших ошибок.
    ///</summary>
    protected eGRetVal[] m_ErrorCodesList;
    ///в <summary>
    ///“ексты последних произошедших ошибок.
    ///</summary>
    protected string[] m_ErrorTextList;
    ///в <summary>
    ///„исло выставленных кодов ошибок.
    ///</summary>
    protected int m_ErrorCount;


    public abstract eGRetVal Connect(string f_Name, string f_Password);
    public abstract eGRetVal Disconnect();

    public abstract eGRetVal ReceiveDeviceInfo(string f_Header, out string f_ReceivedData);

    protected abstract CTableInfo CreateTableInfo();
    public abstract eGRetVal OpenTable(string f_TableName);
    public abstract eGRetVal SetTableParam(string f_Name, string f_Value);
    public abstract eGRetVal CloseTable();
    public abstract eGRetVal FlushRecords();
    public abstract eGRetVal ClearTable(string f_TableName);
    protected abstract bool IsIndexReadOnly(int nRecordIndex);
    protected abstract int GetMaxRecorID();
    public abstract eGRetVal GetHeader(out string f_Header);
    public abstract eGRetVal SetHeader(string f_Header);

    public abstract eGRetVal ClearRecords(string f_LowerRecordIndex, string f_UpperRecordIndex, eClearRecord f_DeleteMode);
    public abstract int GetRecordCount();
    public abstract eGRetVal SetFilter(string f_LowerIndex, string f_UpperIndex, bool f_NonZeroSale);

    public abstract eGRetVal GetFirstRecord(out string f_RecordIndex, out string f_RecordData);
    public abstract eGRetVal GetNextRecord(out string f_RecordIndex, out string f_RecordData);
    public abstract eGRetVal GetRecord(string f_RecordIndex, out string f_RecordData);
    public abstract eGRetVal SetRecord(string f_RecordIndex, string f_RecordData);

    protected abstract eGRetVal CreateLinkProtocol(string f_LinkProtocolSettings);

    public abstract eGRetVal MakeReport(string f_ReportName, string f_Mode, string f_RangeMin, string f_RangeMax);
    public abstract eGRetVal SetDateTime();

    public abstract bool SupportFunction(string f_FnctName);
    public abstract bool SupportReport(string f_ReportName, string f_Mode, string f_RangeMin, string f_RangeMax);

    public abstract eGRetVal ReceiveGrLogo(string f_LogoType, string f_FileName);
    public abstract eGRetVal SendGrLogo(string f_LogoType, string f_FileName);

    protected abstract bool IsTableOpen();

    public abstract eGRetVal OpenReceipt(string f_ReceiptMode, string f_ReceiptType);
    public abstract eGRetVal GetReceiptHeader(string f_Command, out string f_Header);
    public abstract eGRetVal ReceiptCommand(string f_Command, string f_Parameters);
    public abstract eGRetVal CloseReceipt();


    internal ITextBinConvert GetDataConvert()
    {
        return m_TextDataConvert;
    }


    public CAppProtocol()
    {
        // CreateTableInfo is abstract and is called from the base constructor, so a derived
        // override runs before the derived class's own constructor body and field initialisers.
        m_TableInfo = CreateTableInfo();
        m_NumTxt = new CIOConvNumTxt();
        // SetLastError is passed in as a callback, so errors that the header parser reports end up
        // in this object's error history.
        m_HeaderData = new CHeaderDataList(m_NumTxt, SetLastError);
    }


    public virtual void Dispose()
    {
    }

    public void SetAppCallLog(IAppCallLog f_AppCallLog)
    {
        m_AppCallLog = f_AppCallLog;
    }

    /// <summary>
    /// зарегистрировать начало функции
    /// </summary>
    /// <param name="f_FunctionLevel">уровень данного вызова функции</param>
    /// <param name="f_FunctionName">им€ вызванной функции</param>
    /// <param name="f_Params">параметры</param>
    protected void EnterFunction(eFunctionLevel f_FunctionLevel, string f_FunctionName, params string[] f_Params)
    {
        // Every logged entry point clears this flag, so it stays set only until the next call that
        // goes through EnterFunction.
        m_LastRequestSearchDevInfHeader = false;
        // A call is logged only when its level is at or below the configured level. With
        // m_FunctionLevel at External, Internal1 and Debug calls are skipped.
        if (m_AppCallLog != null && f_FunctionLevel <= m_FunctionLevel)
            m_AppCallLog.EnterFunction(f_FunctionName, f_Params);
    }

    /// <summary>
    /// зарегистрировать выход из функции
    /// возвращает тот же код <paramref name="f_GlobalErrorType"/> с вызовом ненулевых <see cref="SetLastError(eGRetVal)"/>
    /// </summary>
    /// <param name="f_FunctionLevel">уровень данного вызова функции</param>
    /// <param name="f_GlobalErrorType">код результата</param>
    /// <param name="f_Params">параметры</param>
    protected eGRetVal LeaveFunction(eFunctionLevel f_FunctionLevel, eGRetVal f_GlobalErrorType, params string[] f_Params)
    {
        if (m_AppCallLog != null && f_FunctionLevel <= m_FunctionLevel)
            m_AppCallLog.LeaveFunction(f_GlobalErrorType, f_Params);
        // The result code is also pushed into the error history. AllOk is filtered out there, and
        // the same code is returned unchanged.
        return SetLastError(f_GlobalErrorType);
    }

    /// <summary>
    /// зарегистрировать выход из функции
    /// возвращает тот же код <paramref name="f_ReturnValue"/> с вызовом ненулевых <see cref="SetLastError(eGRetVal)"/>
    /// </summary>
    /// <param name="f_FunctionLevel">уровень данного вызова функции</param>
    /// <param name="f_ReturnValue">возвращаемый результат</param>
    /// <param name="f_GlobalErrorType">код результата</param>
    /// <param name="f_Params">параметры</param>
    protected bool LeaveFunction(eFunctionLevel f_FunctionLevel, bool f_ReturnValue, eGRetVal f_GlobalErrorType, params string[] f_Params)
    {
        if (m_AppCallLog != null && f_FunctionLevel <= m_FunctionLevel)
            m_AppCallLog.LeaveFunction(f_ReturnValue, f_Params);
        // The error code is recorded separately from the returned value, so a false or 0 result
        // and the recorded code can differ.
        SetLastError(f_GlobalErrorType);
        return f_ReturnValue;
    }

    /// <summary>
    /// зарегистрировать выход из функции
    /// возвращает тот же код <paramref name="f_ReturnValue"/> с вызовом ненулевых <see cref="SetLastError(eGRetVal)"/>
    /// </summary>
    /// <param name="f_FunctionLevel">уровень данного вызова функции</param>
    /// <param name="f_ReturnValue">возвращаемый результат</param>
    /// <param name="f_GlobalErrorType">код результата</param>
    /// <param name="f_Params">параметры</param>
    protected int LeaveFunction(eFunctionLevel f_FunctionLevel, int f_ReturnValue, eGRetVal f_GlobalErrorType, params string[] f_Params)
    {
        if (m_AppCallLog != null && f_FunctionLevel <= m_FunctionLevel)
            m_AppCallLog.LeaveFunction(f_ReturnValue, f_Params);
        SetLastError(f_GlobalErrorType);
        return f_ReturnValue;
    }

    /// <summary>
    /// зарегистрировать прин€тие данных
    /// </summary>
    /// <param name="f_FunctionLevel">уровень данного вызова функции</param>
    /// <param name="f_ReceivedData">прин€тые данные</param>
    protected void ReceivedData(eFunctionLevel f_FunctionLevel, string f_ReceivedData)
    {
        if (m_AppCallLog != null && f_FunctionLevel <= m_FunctionLevel)
            m_AppCallLog.ReceivedData(f_ReceivedData);
    }

    /// <summary>
    /// зарегистрировать прин€тие сообщени€ об ошибке
    /// </summary>
    /// <param name="f_FunctionLevel">уровень данного вызова функции</param>
    /// <param name="f_ReceivedError">прин€тое сообщение об ошибке</param>
    protected void ReceivedError(eFunctionLevel f_FunctionLevel, string f_ReceivedError)
    {
        if (m_AppCallLog != null && f_FunctionLevel <= m_FunctionLevel)
            m_AppCallLog.ReceivedData(f_ReceivedError);
    }

    /// <summary>
    ///         –асторгнуть соединение с ЁЋ(Ё омпьютеризированным »золированным  ассовым јппаратом)
    /// </summary>
    /// <returns>
    ///         —татус выполнени€ команды</returns>
    public virtual eGRetVal Abort()
    {
        EnterFunction(eFunctionLevel.External, "Abort");
        if (m_LinkProtocol != null)
            m_LinkProtocol.Abort();
        // The abort flag is added on top of the current state and not cleared here. Until it is
        // removed, GetState reports Abort, and TryEnterEcrMode and IsEcrMode reject every request
        // with NotConnected.
        m_CommunicationState |= eAppCommStates.Abort;
        return LeaveFunction(eFunctionLevel.External, eGRetVal.CommandAccepted);
    }

    /// <summary>
    /// вернуть текущее состо€ние приложени€
    /// </summary>
    /// <returns>текущее состо€ние приложени€</returns>
    public virtual eEcrState GetState()
    {
        if (!IsConnected())
            return eEcrState.NotConnected;
        // The state equals Connected exactly only when no open, communication or abort flag is set
        // alongside it.
        if (m_CommunicationState == eAppCommStates.Connected)
            return eEcrState.Connected;
        if (IsAborted())
            return eEcrState.Abort;
        // Only the open-mode bits decide the result here. A combination of open bits, or
        // OpenFunction or OpenOther, is reported as UnknownState.
        switch (m_CommunicationState & eAppCommStates.OpenAny)
        {
            case eAppCommStates.OpenTable:
                return eEcrState.TableOpen;
            case eAppCommStates.OpenReceipt:
                return eEcrState.ReceiptOpen;
            default:
                return eEcrState.UnknownState;
        }
    }

    /// <summary>
    /// проверить, есть ли подключение
    /// </summary>
    /// <returns>true, если есть подключение</returns>
    protected virtual bool IsConnected()
    {
        return (m_CommunicationState & eAppCommStates.Connected) == eAppCommStates.Connected;
    }

    /// <summary>
    /// проверить, выполн€етс€ ли принудительный перевод в ручной режим
    /// </summary>
    /// <returns>true, если выполн€етс€ принудительный перевод в ручной режим</returns>
    protected virtual bool IsAborted()
    {
        return (m_CommunicationState & eAppCommStates.Abort) == eAppCommStates.Abort;
    }

    /// <summary>
    ///     ѕолучить конкретную информацию о текущей подключенной модели ЁЋ(Ё омпьютеризированным »золированным  ассовым јппаратом).
    /// </summary>
    /// <param name="f_PropertyName">
    ///         им€ необходимого свойства</param>
    /// <param name="f_PropertyValue">
    ///         значение запрашиваемого свойства</param>
    /// <returns>
    ///         —татус выполнени€ команды</returns>
    public virtual eGRetVal GetDeviceInfo(string f_PropertyName, out string f_PropertyValue)
    {
        EnterFunction(eFunctionLevel.External, "GetDeviceInfo", f_PropertyName);

        f_PropertyValue = null;
        // A missing type list is reported as not initialised, and a missing device info is
        // reported as not connected. Both checks leave the out value null.
        if (m_EcrTypesList == null)
            return LeaveFunction(eFunctionLevel.External, eGRetVal.EcrNotInitialised);

        // The static type list is checked first. Device values are consulted only when that list
        // does not know the name, so a name found in both lists always returns the static value.
        eGRetVal retVal = m_EcrTypesList.GetValue(f_PropertyName, out f_PropertyValue);
        if (retVal == eGRetVal.AllOk)
            return LeaveFunction(eFunctionLevel.External, retVal, f_PropertyValue);

        if (m_DeviceInfo == null)
            return LeaveFunction(eFunctionLevel.External, eGRetVal.NotConnected);

        switch (f_PropertyName)
        {
            case "is_fiscal":
                f_PropertyValue = m_DeviceInfo.IsFiscal ? "1" : "0";
                retVal = eGRetVal.AllOk;
                break;

            case "sw_version":
                f_PropertyValue = m_DeviceInfo.FirmwareVersion.ToString();
                retVal = eGRetVal.AllOk;
                break;

            case "protocol_version":
                f_PropertyValue = m_DeviceInfo.ProtocolVersion.ToString();
                retVal = eGRetVal.AllOk;
                break;

            default:
                retVal = m_DeviceInfo.GetValue(f_PropertyName, out f_PropertyValue);
                // Every failure from the device lookup is reported as UnknownVariable, and the
                // original code is discarded.
                if (retVal != eGRetVal.AllOk)
                    retVal = eGRetVal.UnknownVariable;
                break;
        }

        return LeaveFunction(eFunctionLevel.External, retVal, f_PropertyValue);
    }


    public virtual bool IsTableSupported(string f_TableName)
    {
        EnterFunction(eFunctionLevel.External, "IsTableSupported", f_TableName);

        if (m_DeviceInfo == null)
            return LeaveFunction(eFunctionLevel.External, false, eGRetVal.EcrNotInitialised);
        if (string.IsNullOrEmpty(f_TableName))
            return LeaveFunction(eFunctionLevel.External, false, eGRetVal.InvalidInputZeroData);
        
        string l_TableName;
        // Device properties are keyed as "Table_" plus the upper-case table name. For example,
        // "plu" is looked up as "Table_PLU".
        eGRetVal retVal = retVal = m_DeviceInfo.GetValue("Table_" + f_TableName.ToUpper(), out l_TableName);
        if (string.IsNullOrEmpty(l_TableName))
            return LeaveFunction(eFunctionLevel.External, false, retVal);

        // формат значений с разделителем, как и прежде не мен€лс€ -- текст команд не содержит разделителей
        if (l_TableName.IndexOf('|') > 0)
        {
            string[] l_CmdCodeData = l_TableName.Split('|');
            l_TableName = l_CmdCodeData[1];
        }

        // A separate table-info instance is loaded, so this check never changes m_TableInfo or the
        // table that is currently open.
        CTableInfo l_TableInfo = CreateTableInfo();
        retVal = l_TableInfo.LoadTable(l_TableName, m_DeviceInfo);
        if (retVal == eGRetVal.AllOk)
            return LeaveFunction(eFunctionLevel.External, true, retVal);

        return LeaveFunction(eFunctionLevel.External, false, retVal);
    }

    /// <summary>
    /// «апрос параметра открытой таблицы
    /// </summary>
    /// <param name="f_PropertyName">им€ параметра: 
    /// record_id_is_ean Ц ID записи €вл€етс€ штрихкодом, программируемые записи 
    /// programmable Ц колич-во программируемых записей, 
    /// programmable:<i>Indx</i> Ц €вл€етс€ ли запись программируемой
    /// </param>
    /// <param name="f_PropertyValue">значение, 1 Ч да, 0 Ч нет</param>
    /// <returns>сообщение о результате выполнени€</returns>
    public virtual eGRetVal GetTableInfo(string f_PropertyName, out string f_PropertyValue)
    {
        EnterFunction(eFunctionLevel.External, "GetTableInfo", f_PropertyName);

        eGRetVal retVal;
        f_PropertyValue = null;
        retVal = eGRetVal.TableNotOpen;

        if (!string.IsNullOrEmpty(m_CurrentDataTable))
        {
            if (IsTableOpen())
            {
                retVal = eGRetVal.InvalidInputZeroData;
                if (!string.IsNullOrEmpty(f_PropertyName))
                {
                    retVal = eGRetVal.TableNotOpen;
                    // The generic names below are tried only after m_TableInfo has failed to
                    // resolve the property, so a table-specific answer always takes priority.
                    if (!ReferenceEquals(m_TableInfo, null))
                    {
                        retVal = m_TableInfo.GetTableProperty(f_PropertyName, out f_PropertyValue);
                        if (retVal != eGRetVal.AllOk)
                        {
                            string l_AdditionalData = null;
                            // If the full name is not found, the name is cut after its first ':'
                            // and the rest is kept as the argument. For example, "programmable:12"
                            // matches the "programmable:" case with argument "12".
                            int l_SeparatePos = f_PropertyName.IndexOf(':');
                            if (l_SeparatePos > 0) // добавлено усечение параметра до первого разделител€, если поиск по полному значению не найден
                            {
                                l_AdditionalData = f_PropertyName.Remove(0, l_SeparatePos + 1);
                                f_PropertyName = f_PropertyName.Substring(0, l_SeparatePos + 1);
                            }
                            switch (f_PropertyName)
                            {
                                case "record_id_is_ean":
                                    retVal = eGRetVal.AllOk; // т.к. теперь штрихкоды не поддерживаютс€, то и не действительны
                                    f_PropertyValue = "0";
                                    break;

                                case "programmable":
                                    if (m_IsTableReadOnly) // если таблица открыта на чтение с диска, то программируемых записей нет
                                    {
                                        retVal = eGRetVal.AllOk;
                                        f_PropertyValue = "0";
                                    }
                                    else  // остальные случаи смотрим по каждой записи программируема запись или нет
                                    {
                                        int l_MaxRecorID = GetMaxRecorID();
                                        int l_ProgrRecCnt = 0;
                                        // Record IDs are counted from 1 up to GetMaxRecorID, and
                                        // index 0 is never checked.
                                        for (int Indx = l_MaxRecorID; Indx > 0; Indx--)
                                            if (!IsIndexReadOnly(Indx))
                                                l_ProgrRecCnt++;

                                        retVal = eGRetVal.AllOk;
                                        f_PropertyValue = l_ProgrRecCnt.ToString();
                                    }
                                    break;

                                case "programmable:":
                                    f_PropertyValue = "0";
                                    if (m_IsTableReadOnly)
                                    {
                                        retVal = eGRetVal.AllOk;
                                        break;
                                    }
                                    if (string.IsNullOrEmpty(l_AdditionalData))
                                    {
                                        retVal = eGRetVal.InvalidInputMissingData;
                                        break;
                                    }
                                    int l_RecordIndex;
                                    retVal = eGRetVal.InvalidInputDataMismatch;
                                    try
                                    {
                                        l_RecordIndex = int.Parse(l_AdditionalData);
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                    // Indexes below 1 keep the data-mismatch result, and indexes
                                    // above the maximum get the out-of-range result.
                                    if (l_RecordIndex >= 1)
                                    {
                                        retVal = eGRetVal.InvalidInputRecordIndexOutOfRange;
                                        if (l_RecordIndex <= GetMaxRecorID())
                                        {
                                            if (IsIndexReadOnly(l_RecordIndex))
                                                f_PropertyValue = "0";
                                            else
                                                f_PropertyValue = "1";
                                            retVal = eGRetVal.AllOk;
                                        }
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
        return LeaveFunction(eFunctionLevel.External, retVal, f_PropertyValue);
    }


    public virtual eGRetVal GetConfigValue(string f_Name, out string f_Value)
    {
        EnterFunction(eFunctionLevel.External, "CAppProt.GetConfigValue", f_Name);
        eGRetVal retVal;
        switch (f_Name)
        {
            case "app_log":
                if (m_AppCallLog != null)
                    f_Value = m_AppCallLog.GetCurrentConfig();
                else
                    f_Value = "";
                retVal = eGRetVal.AllOk;
                break;

            case "item_sep":
                char chSeparator = m_HeaderData.GetUserItemSeparator();
                f_Value = chSeparator.ToString();
                retVal = eGRetVal.AllOk;
                break;

            case "str_sep":
                chSeparator = m_HeaderData.GetStringSeparator();
                f_Value = chSeparator.ToString();
                retVal = eGRetVal.AllOk;
                break;

            case "dec_sep":
                chSeparator = m_NumTxt.GetUserInterfaceDecimalSeparator();
                f_Value = chSeparator.ToString();
                retVal = eGRetVal.AllOk;
                break;

            case "th_sep":
                chSeparator = m_NumTxt.GetUserInterfaceThousandSeparator();
                f_Value = chSeparator.ToString();
                retVal = eGRetVal.AllOk;
                break;

            default:
                f_Value = null;
                retVal = eGRetVal.UnknownVariable;
                break;
        }
        // A name that this layer does not know is passed on to the link protocol, when one exists.
        // Its result is returned and tagged "(Link)" in the log.
        if (retVal == eGRetVal.UnknownVariable && m_LinkProtocol != null)
        {
            retVal = m_LinkProtocol.GetConfigValue(f_Name, out f_Value);
            return LeaveFunction(eFunctionLevel.External, retVal, f_Value, "(Link)");
        }
        return LeaveFunction(eFunctionLevel.External, retVal);
    }

    public virtual eGRetVal ResetConfigValues()
    {
        EnterFunction(eFunctionLevel.External, "ResetConfigValues");
        // Configuration can only be reset or changed while the state is exactly Disconnected, with
        // no other flag set.
        if (m_CommunicationState != eAppCommStates.Disconnected)
            return LeaveFunction(eFunctionLevel.External, eGRetVal.CanNotApplyCommand_DisconnectFirst);
        if (m_LinkProtocol != null)
            m_LinkProtocol.Disconnect();
        // The link protocol is dropped, so a "port" setting is needed again before the next
        // connection.
        m_LinkProtocol = null;

        if (m_HeaderData != null)
            m_HeaderData.ResetUserConfigValues();
        if (m_NumTxt != null)
            m_NumTxt.ResetUserConfigValues();
        return LeaveFunction(eFunctionLevel.External, eGRetVal.AllOk);
    }

    public virtual eGRetVal SetConfigValue(string f_Name, string f_Value)
    {
        EnterFunction(eFunctionLevel.External, "CAppProt.SetConfigValue", f_Name, f_Value);
        if (m_CommunicationState != eAppCommStates.Disconnected)
            return LeaveFunction(eFunctionLevel.External, eGRetVal.CanNotApplyCommand_DisconnectFirst);

        eGRetVal retVal;
        bool l_LinkState = false;
        // A setting handled by this layer returns at once. Only unknown names and "link_log"
        // continue to the link protocol.
        bool l_StateWasChanged = true;
        switch (f_Name)
        {
            case "port":
                retVal = CreateLinkProtocol(f_Value);
                break;

            case "app_log":
                if ("con".Equals(f_Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    m_AppCallLog = new CConsoleLog(true);
                    // The entry is logged a second time here, because the new console log did not
                    // exist when this method's first EnterFunction ran.
                    EnterFunction(eFunctionLevel.External, "CAppProt.SetConfigValue", f_Name, f_Value);
                    retVal = eGRetVal.AllOk;
                }
                else
                {
                    m_AppCallLog = null;
                    if (f_Value == null || f_Value == "")
                        retVal = eGRetVal.AllOk;
                    else
                        retVal = eGRetVal.NotSupportedValue;
                }
                break;

            case "link_log":
                l_LinkState = true;
                l_StateWasChanged = false;
                retVal = eGRetVal.UnknownVariable;
                break;

            case "item_sep":
                if (f_Value == null)
                    retVal = eGRetVal.InvalidInputZeroData;
                else if (f_Value.Length != 1)
                    retVal = eGRetVal.InvalidInputDataMismatch;
                else
                    retVal = m_HeaderData.SetUserItemSeparator(f_Value[0]);
                break;

            case "str_sep":
                // For str_sep and th_sep, null or an empty string sets '\0' to turn the separator
                // off. item_sep and dec_sep always need exactly one character.
                if (f_Value == null || f_Value == "")
                    retVal = m_HeaderData.SetStringSeparator('\0');
                else if (f_Value.Length != 1)
                    retVal = eGRetVal.InvalidInputDataMismatch;
                else
                    retVal = m_HeaderData.SetStringSeparator(f_Value[0]);
                break;

            case "dec_sep":
                if (f_Value == null)
                    retVal = eGRetVal.InvalidInputZeroData;
                else if (f_Value.Length != 1)
                    retVal = eGRetVal.InvalidInputDataMismatch;
                else
                    retVal = m_NumTxt.SetUserInterfaceDecimalSeparator(f_Value[0]);
                break;

            case "th_sep":
                if (f_Value == null || f_Value == "")
                    retVal = m_NumTxt.SetUserInterfaceThousandSeparator('\0');
                else if (f_Value.Length != 1)
                    retVal = eGRetVal.InvalidInputDataMismatch;
                else
                    retVal = m_NumTxt.SetUserInterfaceThousandSeparator(f_Value[0]);
                break;

            default:
                l_StateWasChanged = false;
                retVal = eGRetVal.UnknownVariable;
                break;
        }
        if (l_StateWasChanged)
            return LeaveFunction(eFunctionLevel.External, retVal);

        if (m_LinkProtocol == null)
            return LeaveFunction(eFunctionLevel.External, retVal);

        retVal = m_LinkProtocol.SetConfigValue(f_Name, f_Value);
        // After the link log setting changes, the current text converter is handed to the link
        // protocol again.
        if (l_LinkState)
            m_LinkProtocol.SetDataConvertor(m_TextDataConvert);
        return LeaveFunction(eFunctionLevel.External, retVal, f_Value, "(Link)");
    }

    /// <summary>
    /// разбор описани€ метакоманды
    /// идентификаторы метакоманд и состо€ний разбиваетс€ на массив, который по пор€дку отвечает:
    /// 0 -- сменные метакоманды: день, мес€ц, год (должен быть €вно задан)
    /// 1 -- типы отчЄтов: нулевой(сменный), финансовый, времени-даты, обнулЄнный(накопительный) (должен быть €вно задан)
    /// 2 -- состо€ние регистров: диапазон, цена ("предыдущий" - добавление к предыдущему отчЄту) (по умолчанию -- текущие)
    /// 3 -- режим выдачи отчЄта: печать подробного  и печать укороченного (по умолчанию печатать обе формы)
    /// </summary>
    /// <param name="f_ModeText">описание метакоманды в исходном виде</param>
    /// <param name="f_ModeSplit">результат разбора описани€ метакоманды</param>
    /// <param name="f_UnknownSettings">true, если в описании есть неизвестные метакоманды</param>
    /// <returns>статус выполнения операции</returns>
    protected virtual eGRetVal SplitReportType(string f_ModeText, ref char[] f_ModeSplit, out bool f_UnknownSettings)
    {
        // Builds a readable dump for the call log. Printable characters are kept as they are, and
        // control characters are written as (#code), so an empty slot appears as (#0).
        string l_DumpModeSplit = "";
        if (f_ModeSplit != null)
            foreach (char c in f_ModeSplit)
                if (c > 0x20)
                    l_DumpModeSplit += c;
                else 
                    l_DumpModeSplit += "(#" + ((int)c).ToString() + ")";
        EnterFunction(eFunctionLevel.Internal1, f_ModeText, l_DumpModeSplit);
        f_UnknownSettings = false;

        if (string.IsNullOrEmpty(f_ModeText))
            return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.InvalidInputZeroData);
        // The array is allocated only when the caller passes none. A supplied array is filled in
        // place and must hold at least c_ReportTypesCount entries.
        if (f_ModeSplit == null)
            f_ModeSplit = new char[c_ReportTypesCount];

        // Tokens are compared in upper case only, so "day" and "DAY" select the same mode.
        f_ModeText = f_ModeText.ToUpper();
        string[] l_Modes;
        eGRetVal retVal = m_HeaderData.SplitUserInput(f_ModeText, out l_Modes, false);
        if (retVal != eGRetVal.AllOk)
            return LeaveFunction(eFunctionLevel.Internal1, retVal);

        foreach (string l_CurrMode in l_Modes)
        {
            char l_Meta = '\0';
            int l_TypePos = -1;
            switch (l_CurrMode)
            {
                case "DAY":
                case "MONTH":
                case "YEAR":
                    l_TypePos = 0;
                    l_Meta = l_CurrMode[0];
                    break;

                case "Z_REPORT":
                case "X_REPORT":
                    l_TypePos = 1;
                    l_Meta = l_CurrMode[0];
                    break;

                case "MODE_R":
                case "MODE_T":
                    l_TypePos = 2;
                    // Takes the letter after the "MODE_" prefix, which is 'R' or 'T'. Index 6 in
                    // the PRINT_ cases below likewise takes 'J', 'R' or 'B' from after "PRINT_".
                    // Letters taken this way must stay distinct within each slot group.
                    l_Meta = l_CurrMode[5];
                    break;

                case "NO_PRINT":
                case "PRINT":
                    l_TypePos = 3;
                    l_Meta = l_CurrMode[0];
                    break;

                case "PRINT_JOURNAL":
                case "PRINT_RECEIPT":
                case "PRINT_BOTH":
                    l_TypePos = 3;
                    l_Meta = l_CurrMode[6];
                    break;
            }
            // Unknown tokens are only flagged and skipped, so a mode string with extra words can
            // still fill all four slots and succeed.
            if (l_TypePos < 0) // неизвестна€ метакоманда хоть и с непонТтными или предполагаемыми необходимыми в будущем знаками
            {
                f_UnknownSettings = true;
                continue;
            }
            // A letter already in this slot means a mode from the same group appeared earlier in
            // the input, for example both DAY and YEAR. Parsing stops with the duplicate error.
            // Slots that the caller passed in pre-filled with letters count as already set.
            char l_MetaCurr = f_ModeSplit[l_TypePos];
            if ('A' <= l_MetaCurr && l_MetaCurr <= 'Z')
            {
                retVal = eGRetVal.InvalidInputDuplicateData;
                break;
            }
            f_ModeSplit[l_TypePos] = l_Meta;
        }
        l_DumpModeSplit = "";
        // Any slot still at or below 0x20, including the '\0' of a freshly allocated array, marks
        // a group the input never named. That sets the missing-data result and overrides an
        // earlier duplicate error.
        foreach (char c in f_ModeSplit)
            if (c > 0x20)
                l_DumpModeSplit += c;
            else
            {
                l_DumpModeSplit += "(#" + ((int)c).ToString() + ")";
                retVal = eGRetVal.InvalidInputMissingData;
            }
        return LeaveFunction(eFunctionLevel.Internal1, retVal, l_DumpModeSplit);
    }


    /// <summary>
    /// определить, находимс€ ли состо€ние коммуникации
    /// </summary>
    /// <param name="f_WaitForAbort">true, чтобы дожидатьс€ окончани€ текущей коммуникации после получени€ запроса об прерывании</param>
    /// <returns>true, если в состо€нии коммуникации</returns>
    protected virtual bool IsCommunication(bool f_WaitForAbort)
    {
        if ((m_CommunicationState & eAppCommStates.Communication) != eAppCommStates.Communication)
            return false;
        // Without an abort request, the communication flag alone decides the result, and no wait
        // takes place.
        if (!IsAborted()) // если в состо€нии ручного режима, то оставл€ем состо€ние
            return true;

        if (f_WaitForAbort)
        {
            if (m_AbortEndCommEvent == null)
                m_AbortEndCommEvent = new AutoResetEvent(false);
            else
                m_AbortEndCommEvent.Reset();
            // Blocks until EndCommunication signals the event or m_AbortTimeOut elapses. A timeout
            // means communication is still running after the abort, so the method returns true.
            // The event is then disposed, so each wait uses a fresh event.
            bool l_IsCommunication = !m_AbortEndCommEvent.WaitOne(m_AbortTimeOut, false);
            m_AbortEndCommEvent.Close();
            m_AbortEndCommEvent = null;
            return l_IsCommunication;
        }
        return true;
    }

    /// <summary>
    /// зафиксировать состо€ние приложени€ перед выполнением запроса
    /// <seealso cref="EndCommunication"/>
    /// </summary>
    protected virtual void StartCommunication()
    {
        m_CommunicationState |= eAppCommStates.Communication;
    }

    /// <summary>
    /// пометить прекращение коммуникации
    /// <seealso cref="StartCommunication"/>
    /// </summary>
    protected virtual void EndCommunication()
    {
        m_CommunicationState &= ~eAppCommStates.Communication;
        // Wakes a thread blocked in IsCommunication that is waiting for the current exchange to
        // finish after an abort.
        if (m_AbortEndCommEvent != null)
            m_AbortEndCommEvent.Set();
    }

    /// <summary>
    /// попытатьс€ установить состо€ние приложени€ <paramref name="f_NewState"/>
    /// </summary>
    /// <param name="f_NewState"></param>
    /// <returns>
    ///         —татус выполнени€ операции</returns>
    protected virtual eGRetVal TryEnterEcrMode(eAppCommStates f_NewState)
    {
        EnterFunction(eFunctionLevel.Internal1, "TryEnterEcrMode", m_CommunicationState.ToString(), f_NewState.ToString());
        if (!IsConnected())
            return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.NotConnected);
        if (IsAborted())
            return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.NotConnected);

        switch (m_CommunicationState & eAppCommStates.OpenAny)
        {
            case eAppCommStates.OpenTable:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.TableIsOpen);

            case eAppCommStates.OpenReceipt:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.ReceiptIsOpen);

            // OpenFunction, OpenOther and any combination of open bits all fall through to here.
            // They block entry into any other mode.
            case eAppCommStates.OpenFunction:
            case eAppCommStates.OpenOther:
            default:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.LowLevel | eGRetVal.IncorrectEcrState, m_CommunicationState.ToString());
                
            // A zero result of the masked state means no mode is open. A new mode is allowed only
            // for a single Open value, and any other request gives UnknownError.
            case eAppCommStates.Disconnected:
                switch (f_NewState)
                {
                    case eAppCommStates.OpenTable:
                    case eAppCommStates.OpenFunction:
                    case eAppCommStates.OpenReceipt:
                    case eAppCommStates.OpenOther:
                        return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.AllOk, m_CommunicationState.ToString());
                }
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.UnknownError);
        }
    }

    /// <summary>
    /// попытатьс€ установить состо€ние приложени€ <paramref name="f_NewState"/> и добавить его к текущему
    /// </summary>
    /// <param name="f_NewState"></param>
    /// <returns>
    ///         —татус выполнени€ операции</returns>
    protected virtual eGRetVal EnterEcrMode(eAppCommStates f_NewState)
    {
        EnterFunction(eFunctionLevel.Internal1, "EnterEcrMode", m_CommunicationState.ToString(), f_NewState.ToString());
        eGRetVal retVal = TryEnterEcrMode(f_NewState);
        if (retVal == eGRetVal.AllOk)
            m_CommunicationState |= f_NewState;
        return LeaveFunction(eFunctionLevel.Internal1, retVal);
    }

    /// <summary>
    /// провер€ет, находимс€ ли ЁЋ≈ в состо€нии <paramref name="f_RequestedState"/>
    /// </summary>
    /// <param name="f_RequestedState"></param>
    /// <returns>
    ///         —татус выполнени€ операции</returns>
    protected virtual eGRetVal IsEcrMode(eAppCommStates f_RequestedState)
    {
        EnterFunction(eFunctionLevel.Internal1, "IsEcrMode", m_CommunicationState.ToString(), f_RequestedState.ToString());
        if (!IsConnected())
            return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.NotConnected);
        if (IsAborted())
            return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.NotConnected);

        switch (f_RequestedState)
        {
            case eAppCommStates.OpenTable:
            case eAppCommStates.OpenFunction:
            case eAppCommStates.OpenReceipt:
            case eAppCommStates.OpenOther:
                break;
            default:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.LowLevel | eGRetVal.IncorrectEcrState, f_RequestedState.ToString());
        }

        // The open-mode bits must equal the requested state exactly. A single Open value passes
        // only when no other open bit is set alongside it.
        if ((m_CommunicationState & eAppCommStates.OpenAny) == f_RequestedState)
            return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.AllOk);

        switch (m_CommunicationState & eAppCommStates.OpenAny)
        {
            case eAppCommStates.OpenTable:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.TableIsOpen);

            case eAppCommStates.OpenReceipt:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.ReceiptIsOpen);

            case eAppCommStates.OpenFunction:
            case eAppCommStates.OpenOther:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.IncorrectEcrState);
        }

        switch (f_RequestedState)
        {
            case eAppCommStates.OpenTable:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.TableNotOpen);

            case eAppCommStates.OpenReceipt:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.ReceiptIsNotOpen);

            case eAppCommStates.OpenFunction:
            case eAppCommStates.OpenOther:
                return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.LowLevel | eGRetVal.WrongState, f_RequestedState.ToString());
        }
        return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.UnknownError);
    }

    /// <summary>
    /// попытатьс€ установить состо€ние приложени€ <paramref name="f_CurrentState"/> в состо€ние Disconnected
    /// </summary>
    /// <param name="f_CurrentState"></param>
    /// <returns>
    ///         —татус выполнени€ операции</returns>
    protected virtual eGRetVal LeaveEcrMode(eAppCommStates f_CurrentState)
    {
        EnterFunction(eFunctionLevel.Internal1, "LeaveEcrMode", m_CommunicationState.ToString(), f_CurrentState.ToString());
        // A mode cannot be left while an exchange is in progress. The caller must finish it with
        // EndCommunication first.
        if ((m_CommunicationState & eAppCommStates.Communication) == eAppCommStates.Communication)
            return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.CommunicationInProgress);
        if ((m_CommunicationState & eAppCommStates.Abort) == eAppCommStates.Abort)
        {
            // While aborting, only the open-mode bits of the given state are cleared, and no check
            // is made that the state was actually entered. This lets an aborted session leave a
            // mode it may never have fully entered.
            m_CommunicationState &= ~(f_CurrentState & eAppCommStates.OpenAny);
            return LeaveFunction(eFunctionLevel.Internal1, eGRetVal.AllOk);
        }
        eGRetVal retVal = IsEcrMode(f_CurrentState);
        if (retVal == eGRetVal.AllOk)
            m_CommunicationState &= ~f_CurrentState;
        return LeaveFunction(eFunctionLevel.Internal1, retVal);
    }



    /// <summary>
    /// сбросить номера и тексты возникших ошибок
    /// </summary>
    protected void ClearErrors()
    {
        m_ErrorCodesList = new eGRetVal[c_ErrorCount];
        m_ErrorTextList = new string[c_ErrorCount];
        m_ErrorCount = 0;
    }

    /// <summary>
    /// заменить последнюю установленную ошибку
    /// </summary>
    /// <param name="f_OldError">прежн€€ установленна€ ошибка</param>
    /// <param name="f_NewError">установленна€ ошибка, если <b>0</b>, то из списка удал€етс€ установленна€ ошибка</param>
    /// <returns>true, если была произведена замена</returns>
    protected virtual bool ReplaceLastError(eGRetVal f_OldError, eGRetVal f_NewError)
    {
        // ничего нет
        if (m_ErrorCount == 0 || m_ErrorCodesList == null)
            return false;
        // неправильный тип ошибки
        if (m_ErrorCodesList[m_ErrorCount - 1] != f_OldError)
            return false;
        // Passing AllOk pops the newest entry. Its code and text remain in the arrays but lie
        // beyond m_ErrorCount, so readers ignore them.
        if (f_NewError == eGRetVal.AllOk)
            m_ErrorCount--;
        else
        {
            m_ErrorCodesList[m_ErrorCount - 1] = f_NewError;
            // The old description belongs to the replaced code, so it is cleared rather than
            // carried over to the new code.
            m_ErrorTextList[m_ErrorCount - 1] = null;
        }
        return true;
    }

    /// <summary>
    /// заменить последнюю установленную ошибку
    /// </summary>
    /// <param name="f_NewError">установленна€ ошибка, если <b>0</b>, то из списка удал€етс€ установленна€ ошибка</param>
    /// <returns>true, если была произведена замена</returns>
    protected virtual bool ReplaceLastError(eGRetVal f_NewError)
    {
        // ничего нет
        if (m_ErrorCount == 0 || m_ErrorCodesList == null)
            return false;
        if (f_NewError == eGRetVal.AllOk)
            m_ErrorCount--;
        else
        {
            m_ErrorCodesList[m_ErrorCount - 1] = f_NewError;
            m_ErrorTextList[m_ErrorCount - 1] = null;
        }
        return true;
    }

    /// <summary>
    /// сохранить последнюю установленную ошибку
    /// в стеке сохранени€ только null
    /// </summary>
    /// <param name="f_Error">установленна€ ошибка</param>
    /// <returns>f_Error</returns>
    protected virtual eGRetVal SetLastError(eGRetVal f_Error)
    {
        return SetLastError(f_Error, null);
    }

    /// <summary>
    /// сохранить последнюю установленную ошибку
    /// </summary>
    /// <param name="f_Error">установленна€ ошибка</param>
    /// <param name="f_AddDescription">добавочное описание</param>
    /// <returns>f_Error</returns>
    protected virtual eGRetVal SetLastError(eGRetVal f_Error, string f_AddDescription)
    {
        // AllOk is never recorded. This lets every LeaveFunction overload pass its result code
        // through here without filling the history with successes.
        if (f_Error == eGRetVal.AllOk)
            return eGRetVal.AllOk;

        // The arrays are created lazily on the first non-zero error, and are recreated whenever
        // the count has dropped to zero, so every earlier text is discarded at that point.
        if (m_ErrorCount == 0 || m_ErrorCodesList == null)
            ClearErrors();
        
        // повтор предыдущего вызова
        if (f_Error == GetLastError() && f_AddDescription == null)
            return f_Error;
    
        // Once the history holds c_ErrorCount entries, the oldest entry is dropped by shifting
        // every entry down one slot, so index 0 is always the oldest and m_ErrorCount - 1 the
        // newest. With 15 slots, the 16th error moves slots 1..14 to 0..13 and is written into
        // slot 14.
        if (m_ErrorCount == m_ErrorCodesList.Length)
            for (int i = 1; i < m_ErrorCount; i++)
            {
                m_ErrorCodesList[i - 1] = m_ErrorCodesList[i];
                m_ErrorTextList[i - 1] = m_ErrorTextList[i];
            }
        else
            m_ErrorCount++;

        m_ErrorCodesList[m_ErrorCount - 1] = f_Error;
        m_ErrorTextList[m_ErrorCount - 1] = f_AddDescription;
        return f_Error;
    }

    /// <summary>
    /// вернуть последнюю установленную ошибку
    /// </summary>
    /// <returns>последн€€ установленна€ ошибка</returns>
    protected virtual eGRetVal GetLastError()
    {
        return GetLastError(0);
    }

    /// <summary>
    /// вернуть последнюю установленную ошибку
    /// <paramref name="f_Depth"/> == 0 -- последн€€ установленна€ ошибка, 1 -- предпоследн€€ …
    /// </summary>
    /// <param name="f_Depth">глубина установленна€ ошибки</param>
    /// <returns>последн€€ установленна€ ошибка</returns>
    protected virtual eGRetVal GetLastError(int f_Depth)
    {
        if (m_ErrorCount == 0 || m_ErrorCodesList == null)
            return eGRetVal.AllOk;

        if (f_Depth >= m_ErrorCount)
            return eGRetVal.AllOk;

        // Converts the depth, counted back from the newest entry, into an array index. With 3
        // stored errors, depth 0 reads index 2 and depth 2 reads index 0. Any depth of 3 or more
        // returns AllOk.
        f_Depth = m_ErrorCount - 1 - f_Depth;
        return m_ErrorCodesList[f_Depth];
    }


    #region текста ошибок
    /// <summary>
    /// вернуть предупреждение, сформированное из импортируемого текста об ошибке и исключени€
    /// ("Warning" => Ћещение львов могут быть ошибочным :=0;).
    /// </summary>
    /// <param name="f_Exception">exception during execution</param>
    /// <param name="f_CommandName">им€ команды</param>
    /// <param name="f_ErrorValue">импортированный текст об ошибке</param>
    /// <returns>сформированный текст об ошибке</returns>
    protected virtual string MakeWarningMessage(Exception f_Exception, string f_CommandName, string f_ErrorValue)
    {
        string warning;
        // The localised word is used when one is available. Otherwise the fixed English text is
        // used.
        if (CLanguage.GetText(eInternalTexts.Warning, out warning) != eGRetVal.AllOk)
            warning = "Warning";
        return MakeResultMessage(f_Exception, f_CommandName, f_ErrorValue, warning);
    }

    /// <summary>
    /// вернуть предупреждение по импортируемому тексту об ошибке 
    /// ("Warning" => Ћещение львов могут быть ошибочным :=0;).
    /// </summary>
    /// <param name="f_ErrorValue">импортированный текст об ошибке</param>
    /// <param name="f_CommandName">им€ команды</param>
    /// <returns>сформированный текст об ошибке</returns>
    protected virtual string MakeWarningMessage(string f_CommandName, string f_ErrorValue)
    {
        return MakeWarningMessage(null, f_CommandName, f_ErrorValue);
    }

    /// <summary>
    /// вернуть сообщение об ошибке, сформированное из импортируемого текста об ошибке и исключени€
    /// ("Error" => Ћещение львов могут быть ошибочным :=0;).
    /// </summary>
    /// <param name="f_Exception">exception during execution</param>
    /// <param name="f_CommandName">им€ команды</param>
    /// <param name="f_ErrorValue">импортированный текст об ошибке</param>
    /// <returns>сформированный текст об ошибке</returns>
    protected virtual string MakeErrorMessage(Exception f_Exception, string f_CommandName, string f_ErrorValue)
    {
        string error;
        if (CLanguage.GetText(eInternalTexts.Error, out error) != eGRetVal.AllOk)
            error = "Error";
        return MakeResultMessage(f_Exception, f_CommandName, f_ErrorValue, error);
    }

    /// <summary>
    /// вернуть сообщение об ошибке по импортируемому тексту об ошибке 
    /// ("Error" => Ћещение львов могут быть ошибочным :=0;).
    /// </summary>
    /// <param name="f_ErrorValue">импортированный текст об ошибке</param>
    /// <param name="f_CommandName">им€ команды</param>
    /// <returns>сформированный текст об ошибке</returns>
    protected virtual string MakeErrorMessage(string f_CommandName, string f_ErrorValue)
    {
        return MakeErrorMessage(null, f_CommandName, f_ErrorValue);
    }

    /// <summary>
    /// вернуть описание результата, сформированное из импортируемых исключений, кода или текста ошибки, и результата ("Error", "Warning", "...").
    /// </summary>
    /// <param name="f_Exception">exception during execution</param>
    /// <param name="f_CommandName">им€ команды</param>
    /// <param name="f_ErrorValue">импортированный текст об ошибке</param>
    /// <param name="f_AdvDescText">результат работы команды</param>
    /// <returns>сформированный текст результата</returns>
    protected virtual string MakeResultMessage(Exception f_Exception, string f_CommandName, string f_ErrorValue, string f_AdvDescText)
    {
        StringBuilder l_ErrorMsg = new StringBuilder(160);
        if (f_CommandName != null)
            l_ErrorMsg.Append(f_CommandName);

        // The layout depends on which parts are given. For example, ("Cmd", "Bad", "Error") gives
        // "Cmd: Error == Bad", ("Cmd", "Bad", null) gives "Cmd == Bad", and (null, "Bad", null)
        // gives ":= Bad". An exception message is then appended as " (E : message)".
        if (!string.IsNullOrEmpty(f_AdvDescText))
        {
            if (l_ErrorMsg.Length > 0)
                l_ErrorMsg.Append(": ");
            l_ErrorMsg.Append(f_AdvDescText);
            if (f_ErrorValue != null)
            {
                l_ErrorMsg.Append(" == ");
                l_ErrorMsg.Append(f_ErrorValue);
            }
        }
        else if (!string.IsNullOrEmpty(f_ErrorValue))
        {
            if (l_ErrorMsg.Length > 0)
                l_ErrorMsg.Append(" == ");
            else
                l_ErrorMsg.Append(":= ");
            l_ErrorMsg.Append(f_ErrorValue);
        }
        if (f_Exception != null)
        {
            if (l_ErrorMsg.Length > 0)
                l_ErrorMsg.Append(" ");
            l_ErrorMsg.Append("(E : ");
            l_ErrorMsg.Append(f_Exception.Message);
            l_ErrorMsg.Append(")");
        }
        return l_ErrorMsg.ToString();
    }

    /// <summary>
    /// вернуть наиболее ранний текст об ошибке, соответствующий заданной ошибке (не путать с метакомандой)
    /// </summary>
    /// <param name="f_Error">код ошибки (одна из <see cref="eGRetVal"/>)</param>
    /// <param name="f_AddErrorMsg">текст дополнительной информации об ошибке с кодом <paramref name="f_Error"/></param>
    /// <returns>true, если найден текст об ошибке</returns>
    public virtual bool GetLastErrorMsg(eGRetVal f_Error, out string f_AddErrorMsg)
    {
        int l_CurrErrorIndex;

        l_CurrErrorIndex = m_ErrorCount;
        // Scans from the newest entry back to the oldest and stops at the first matching code.
        // Only that entry's text is returned, even when it is null and an older entry with the
        // same code has a text.
        while (l_CurrErrorIndex > 0)
        {
            l_CurrErrorIndex--;
            if (m_ErrorCodesList[l_CurrErrorIndex] == f_Error)
            {
                f_AddErrorMsg = m_ErrorTextList[l_CurrErrorIndex];
                return f_AddErrorMsg != null;
            }
        }
        f_AddErrorMsg = null;
        return false;
    }
    #endregion


    /// <summary>
    /// виды вызовов приложени€
    /// </summary>
    protected enum eFunctionLevel
    {
        /// <summary>
        /// вызовы только внешнего интерфейса
        /// </summary>
        External,
        /// <summary>
        /// вызовы внешнего интерфейса и интерфейса CAppProtocol, доступного другим модул€м сборки
        /// </summary>
        Internal1,
        /// <summary>
        /// вызовы внутренних вспомогательных функций протокола
        /// </summary>
        Internal2,
        /// <summary>
        /// вызовы вообще всех функций, в том числе и закрытых
        /// </summary>
        Debug,
    }
}
}
