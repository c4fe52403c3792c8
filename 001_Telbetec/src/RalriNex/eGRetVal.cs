/*
 * Return codes used across the library, laid out so that the bits under MainResultTypeMask give
 * each code's grade: zero for success and status codes, AnyWarning, AnyError, or AnyNotSupported,
 * which is the other two bits together. Most members are written as a grade constant plus an
 * offset in the low 28 bits. C# resolves these constant references even though the grade constants
 * are declared near the end. The enum is public, int-based and carries a fixed COM GUID, so its
 * numeric values are what outside callers receive.
 */
namespace Telbetec.RalriNex
{
    [System.Runtime.InteropServices.GuidAttribute("67891B5D-5222-36D2-A66C-F29E4ED7228E")]
    public enum eGRetVal : int
    {
        /// <summary>
        /// AllOk is 0 and CommandAccepted is 1. Neither sets a bit under MainResultTypeMask, so
        /// masking either one gives zero, the same as success.
        /// </summary>
        AllOk = 0x00000000,
        CommandAccepted = 0x00000001,
        /// <summary>
        /// NoMoreDataToRead (0x1000) and TableIsReadOnly (0x1001) are plain status codes with no
        /// grade bits.
        /// </summary>
        NoMoreDataToRead = 0x1000,
        TableIsReadOnly = 0x1001,
        /// <summary>
        /// Table-open codes pack the granted access into the value. A base of 0x1000, 0x1100,
        /// 0x1200 or 0x1F00 gives write None, One, Block or All, and adding 0x10, 0x20 or 0xF0
        /// gives read One, Block or All. For example, ReadOneWriteBlock is 0x1200 + 0x10 = 0x1210.
        /// The bare 0x1000 is already NoMoreDataToRead.
        /// </summary>
        TableOpenReadAllWriteNone = 0x1000 + 0xF0,
        TableOpenReadOneWriteNone = 0x1000 + 0x10,
        TableOpenReadBlockWriteNone = 0x1000 + 0x20,
        TableOpenReadNoneWriteOne = 0x1100,
        TableOpenReadAllWriteOne = 0x1100 + 0xF0,
        TableOpenReadOneWriteOne = 0x1100 + 0x10,
        TableOpenReadBlockWriteOne = 0x1100 + 0x20,
        TableOpenReadNoneWriteBlock = 0x1200,
        TableOpenReadAllWriteBlock = 0x1200 + 0xF0,
        TableOpenReadOneWriteBlock = 0x1200 + 0x10,
        TableOpenReadBlockWriteBlock = 0x1200 + 0x20, 
        TableOpenReadNoneWriteAll = 0x1F00,
        TableOpenReadAllWriteAll = 0x1F00 + 0xF0,
        TableOpenReadOneWriteAll = 0x1F00 + 0x10,
        TableOpenReadBlockWriteAll = 0x1F00 + 0x20,

        /// <summary>
        /// UnknownSomeHeaderItems is AnyWarning + 0x1001 = 0x20001001. It and the rest of this run,
        /// including CommandReturnReceiveData at 0x20001004, mask to AnyWarning. The same offsets
        /// 0x1001 to 0x1003 reappear under AnyError and AnyNotSupported as unrelated codes, so an
        /// offset alone never identifies a code.
        /// </summary>
        UnknownSomeHeaderItems = AnyWarning + 0x1001, 
        FilterNotSupportNZeroSale = AnyWarning + 0x1002,
        FilterNotSupportRangeNZeroSale = AnyWarning + 0x1003,
        /// <summary>
        /// A command was accepted and its reply carries data.
        /// </summary>
        CommandReturnReceiveData = AnyWarning + 0x1004,
        /// <summary>
        /// FilterOutOfRange is AnyWarning + 0x1101000 = 0x21101000.
        /// </summary>
        FilterOutOfRange = AnyWarning + 0x1101000,
        /// <summary>
        /// These warnings are written as literals, but each has 2 as its top hex digit and so masks
        /// to AnyWarning. For example, 0x24070001 is AnyWarning + 0x4070001.
        /// </summary>
        JournalFullWarning_80_percent = 0x24070001,
        JournalFullWarning_95_percent = 0x24070002,
        TextJournalFullWarning_80_percent = 0x24070003,
        TextJournalFullWarning_95_percent = 0x24070004,
        DataJournalFullWarning_80_percent = 0x24070005,
        DataJournalFullWarning_95_percent = 0x24070006,
        JournalFullWarning_MakeReport = 0x24070007,
        DataJournalFullWarning_MakeReport = 0x24070008,
        TextJournalFullWarning_MakeReport = 0x24070009,

