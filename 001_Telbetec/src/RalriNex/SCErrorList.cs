/*
 * Translates raw status numbers returned by a register into the library's eGRetVal codes, then
 * classifies eGRetVal codes by severity. FindError picks the number table for the reply type, and
 * FindErrorFromList searches it, falling back to an unknown warning or an unknown error when
 * nothing matches. GetErrorLevel looks a code up in a second table of explicit levels and
 * otherwise classifies it by its masked result type, and GetErrorType reduces that level to a
 * coarse category. For example, number 0x6000B becomes InvalidValueEcrWarning, which has level
 * Warning_DataChange and type Warning. Both tables are static arrays initialised once and shared
 * by every caller.
 */
using System.Diagnostics;

namespace Telbetec.RalriNex
{
	/// <summary>
	/// Stateless static helper; every lookup is a scan over one of the two tables at the bottom.
	/// </summary>
	internal static class SCErrorList
	{
		/// <summary>
		/// Returns true only when the number appears in the table for the given reply type. The out
		/// value is set on every path, so callers can use it even when the result is false. Only
		/// Euro50reply has a table, and any other type yields UnknownError and false.
		/// </summary>
		public static bool FindError(eErrorList f_EcrType, uint f_ErrorNumber, out eGRetVal f_GlobalReturnValue)
		{
			switch (f_EcrType)
			{
				case eErrorList.Euro50reply:
					{
						// The first mask has every bit but the top one set and decides the
						// fallback for unlisted numbers below.
						return FindErrorFromList(s_Euro50ErrorList, f_ErrorNumber, out f_GlobalReturnValue, 0x7FFFFFFF, 0x80000000);
						
					}
				default:
					f_GlobalReturnValue = eGRetVal.UnknownError;
					return false;
			}

		}

		/// <summary>
		/// Linear scan in which the first row with a matching number wins, so the tables need no
		/// particular order; the Euro50 list, for example, places 0x810100C9 after 0x81010100.
		/// </summary>
		private static bool FindErrorFromList(sErrorList[] f_ErrorList, uint f_ErrorNumber, out eGRetVal f_GlobalReturnValue, uint f_WarningMask, uint f_Errormask)
		{
			foreach (sErrorList ErList in f_ErrorList)
			{
				if (ErList.nErrorNumber == f_ErrorNumber)
				{
					f_GlobalReturnValue = ErList.ReturnValue;
					return true;
				}
			}
			// An unlisted number counts as a warning when masking with f_WarningMask leaves it
			// unchanged. With the Euro50 mask 0x7FFFFFFF, an unlisted 0x30001 stays 0x30001 and
			// gives UnknownWarning, while an unlisted 0x80030001 becomes 0x00030001 and gives
			// UnknownError. Zero never reaches this point for Euro50, because it is listed as
			// AllOk.
			if((f_ErrorNumber&f_WarningMask) == f_ErrorNumber)
				f_GlobalReturnValue = eGRetVal.UnknownWarning;
			else
				f_GlobalReturnValue = eGRetVal.UnknownError;
			return false;
		}

		/// <summary>
		/// Explicit rows in s_GlobalErrorLevelList take priority, and every other code is
		/// classified by its result-type bits.
		/// </summary>
		public static eErrLevel GetErrorLevel(eGRetVal f_ErrVal)
		{
			// Linear search in which the first matching row wins.
			foreach (sErrorLevelList ErList in s_GlobalErrorLevelList)
			{
				if (ErList.ErrorCode == f_ErrVal)
				{
					return ErList.ErrorLevel;
				}
			}

			// Only the bits kept by MainResultTypeMask are compared with the AllOk, AnyWarning,
			// AnyError and AnyNotSupported classes. The not-supported class is reported as an
			// unknown error, not as a warning.
			switch (f_ErrVal & eGRetVal.MainResultTypeMask)
			{
				case eGRetVal.AllOk:
					return eErrLevel.AllOk;
				case eGRetVal.AnyWarning:
					return eErrLevel.UnknownWarning;
				case eGRetVal.AnyError:
				case eGRetVal.AnyNotSupported:
					return eErrLevel.UnknownError;
				// Any masked value outside those four classes is treated as critical.
				default:
					return eErrLevel.CrititalError;
			}
		}

