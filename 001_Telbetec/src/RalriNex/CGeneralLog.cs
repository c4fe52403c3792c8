/*
 * Base logger behind three log interfaces, plus a console implementation. A link packet is logged
 * as a direction header and, when a converter is set, as its bytes rendered as text; a free line
 * from FreeLineToLog marks each switch between sending and receiving. Function tracing indents
 * every line by the nesting depth kept in m_CurrentLevel, which EnterFunction raises and
 * LeaveFunction lowers, so calls must be paired for the indentation to stay right. Subclasses
 * supply only SendToLog, FreeLineToLog and GetCurrentConfig, and GenerateLogClass builds the
 * console variant from a config string.
 */
using System;
using System.Text;
using Telbetec.ConUtils;

namespace Telbetec.RalriNex
{
	

	internal abstract class CGeneralLog : ITextAppPacketLog, IAppCallLog, ICallInterfaceLog
	{
		protected enum eLastLogOperation
		{
			lloNone = 0,
			lloSent = 1,
			lloRcv = 2,
		}

		/// <summary>
		/// Direction of the last logged packet; it starts at lloNone, so the first packet is never
		/// preceded by a free line.
		/// </summary>
		protected CGeneralLog.eLastLogOperation m_LastOperation;
		/// <summary>
		/// Call nesting depth used for indentation; EnterFunction raises it and LeaveFunction
		/// lowers it, never below zero.
		/// </summary>
		protected Int32 m_CurrentLevel;
		/// <summary>
		/// When set, trailing CR and LF bytes are stripped from packets before conversion.
		/// </summary>
		protected Boolean m_RemoveLastLineEd;
		/// <summary>
		/// Optional converter from packet bytes to text; while it is null, only the direction
		/// headers are logged.
		/// </summary>
		protected ITextBinConvert m_DataConvertor;

		/// <summary>
		/// The config is matched case-insensitively, and only "con" is supported. Null or empty
		/// means no logging and still returns AllOk, so callers must check for a null log as well
		/// as the return value.
		/// </summary>
		public static CGeneralLog GenerateLogClass(string f_ConfigValue, out eGRetVal f_RetVal)
		{
			f_RetVal = (eGRetVal.AllOk);
			if (f_ConfigValue == null || f_ConfigValue == "") return null;
			f_ConfigValue = f_ConfigValue.ToLower();
			if (f_ConfigValue == "con") return new CConsoleLog(true);
			else
			{
				f_RetVal = eGRetVal.NotSupportedOperationParam;
				return null;
			}
		}

		public void SetDataConvertor(ITextBinConvert f_DataConvertor)
		{
			m_DataConvertor = f_DataConvertor;

		}

		public virtual void ReadedLinkPacket(Byte[] f_Data, Int32 f_DataLength)
		{
			if (m_LastOperation == CGeneralLog.eLastLogOperation.lloSent)
			{
				this.FreeLineToLog();
			}
			this.SendToLog("<-- (received)");
			m_LastOperation = CGeneralLog.eLastLogOperation.lloRcv;
			if (m_DataConvertor == null) return;
			// Example: a 4-byte reply ending in CR LF is logged as its first 2 bytes, and a packet
			// made only of line ends is trimmed to zero and logs nothing after the header.
			if (m_RemoveLastLineEd && f_DataLength > 0)
			{
				while (f_DataLength > 0 && (f_Data[f_DataLength - 1] == 0x0A || f_Data[f_DataLength - 1] == 0x0D))
				{
					f_DataLength--;
				}
			}
			if (f_Data != null && f_DataLength > 0)
			{
				String RecString;
				m_DataConvertor.BinToStr(f_Data, 0, f_DataLength, out RecString);
				this.SendToLog(RecString);
			}
		}

		public virtual void SentLinkPacket(Byte[] f_Data, Int32 f_DataStart, Int32 f_DataLength)
		{
			if (m_LastOperation == CGeneralLog.eLastLogOperation.lloRcv)
			{
				this.FreeLineToLog();
			}
			this.SendToLog("--> (sent)");
			m_LastOperation = CGeneralLog.eLastLogOperation.lloSent;
			if (m_DataConvertor == null) return;
			if (m_RemoveLastLineEd && f_DataLength > 0)
			{
				// Same trimming, but measured from f_DataStart because the sent data can sit
				// inside a larger buffer.
				while (f_DataLength > 0 && (f_Data[f_DataStart + f_DataLength - 1] == 0x0A || f_Data[f_DataStart + f_DataLength - 1] == 0x0D))
				{
					f_DataLength--;
				}
			}
			if (f_Data != null && f_DataLength > 0)
			{
				String RecString;
				m_DataConvertor.BinToStr(f_Data, f_DataStart, f_DataLength, out RecString);
				this.SendToLog(RecString);
			}
		}