        ReceiptModeIsIgnored = 0x21102001,
        DescriptionTextNotFound = 0x23400001,
        ServiceIntervalPassed = 0x24600001,
        FM_Warning_AlmostFull = 0x24604001,

        InvalidInputZeroDataWarning = 0x21140001,
        IntValueOutOfRangeWarning = 0x21140002,
        InvalidInputValueWarning = 0x21140003,
        DataValueOutOfRangeWarning = 0x21140004,

        /// <summary>
        /// InvalidValueEcrWarning (0x24140003) and InvalidValueEcrError (0x44140003) share the
        /// offset 0x4140003 and differ only in their grade bits.
        /// </summary>
        InvalidValueEcrWarning = 0x24140003,

        /// <summary>
        /// From here on, codes are AnyError plus an offset. For example, TableNotSupported is
        /// 0x40001001 and masks to AnyError.
        /// </summary>
        TableNotSupported = AnyError + 0x1001,
        FilterNotSupported = AnyError + 0x1002,
        TableRecordIsReadOnly = AnyError + 0x1003,
        TableIndexIsReadOnly = AnyError + 0x1004,
        NotSupportedValue = AnyError + 0x5001,
        InternalErrorTableInfo = AnyError + 0x70001,

        CountryListNotInitialized = AnyError + 0x300001,
        EcrNotInitialised = AnyError + 0x300002,

        /// <summary>
        /// NotConnected is 0x40300101. The 0x300000 offset block also holds the initialisation
        /// (0x300001 to 0x300002), file-open (0x300201), call-order (0x3003xx), table (0x3010xx)
        /// and receipt (0x3020xx) errors.
        /// </summary>
        NotConnected = AnyError + 0x300101, 
        CanNotApplyCommand_DisconnectFirst = AnyError + 0x300102,
        CanNotDisconnect = AnyError + 0x300103,
        AlreadyConnected = AnyError + 0x300104, 
        CommunicationInProgress = AnyError + 0x300105,
        IncorrectEcrState = AnyError + 0x300106, 
        WrongState = AnyError + 0x300107,
     
        CanNotSaveFileNotOpen = AnyError + 0x300201,
        InvalidCallOrder = AnyError + 0x300301,
        Disposed = AnyError + 0x300302,
        ReceiptIsOpen = AnyError + 0x302001,
        ReceiptIsNotOpen = AnyError + 0x302002,

        TableIsOpen = AnyError + 0x301001,
        TableNotOpen = AnyError + 0x301002,
        TableOpenedAsReadOnly = AnyError + 0x301003,
        HeaderNotSet = AnyError + 0x301004,
        ReadNextBeforeReadFirst = AnyError + 0x301005,

        /// <summary>
        /// InvalidInputZeroData (0x41140002) and IntValueOutOfRangeWarning (0x21140002) share an
        /// offset but are unrelated codes, so a shared offset across grades does not imply a
        /// warning/error pair.
        /// </summary>
        InvalidInputMissingData = AnyError + 0x1140001,
        InvalidInputZeroData = AnyError + 0x1140002,
        IntValueOutOfRange = AnyError + 0x1140003,
        InvalidValue = AnyError + 0x1140004,
        InvalidInputDataValue = AnyError + 0x1140005,
        InvalidInputDataType = AnyError + 0x1140006,
        InvalidInputTooMuchData = AnyError + 0x1140007,
        InvalidInputDuplicateData = AnyError + 0x1140008,
        ItemIndexValueOutOfRange = AnyError + 0x1140009,
        DataValueOutOfRange = AnyError + 0x114000A,
        ConfigValueOutOfRange = AnyError + 0x114000B,
        ConverStringError = AnyError + 0x114000C,
        ReceiptModeNotGiven = AnyError + 0x1102001,