		/// <summary>
		/// Built on GetErrorLevel, so a code's category follows the explicit level table first. For
		/// example, InvalidValueEcrWarning has level Warning_DataChange and so type Warning, while
		/// InvalidInputDataType has level DataError and type DataError.
		/// </summary>
		public static eErrTypes GetErrorType(eGRetVal f_ErrorCode)
		{
			eErrLevel ErLevel= SCErrorList.GetErrorLevel(f_ErrorCode);
			switch (ErLevel)
			{
				case eErrLevel.AllOk:
					return eErrTypes.AllOk;
				//  Warnings
				case eErrLevel.Warning_DataChange:
				case eErrLevel.Warning_NotSupported:
				case eErrLevel.Warning_NotFullSupport:
				case eErrLevel.UnknownWarning:
					return eErrTypes.Warning;

				//  Errors in data
				case eErrLevel.DataError:
					return eErrTypes.DataError;

				//  Errors
				case eErrLevel.NoData:
				case eErrLevel.ErrorSend:
				case eErrLevel.CrititalError:
				case eErrLevel.UnknownError:
				case eErrLevel.UnknownExeption:
					return eErrTypes.CriticalError;
				// Any level not named above maps to Unknown, so a new eErrLevel member needs a
				// case here to get a real category.
				default:
					return eErrTypes.Unknown;
			}
		}
		
		/// <summary>
		/// One row of a register number table, pairing a raw status number with the eGRetVal it
		/// translates to; DebuggerDisplay only shapes how the row appears in the debugger.
		/// </summary>
		[DebuggerDisplay("ErrorMapping: {nErrorNumber} = {ReturnValue}")]
		private struct sErrorList
		{
			public uint nErrorNumber;
			public eGRetVal ReturnValue;

			public sErrorList(uint f_nErrorNumber,eGRetVal f_ReturnValue)
			{
				nErrorNumber = f_nErrorNumber;
				ReturnValue = f_ReturnValue;
			}
		}

		/// <summary>
		/// One row of the explicit severity table, pairing an eGRetVal code with the eErrLevel that
		/// GetErrorLevel returns for it.
		/// </summary>
		[DebuggerDisplay("ErrorLevel: {ErrorCode} = {ErrorLevel}")]
		private struct sErrorLevelList
		{
			public eGRetVal ErrorCode;
			public eErrLevel ErrorLevel;

			public sErrorLevelList(eGRetVal f_ErrorCode, eErrLevel f_ErrorLevel)
			{
				ErrorLevel = f_ErrorLevel;
				ErrorCode = f_ErrorCode;
			}
		}