		public virtual void ErrorState(eGRetVal f_GlobalErrorType)
		{
			this.SendToLog(f_GlobalErrorType.ToString());
		}

		public virtual void AdditionalInfo(string f_AddDeription)
		{
			this.SendToLog(f_AddDeription);
		}

		abstract public bool SendToLog(String f_DataToLog);

		abstract public bool FreeLineToLog();

		virtual protected string GetCurrentLevelSring()
		{
			// Two spaces per level, so level 3 gives six spaces.
			Int32 actLevel = m_CurrentLevel;
			StringBuilder LevelString = new StringBuilder(80);
			while (actLevel > 0)
			{
				LevelString.Append("  ");
				actLevel--;
			}
			return LevelString.ToString();
		}

		public virtual void EnterFunction(string f_FunctionName, params string[] f_Params)
		{
			string FnctToPrint = this.GetCurrentLevelSring() + "→" + f_FunctionName + "(";

			if (f_Params != null && f_Params.Length > 0)
			{
				for (int i = 0; i < (f_Params.Length); i++)
				{
					if (i == 0) FnctToPrint = FnctToPrint + f_Params[i];
					else FnctToPrint = FnctToPrint + ", " + f_Params[i];
				}
			}
			FnctToPrint = FnctToPrint + ")";
			this.SendToLog(FnctToPrint);
			// Raised after printing, so the entry line uses the caller's indentation and nested
			// calls indent one step further.
			m_CurrentLevel++;
		}

		public virtual void LeaveFunction(params string[] values)
		{
			// Lowered before the line is built, so the return line aligns with its entry line. For
			// example, values "0" and "x" give "← = 0← x".
			if (m_CurrentLevel > 0) m_CurrentLevel--;
			string FnctToPrint = this.GetCurrentLevelSring();
			if (values != null && values.Length > 0)
			{
				for (int i = 0; i < (values.Length); i++)
				{
					if (i == 0) FnctToPrint = FnctToPrint + "← = " + values[i];
					else FnctToPrint = FnctToPrint + "← " + values[i];
				}
			}

			this.SendToLog(FnctToPrint);
		}

		public virtual void LeaveFunction(object firstParam, params string[] values)
		{
			if (m_CurrentLevel > 0) m_CurrentLevel--;
			string FnctToPrint = this.GetCurrentLevelSring();
			// A null result still prints the "← = " marker, so the line keeps the same shape.
			if (firstParam == null)
			{
				FnctToPrint = FnctToPrint + "← = ";
			}
			else
			{
				FnctToPrint = FnctToPrint + "← = " + firstParam.ToString();
			}
			if (values != null && values.Length > 0)
			{
				for (int i = 0; i < (values.Length); i++)
				{
					FnctToPrint = FnctToPrint + "← " + values[i];
				}
			}

			this.SendToLog(FnctToPrint);
		}
		public virtual void ReceivedData(String f_ReceivedData)
		{
			this.SendToLog(this.GetCurrentLevelSring() + "<-- Data: " + f_ReceivedData.ToString());
		}

		public virtual void ReceivedError(String f_ReceivedError)
		{
			this.SendToLog(this.GetCurrentLevelSring() + "<-- Error: " + f_ReceivedError.ToString());
		}

		abstract public string GetCurrentConfig();

		protected CGeneralLog()
		{
		}
	}

	internal class CConsoleLog : CGeneralLog
	{
		public override bool SendToLog(String f_DataToLog)
		{
			Console.WriteLine(CConOut.TextToCon(f_DataToLog));
			return true;
		}

		public override bool FreeLineToLog()
		{
			Console.WriteLine();
			return true;
		}

		public override string GetCurrentConfig()
		{
			// This is the same string GenerateLogClass accepts, so the config can recreate this
			// log.
			return "con";
		}

		public CConsoleLog(Boolean f_RemoveLastLineEd)
		{
			m_RemoveLastLineEd = f_RemoveLastLineEd;
		}
	}
}