        Unknown_or_NA_Record = AnyError + 0x140001,
        DayOpenedMoreThan_24_hours = AnyError + 0x4660001,
        ReceiptError_UnfinishedEuroStep = AnyError + 0x4660002,

        NotAllowedInServiceMode = AnyError + 0x4660003,
        TimeSpanBetweenReportsExceeded = AnyError + 0x4660004,

        NotImplementedFunction = AnyError + 0x4480001,
        UnknownCommand = AnyError + 0x4480002,

        EmptyNIP = AnyError + 0x145001,
        IvalidDateOrTime = AnyError + 0x145002,
        InactiveVatLevel = AnyError + 0x145003,

        InvalidOrInsupportOperationOrValue = AnyError + 0x180001,
        CanNotSetReadOnlyValue = AnyError + 0x1150001,

        UnknownVariable = AnyError + 0x1400001,
        UnknownHeaderItem = AnyError + 0x1401001,

        InvalidInputDataMismatch = AnyError + 0x1240001,
        InvalidInputNothingToSend = AnyError + 0x1240002,
        InvalidInputValueOutOfRange = AnyError + 0x1240003,

        UnknownConnectingError = AnyError + 0x2000001,
        PortOpeningError = AnyError + 0x2000002,
        PortInitalisationError = AnyError + 0x2000003,
        TimeOut = AnyError + 0x2000004,
        ConnectionTimeOut = AnyError + 0x2000005,
        CommunicationTimeOut = AnyError + 0x2000006,
        ConnectionLost = AnyError + 0x2000007,
        CommunicationAborted = AnyError + 0x2000008,
        /// <summary>
        /// WrongEcrTypeConnected (0x40050001) and NotSupportedEcrProtocolVersion (0x60050001)
        /// differ only by the AnyWarning bit, and so do DisabledEcrProtocolVersion and
        /// NotSupportedEcrType. Compare whole values, not offsets.
        /// </summary>
        WrongEcrTypeConnected = AnyError + 0x50001,
        DisabledEcrProtocolVersion = AnyError + 0x50002,
        /// <summary>
        /// File and config errors start at offset 0x3000000, so ErrorOpeningFile is 0x43000000 and
        /// the run ends at RawFileCanNotBeOverwritten, 0x4300000A.
        /// </summary>
        ErrorOpeningFile = AnyError + 0x3000000,
        FileSaveError = AnyError + 0x3000001,
        FileReadError = AnyError + 0x3000002,
        FileFormatError = AnyError + 0x3000003,
        ConfigFileNotFound = AnyError + 0x3000004,
        ConfigDataError = AnyError + 0x3000005,
        ErrorSavingDataFile = AnyError + 0x3000006,
        ConfigFileVersionError_OldVersion = AnyError + 0x3000007,
        ConfigFileVersionError_NewerVersion = AnyError + 0x3000008,
        ConfigFileVersionError_DataMismatch = AnyError + 0x3000009,
        RawFileCanNotBeOverwritten = AnyError + 0x300000A,
        IntReqValueOutOfRange = AnyError + 0x3100001,