		/// <summary>
		/// Number table for Euro50 replies, reached only through FindError. Several numbers can
		/// share one code: 0x80040025 and 0x80040026 both give ReceiptError_NotReturnableContainer.
		/// If a number were repeated, only its first row would ever be used. Zero maps to AllOk,
		/// and 0x6000B maps to InvalidValueEcrWarning, which the severity table then rates
		/// Warning_DataChange.
		/// </summary>
		private static sErrorList[] s_Euro50ErrorList = 
		{
			new sErrorList(0, eGRetVal.AllOk),

			new sErrorList(0x2000B, eGRetVal.ServiceIntervalPassed),

			new sErrorList(0x50002, eGRetVal.FM_Warning_AlmostFull),
			new sErrorList(0x6000B, eGRetVal.InvalidValueEcrWarning),

			new sErrorList ( 0x10100E2, eGRetVal.JournalFullWarning_80_percent),
			new sErrorList ( 0x10100E3, eGRetVal.JournalFullWarning_95_percent),
			new sErrorList ( 0x10100E4, eGRetVal.JournalFullWarning_MakeReport),
			new sErrorList ( 0x10A000B, eGRetVal.DataJournalFullWarning_80_percent),
			new sErrorList ( 0x10A000C, eGRetVal.DataJournalFullWarning_95_percent),

			new sErrorList(0x80010002, eGRetVal.InvalidInputRecordIndexOutOfRange),
			new sErrorList(0x80020005, eGRetVal.InvalidInputMissingDataEcr),

			new sErrorList(0x80040006, eGRetVal.ReceiptError_PurchaseFullEndReceipt),
			new sErrorList(0x80040009, eGRetVal.ReceiptError_NoSuchItem),
			new sErrorList(0x8004000B, eGRetVal.ReceiptError_MakeFinalPayment),
			new sErrorList(0x8004000E, eGRetVal.ReceiptError_ValueAdjustmentLimit),
			new sErrorList(0x8004000F, eGRetVal.ReceiptError_PercentAdjustmentLimit),
			new sErrorList(0x80040010, eGRetVal.ReceiptError_InvalidValueForPriceAdjustment),
			new sErrorList(0x80040011, eGRetVal.ReceiptError_DuplicatePriceAdjustment),
			new sErrorList(0x80040012, eGRetVal.ReceiptError_NotAdjustableItem),
			new sErrorList(0x80040013, eGRetVal.ReceiptError_Quantity_1_OutOfRange),
			new sErrorList(0x80040014, eGRetVal.ReceiptError_Quantity_2_OutOfRange),
			new sErrorList(0x80040015, eGRetVal.ReceiptError_TotalQuantityOutOfRange),
			new sErrorList(0x80040016, eGRetVal.ReceiptError_InvalidQuantity),
			new sErrorList(0x80040017, eGRetVal.ReceiptError_UnitPriceOutOfRange),
			new sErrorList(0x80040018, eGRetVal.ReceiptError_InvalidUnitPrice),
			new sErrorList(0x80040019, eGRetVal.ReceiptError_PurchaseInPayment),
			new sErrorList(0x8004001C, eGRetVal.ReceiptError_NotEnoughCurrency),
			new sErrorList(0x8004001E, eGRetVal.ReceiptError_SaleImpossibleInactivePLU),
			new sErrorList(0x8004001F, eGRetVal.ReceiptError_UnitPriceChangeNotAllowed),
			new sErrorList(0x80040020, eGRetVal.ReceiptError_ItemNotFound),
			new sErrorList(0x80040021, eGRetVal.ReceiptError_ZeroPluTotalPrice),
			new sErrorList(0x80040022, eGRetVal.ReceiptError_NoSaleYet),
			new sErrorList(0x80040023, eGRetVal.ReceiptError_OperationNotPossible),
			new sErrorList(0x80040025, eGRetVal.ReceiptError_NotReturnableContainer),
			new sErrorList(0x80040026, eGRetVal.ReceiptError_NotReturnableContainer),
			new sErrorList(0x80040027, eGRetVal.ReceiptError_UnfinishedEuroStep),
			new sErrorList(0x80040028, eGRetVal.ReceiptError_IllegalTenderType),
			new sErrorList(0x80040029, eGRetVal.ReceiptError_CanNotUseForeignCurrencyState),

			new sErrorList(0x80040030, eGRetVal.ReceiptError_VoidAfterSbtAdjustment),

			new sErrorList(0x8004003A, eGRetVal.ReceiptError_VoidOfDescriptiveItem),
			new sErrorList(0x8004003B, eGRetVal.ReceiptError_DescriptiveItemSaleNotAllowed),
			new sErrorList(0x8004003C, eGRetVal.ReceiptError_BadTenderValue),

			new sErrorList(0x8004003F, eGRetVal.ReceiptError_InvalidQuantity1_value),
			new sErrorList(0x80040040, eGRetVal.ReceiptError_InvalidQuantity2_value),
			new sErrorList(0x80040041, eGRetVal.ReceiptError_InvalidPaymentValue),
			new sErrorList(0x80040042, eGRetVal.ReceiptError_PaymentValueOutOfRange),
			new sErrorList(0x80040043, eGRetVal.ReceiptError_ChangeTooLarge),
			new sErrorList(0x80040044, eGRetVal.ReceiptError_NoItemInPurchase),
			new sErrorList(0x80040046, eGRetVal.DataJournalFull),

			new sErrorList(0x80040049, eGRetVal.ReceiptError_NotEnoughForeignCurrency),
			new sErrorList(0x80040050, eGRetVal.ReceiptError_NotEnoughCheck),

			new sErrorList(0x80040051, eGRetVal.InsufficientCashierRights),
			new sErrorList(0x80040052, eGRetVal.ReceiptError_NoInvoiceVat),
			new sErrorList(0x80040053, eGRetVal.ReceiptError_InvalidItemTax),

			new sErrorList(0x80050009, eGRetVal.NotAllowedInServiceMode),
			new sErrorList(0x8005000A, eGRetVal.ZeroDailyReportNotPossible),
			new sErrorList(0x8005000B, eGRetVal.MonthlyReportBeforeDailyReport),
			new sErrorList(0x8005000C, eGRetVal.ZeroMonthlyReportNotPossible),

			new sErrorList(0x8005000E, eGRetVal.JournalAutoExportError),
			new sErrorList(0x8005000F, eGRetVal.JournalAutoExportError),

			new sErrorList(0x80050010, eGRetVal.NotImplementedFunction),

			new sErrorList(0x80050011, eGRetVal.InvalidJournalCheckSumm),
			new sErrorList(0x80050012, eGRetVal.TimeSpanBetweenReportsExceeded),
			new sErrorList(0x80050016, eGRetVal.MonthlyDrawerReportBeforeDailyReport),

			new sErrorList(0x80060007, eGRetVal.Unknown_or_NA_Record),
			new sErrorList(0x80060009, eGRetVal.NotSupportedTable),
			new sErrorList(0x8006000A, eGRetVal.UnknownRecordAttribute),
			new sErrorList(0x8006000B, eGRetVal.InvalidValueEcrError),

			new sErrorList(0x8006000C, eGRetVal.CanNotSetValue_ROorNoChangeCondtition),

			new sErrorList(0x8006000F, eGRetVal.CurrencyAutoOperationNotPossible_ParamNotSet),
			new sErrorList(0x80060010, eGRetVal.CanNotSetValue_ValueIsInConflict),
			new sErrorList(0x80060011, eGRetVal.ValueNotSet_MakeDay_and_MonthFinReport),
			new sErrorList(0x80060012, eGRetVal.ValueNotSet_MakeDailyFinReport),
			new sErrorList(0x80060013, eGRetVal.ValueNotSet_MakeMonthlyFinReport),
			new sErrorList(0x80060014, eGRetVal.EcrOperationConditionError),
			new sErrorList(0x80060018, eGRetVal.CanNotSetValue_DuplicateBarCode),
			new sErrorList(0x80060019, eGRetVal.InvalidInputDataType),
			new sErrorList(0x8006001A, eGRetVal.NoGraphicsLogo),
			new sErrorList(0x8006001B, eGRetVal.HeaderNotSet),
			new sErrorList(0x80060021, eGRetVal.CanNotSetValue_DuplicateName),
			new sErrorList(0x80060024, eGRetVal.ValueNotSet_MakeDrawerReport),
			new sErrorList(0x80060025, eGRetVal.CanNotSetValue_DuplicateUniqueValue),
			new sErrorList(0x80060130, eGRetVal.CanNotSetValue_ActiveService),

			new sErrorList(0x80070007, eGRetVal.UnknownCommand),

			new sErrorList(0x80070009, eGRetVal.EcrIsBussy),
			new sErrorList(0x8007000A, eGRetVal.RequestRejected),

			new sErrorList(0x8101006A, eGRetVal.InvalidOrInsupportOperationOrValue),
			new sErrorList(0x810100CF, eGRetVal.NotPossibleInCurrentState),
			new sErrorList(0x810100D8, eGRetVal.ReceiptError_ReceiptTotalOverflow),
			new sErrorList(0x810100D9, eGRetVal.InactiveVatLevel),
			new sErrorList(0x810100DB, eGRetVal.IvalidDateOrTime),
			new sErrorList(0x810100DC, eGRetVal.ReceiptError_NegativePurchaseTaxValue),
			
			new sErrorList(0x810100E8, eGRetVal.EmptyNIP),

			new sErrorList(0x810100ED, eGRetVal.FullFM_TaxChangeArea),
			new sErrorList(0x810100F7, eGRetVal.DayOpenedMoreThan_24_hours),
			new sErrorList(0x81010100, eGRetVal.DischargedBattery_ConnectAdapter),

			new sErrorList(0x810100C9, eGRetVal.HW_Error_HeadIsUp),
			new sErrorList(0x810100CA, eGRetVal.HW_Error_NoPaperJournal),
			new sErrorList(0x810100CB, eGRetVal.HW_Error_NoPaperReceipt),

			new sErrorList(0x810100E2, eGRetVal.JournalFull_80_percent),
			new sErrorList(0x810100E3, eGRetVal.JournalFull_95_percent),
			new sErrorList(0x810100E4, eGRetVal.JournalFull_MakeReport),
			new sErrorList(0x810100E5, eGRetVal.JournalFull),

			new sErrorList(0x810A0009, eGRetVal.JournalFull),
			new sErrorList(0x810A000D, eGRetVal.JournalFull),
			new sErrorList(0x810A0012, eGRetVal.JournalLocked),
			new sErrorList(0x810A0013, eGRetVal.JournalDayLimitReached),
			new sErrorList(0x810A0014, eGRetVal.JournalDocumentCountLimitReached),
			
			new sErrorList(0x810A000B, eGRetVal.DataJournalFull_80_percent),
			new sErrorList(0x810A000C, eGRetVal.DataJournalFull_95_percent),

			new sErrorList(0x810100D2, eGRetVal.CanNotSetFiscalMemoryFull),
			new sErrorList(0x810100EC, eGRetVal.CanNotChangeAfterFiscalization),
			new sErrorList(0x810100F0, eGRetVal.AfterMidnight_MakeReport),
			new sErrorList(0x810100F2, eGRetVal.TwoReportsInOneDayAreNoAllowed),

			new sErrorList(0x810D0070, eGRetVal.GPRS_modem_TimeOut),
			new sErrorList(0x810D0071, eGRetVal.GPRS_modem_IsBussy),
			new sErrorList(0x810D0074, eGRetVal.GPRS_modem_ReceiveError),
			new sErrorList(0x810D0075, eGRetVal.GPRS_modem_TransmitionFailed),
			new sErrorList(0x810D0076, eGRetVal.GPRS_modem_IMEI_mismatch),
			new sErrorList(0x810D0077, eGRetVal.GPRS_modem_ICCID_mismatch)

			
			
		};