        /// <summary>
        /// These operation errors run from 0x44000001 to 0x4400000C, followed by
        /// NotPossibleInCurrentState at 0x44060001.
        /// </summary>
        CanNotSetValue_ROorNoChangeCondtition = AnyError + 0x4000001,
        CanNotChangeAfterFiscalization = AnyError + 0x4000002,
        EcrOperationConditionError = AnyError + 0x4000003,
        CanNotSetValue_DuplicateBarCode = AnyError + 0x4000004,
        NoGraphicsLogo = AnyError + 0x4000005,
        EcrIsBussy = AnyError + 0x4000006,
        NotSupportedEcrOperation = AnyError + 0x4000007,
        OperationNotPossibleInServiceMode = AnyError + 0x4000008,
        CanNotSetValue_DuplicateName = AnyError + 0x4000009,
        CanNotSetValue_DuplicateValue = AnyError + 0x400000A,
        CanNotSetValue_ActiveService = AnyError + 0x400000B,
        CanNotSetValue_DuplicateUniqueValue = AnyError + 0x400000C,
        NotPossibleInCurrentState = AnyError + 0x4060001,

        AfterMidnight_MakeReport = AnyError + 0x660001,
        InvalidInputMissingDataEcr = AnyError + 0x4140001,
        InvalidInputRecordIndexOutOfRange = AnyError + 0x4140002,
        InvalidValueEcrError = AnyError + 0x4140003,
        CurrencyAutoOperationNotPossible_ParamNotSet = AnyError + 0x4361001,

        ZeroDailyReportNotPossible = AnyError + 0x4364001,
        MonthlyReportBeforeDailyReport = AnyError + 0x4364002,
        ZeroMonthlyReportNotPossible = AnyError + 0x4364003,
        TwoReportsInOneDayAreNoAllowed = AnyError + 0x4364004,
        MonthlyDrawerReportBeforeDailyReport = AnyError + 0x4364005,
        CanNotSetFiscalMemoryFull = AnyError + 0x4665001,
        CanNotSetValue_ValueIsInConflict = AnyError + 0x4065001,

        ReceiptError_NoSuchItem = AnyError + 0x4142001,
        ReceiptError_SaleImpossibleInactivePLU = AnyError + 0x4142002,
        ReceiptError_ValueAdjustmentLimit = AnyError + 0x4142003,
        ReceiptError_PercentAdjustmentLimit = AnyError + 0x4142004,
        ReceiptError_MakeFinalPayment = AnyError + 0x4142005,
        ReceiptError_ChangeTooLarge = AnyError + 0x4142006,
        ReceiptError_Quantity_1_OutOfRange = AnyError + 0x4142007,
        ReceiptError_Quantity_2_OutOfRange = AnyError + 0x4142008,
        ReceiptError_TotalQuantityOutOfRange = AnyError + 0x4142009,
        ReceiptError_UnitPriceOutOfRange = AnyError + 0x414200A,
        ReceiptError_ItemNotFound = AnyError + 0x414200B,
        ReceiptError_ZeroPluTotalPrice = AnyError + 0x414200C,
        ReceiptError_IllegalTenderType = AnyError + 0x414200D,
        ReceiptError_DescriptiveItemSaleNotAllowed = AnyError + 0x414200E,
        ReceiptError_BadTenderValue = AnyError + 0x414200F,
        ReceiptError_InvalidQuantity1_value = AnyError + 0x4142010,
        ReceiptError_InvalidQuantity2_value = AnyError + 0x4142011,
        ReceiptError_InvalidPaymentValue = AnyError + 0x4142012,
        ReceiptError_PaymentValueOutOfRange = AnyError + 0x4142013,
        ReceiptError_InvalidQuantity = AnyError + 0x4142014,
        ReceiptError_InvalidUnitPrice = AnyError + 0x4142015,
        ReceiptError_CanNotUseForeignCurrencyState = AnyError + 0x4142016,
        ReceiptError_NotEnoughCurrency = AnyError + 0x4662001,
        ReceiptError_NotEnoughForeignCurrency = AnyError + 0x4662002,
        ReceiptError_NotEnoughCheck = AnyError + 0x4662003,
        ReceiptError_NoInvoiceVat = AnyError + 0x4662004,
        ReceiptError_InvalidItemTax = AnyError + 0x4662005,
        InsufficientCashierRights = AnyError + 0x4662006,
        ReceiptError_ReceiptTotalOverflow = AnyError + 0x4062001,
        ReceiptError_DuplicatePriceAdjustment = AnyError + 0x4302001,
        ReceiptError_NotAdjustableItem = AnyError + 0x4302002,
        ReceiptError_NoSaleYet = AnyError + 0x4302003,
        ReceiptError_PurchaseIsFullEndReceipt = AnyError + 0x4302004,
        ReceiptError_NegativePurchaseTotalValue = AnyError + 0x4302005,
        ReceiptError_NegativePurchaseTaxValue = AnyError + 0x4302006,
        ReceiptError_InvalidValueForPriceAdjustment = AnyError + 0x4302007,
        ReceiptError_VoidOfDescriptiveItem = AnyError + 0x4262001,
        ReceiptError_OperationNotPossible = AnyError + 0x4362001,
        ReceiptError_VoidAfterSbtAdjustment = AnyError + 0x4362002,
        ReceiptError_PurchaseInPayment = AnyError + 0x4362003,
        ReceiptError_NoItemInPurchase = AnyError + 0x4362004,
        ReceiptError_PurchaseFullEndReceipt = AnyError + 0x4362005,
        ReceiptError_UnitPriceChangeNotAllowed = AnyError + 0x4162001,
        ReceiptError_NotReturnableContainer = AnyError + 0x4162002,

        RequestRejected = AnyError + 0x4300001,
        /// <summary>
        /// This decimal literal is 0x44500001, so it masks to AnyError like the codes written as
        /// AnyError plus an offset.
        /// </summary>
        IncorectEcrReply = 1146093569,
        /// <summary>
        /// The journal run is written in decimal: 1141309441 is 0x44070001, and the run counts up
        /// by one to 1141309468, 0x4407001C. All of these mask to AnyError.
        /// </summary>
        InvalidJournalCheckSumm = 1141309441,
        JournalFull_80_percent = 1141309442,
        JournalFull_95_percent = 1141309443,
        JournalFull_MakeReport = 1141309444, 
        JournalFull = 1141309445,
        JournalAutoExportError = 1141309446,
        TextJournalAutoExportError = 1141309447,
        DataJournalAutoExportError = 1141309448,
        TextJournalFull_80_percent = 1141309449,
        TextJournalFull_95_percent = 1141309450,
        TextJournalFull_MakeReport = 1141309451,
        TextJournalFull = 1141309452,

        DataJournalFull_80_percent = 1141309453,
        DataJournalFull_95_percent = 1141309454,
        DataJournalFull_MakeReport = 1141309455,
        DataJournalFull = 1141309456,
        JournalLocked = 1141309457,
        DataJournalLocked = 1141309458,
        TextJournalLocked = 1141309459,
        JournalDayLimitReached = 1141309460,
        TextJournalDayLimitReached = 1141309461,
        DataJournalDayLimitReached = 1141309462,
        JournalDocumentCountLimitReached = 1141309463,
        TextJournalDocumentCountLimitReached = 1141309464,
        DataJournalDocumentCountLimitReached = 1141309465,

        JournalDocumentCorrupted = 1141309466,
        TextJournalDocumentCorrupted = 1141309467,
        DataJournalDocumentCorrupted = 1141309468,

        ValueNotSet_MakeDay_and_MonthFinReport = AnyError + 0x4360001,
        ValueNotSet_MakeDailyFinReport = AnyError + 0x4360002,
        ValueNotSet_MakeMonthlyFinReport = AnyError + 0x4360003,
        ValueNotSet_MakeDrawerReport = AnyError + 0x4360004,
        FullFM_TaxChangeArea = AnyError + 0x4661001,
        /// <summary>
        /// Hardware errors use the 0x5000000 offset block, so HW_Error_HeadIsUp is 0x45000001. GPRS
        /// modem errors follow in the 0x6000000 block.
        /// </summary>
        HW_Error_HeadIsUp = AnyError + 0x5000001,
        HW_Error_NoPaper = AnyError + 0x5000002,
        HW_Error_NoPaperJournal = AnyError + 0x5000003,
        HW_Error_NoPaperReceipt = AnyError + 0x5000004,
        DischargedBattery_ConnectAdapter = AnyError + 0x5000005,