		/// <summary>
		/// Codes listed here get the stated level directly. Without a row, a code gets only the
		/// generic level from its masked result type, such as UnknownWarning for the warning class.
		/// AllOk, CommandAccepted and NoMoreDataToRead are all rated AllOk, so GetErrorType reports
		/// all three as AllOk.
		/// </summary>
		private static sErrorLevelList[] s_GlobalErrorLevelList = 
		{
			new sErrorLevelList(eGRetVal.AllOk, eErrLevel.AllOk),
			new sErrorLevelList(eGRetVal.CommandAccepted,eErrLevel.AllOk),
			new sErrorLevelList(eGRetVal.NoMoreDataToRead, eErrLevel.AllOk),

				//	Warnings

			new sErrorLevelList( eGRetVal.UnknownSomeHeaderItems , eErrLevel.Warning_NotFullSupport ), //	Warnings

				//	Errors
			new sErrorLevelList( eGRetVal.InvalidInputMissingData , eErrLevel.DataError ), // Data error

			new sErrorLevelList( eGRetVal.InvalidInputTooMuchData , eErrLevel.DataError ),
			new sErrorLevelList( eGRetVal.InvalidInputRecordIndexOutOfRange , eErrLevel.DataError ),
			new sErrorLevelList( eGRetVal.CanNotSetValue_ROorNoChangeCondtition , eErrLevel.DataError ),
			new sErrorLevelList( eGRetVal.CanNotSetValue_ValueIsInConflict , eErrLevel.DataError ),
			new sErrorLevelList( eGRetVal.CanNotSetValue_DuplicateBarCode , eErrLevel.DataError ),
			new sErrorLevelList( eGRetVal.InvalidInputDataType , eErrLevel.DataError ),
			new sErrorLevelList( eGRetVal.CanNotSetValue_DuplicateName , eErrLevel.DataError ),

			new sErrorLevelList( eGRetVal.IntValueOutOfRangeWarning , eErrLevel.Warning_DataChange ),
			new sErrorLevelList( eGRetVal.DataValueOutOfRangeWarning , eErrLevel.Warning_DataChange ),
			new sErrorLevelList( eGRetVal.InvalidInputZeroDataWarning  , eErrLevel.Warning_DataChange ),
			new sErrorLevelList( eGRetVal.InvalidInputValueWarning  , eErrLevel.Warning_DataChange ),
			new sErrorLevelList( eGRetVal.InvalidValueEcrWarning  , eErrLevel.Warning_DataChange )


		};
	}
}