        GPRS_modem_TimeOut = AnyError + 0x6000001,
        GPRS_modem_IsBussy = AnyError + 0x6000002,
        GPRS_modem_ReceiveError = AnyError + 0x6000003,
        GPRS_modem_TransmitionFailed = AnyError + 0x6000004,
        GPRS_modem_IMEI_mismatch = AnyError + 0x6000005,
        GPRS_modem_ICCID_mismatch = AnyError + 0x6000006,

        /// <summary>
        /// Not-supported codes add AnyNotSupported (0x60000000), which sets both the AnyError and
        /// AnyWarning bits, so NotSupportedCountry is 0x60000001. A test like (code &amp; AnyError)
        /// != 0 is therefore true for these codes too. Comparing (code &amp; MainResultTypeMask)
        /// with each grade constant tells the three grades apart.
        /// </summary>
        NotSupportedCountry = AnyNotSupported + 0x1,
        NotSupportedOperation = AnyNotSupported + 0x2,
        NotSupportedOperationParam = AnyNotSupported + 0x3,
        NotSupportedForCurrentSettings = AnyNotSupported + 0x4,

        NotSupportedTable = AnyNotSupported + 0x1001,

        UnknownAllHeaderItems = AnyNotSupported + 0x1002,
        TableClearNotPossible = AnyNotSupported + 0x1003,
        TableClearOutOfRange = AnyNotSupported + 0x1004,

        UnknownRecordAttribute = AnyNotSupported + 0x1005,
        ReceiptNotSupported = AnyNotSupported + 0x2001,
        NotSupportedReceiptMode = AnyNotSupported + 0x2002,
        NotSupportedReceiptType = AnyNotSupported + 0x2003,
        NotSupportedReceiptCommand = AnyNotSupported + 0x2004,
        ReportNotSupported = AnyNotSupported + 0x4001,
        NotSupportedReportParams = AnyNotSupported + 0x4002,

        NotSupportedEcrProtocolVersion = AnyNotSupported + 0x50001,
        NotSupportedEcrType = AnyNotSupported + 0x50002,
        NotSupportedLinkProctocolSetting = AnyNotSupported + 0x1005001,
        NotSupportedLinkProctocolType = AnyNotSupported + 0x1005002,
        NotSupportedLinkProctocolParams = AnyNotSupported + 0x1005003,

        // mask for main result type
        AnyError = 0x40000000,
        /// <summary>
        /// AnyError is bit 30 and AnyWarning is bit 29, and AnyNotSupported sets both.
        /// MainResultTypeMask also covers bit 28, the LowLevel bit. Every offset added to a grade
        /// must stay below 0x10000000, or it reaches these bits and changes the masked result.
        /// </summary>
        AnyWarning = 0x20000000,
        AnyNotSupported = 0x60000000,
        /// <summary>
        /// Worked examples: ReceiptError_NoSuchItem, 0x44142001 &amp; 0x70000000, gives 0x40000000
        /// (AnyError). NotSupportedTable, 0x60001001, gives 0x60000000. NotConnected with LowLevel
        /// OR-ed on is 0x50300101 and gives 0x50000000, which matches none of the grade constants.
        /// </summary>
        MainResultTypeMask = 0x70000000,
        /// <summary>
        /// Flag OR-ed onto a code that a low-level state check reported; it sits in the mask bit
        /// no type uses, so such a code is graded as critical.
        /// </summary>
        LowLevel = 0x10000000,

        /// <summary>
        /// These take the largest offset, 0xFFFFFFF, which fills all 28 bits below LowLevel.
        /// UnknownWarning is therefore 0x2FFFFFFF and UnknownError 0x4FFFFFFF, and they still mask
        /// to plain AnyWarning and AnyError.
        /// </summary>
        UnknownWarning = AnyWarning + 0xFFFFFFF,
        UnknownError = AnyError + 0xFFFFFFF,
    }
}
