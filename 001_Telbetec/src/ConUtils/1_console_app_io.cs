using System;

namespace Telbetec.ConUtils
{
	internal class CConIn
	{
		private class SKeyDescriptor
		{
			[Flags]
			public enum eShState
			{
				Shift = 0x01,
				Alt = 0x02,
				Control = 0x04
			}
			string m_ConValue;
			eShState m_ShiftState;
			char m_Char;

			public SKeyDescriptor(string f_Value, char f_Char, eShState f_Shift)
			{
				m_ConValue = f_Value;
				m_Char = f_Char;
				m_ShiftState = f_Shift;
			}
		}
	}

	/// <summary>
	/// Prepares text for console output.
	/// </summary>
	internal static class CConOut
	{
		static bool s_IsUnicode;
		/// <summary>
		/// Unicode output is on from startup, so TextToCon returns its input unchanged.
		/// </summary>
		static CConOut()
		{
			s_IsUnicode = true;
		}

		/// <summary>
		/// Convert the text wrom memory buffer to console printable text. If the console is in Unicode output mode, the method return the same string
		/// </summary>
		/// <param name="f_MemText"></param>
		/// <returns></returns>
		static public string TextToCon(string f_MemText)
		{

			//
			//	OEM to ANSI transalation table  
			//

			char[] OEMToANSIConvertTable = new char[]
			{
				(char)0x0000, (char)0x263A, (char)0x263B, (char)0x2665,
				(char)0x2666, (char)0x2663, (char)0x2660, (char)0x2022,
				(char)0xD580, (char)0xD581, (char)0x240A, (char)0x2642,
				(char)0x2640, (char)0x266A, (char)0x266B, (char)0x263C,

				(char)0x25BA, (char)0x25C4, (char)0x2195, (char)0x203C,
				(char)0x00B6, (char)0x00A7, (char)0x25AC, (char)0x21A8,
				(char)0x2191, (char)0x2193, (char)0x2192, (char)0x2190,
				(char)0x221F, (char)0x2194, (char)0x25B2, (char)0x25BC,

				(char)0x0020, (char)0x0021, (char)0x0022, (char)0x0023,
				(char)0x0024, (char)0x0025, (char)0x0026, (char)0x0027,
				(char)0x0028, (char)0x0029, (char)0x002A, (char)0x002B,
				(char)0x002C, (char)0x002D, (char)0x002E, (char)0x002F,

				(char)0x0030, (char)0x0031, (char)0x0032, (char)0x0033,
				(char)0x0034, (char)0x0035, (char)0x0036, (char)0x0037,
				(char)0x0038, (char)0x0039, (char)0x003A, (char)0x003B,
				(char)0x003C, (char)0x003D, (char)0x003E, (char)0x003F,

				(char)0x0040, (char)0x0041, (char)0x0042, (char)0x0043,
				(char)0x0044, (char)0x0045, (char)0x0046, (char)0x0047,
				(char)0x0048, (char)0x0049, (char)0x004A, (char)0x004B,
				(char)0x004C, (char)0x004D, (char)0x004E, (char)0x004F,

				(char)0x0050, (char)0x0051, (char)0x0052, (char)0x0053,
				(char)0x0054, (char)0x0055, (char)0x0056, (char)0x0057,
				(char)0x0058, (char)0x0059, (char)0x005A, (char)0x005B,
				(char)0x005C, (char)0x005D, (char)0x005E, (char)0x005F,

				(char)0x0060, (char)0x0061, (char)0x0062, (char)0x0063,
				(char)0x0064, (char)0x0065, (char)0x0066, (char)0x0067,
				(char)0x0068, (char)0x0069, (char)0x006A, (char)0x006B,
				(char)0x006C, (char)0x006D, (char)0x006E, (char)0x006F,

				(char)0x0070, (char)0x0071, (char)0x0072, (char)0x0073,
				(char)0x0074, (char)0x0075, (char)0x0076, (char)0x0077,
				(char)0x0078, (char)0x0079, (char)0x007A, (char)0x007B,
				(char)0x007C, (char)0x007D, (char)0x007E, (char)0x007F,

				(char)0x0410, (char)0x0411, (char)0x0412, (char)0x0413,
				(char)0x0414, (char)0x0415, (char)0x0416, (char)0x0417,
				(char)0x0418, (char)0x0419, (char)0x041A, (char)0x041B,
				(char)0x041C, (char)0x041D, (char)0x041E, (char)0x041F,

				(char)0x0420, (char)0x0421, (char)0x0422, (char)0x0423,
				(char)0x0424, (char)0x0425, (char)0x0426, (char)0x0427,
				(char)0x0428, (char)0x0429, (char)0x042A, (char)0x042B,
				(char)0x042C, (char)0x042D, (char)0x042E, (char)0x042F,

				(char)0x0430, (char)0x0431, (char)0x0432, (char)0x0433,
				(char)0x0434, (char)0x0435, (char)0x0436, (char)0x0437,
				(char)0x0438, (char)0x0439, (char)0x043A, (char)0x043B,
				(char)0x043C, (char)0x043D, (char)0x043E, (char)0x043F,

				(char)0x2591, (char)0x2592, (char)0x2593, (char)0x2558,
				(char)0x2563, (char)0x2558, (char)0x2557, (char)0x2559,
				(char)0x2555, (char)0x255C, (char)0x255B, (char)0x2593,
				(char)0x2590, (char)0x2593, (char)0x2593, (char)0x2593,

				(char)0x2593, (char)0x2593, (char)0x2593, (char)0x2593,
				(char)0x2593, (char)0x2555, (char)0x2553, (char)0x2551,
				(char)0x2593, (char)0x2593, (char)0x2557, (char)0x255D,
				(char)0x2557, (char)0x2558, (char)0x255C, (char)0x255B,

				(char)0x2524, (char)0x2524, (char)0x258C, (char)0x2588,
				(char)0x258C, (char)0x2590, (char)0x2580, (char)0x2557,
				(char)0x2550, (char)0x255A, (char)0x2588, (char)0x2588,
				(char)0x2588, (char)0x2588, (char)0x2592, (char)0x2592,

				(char)0x2593, (char)0x2518, (char)0x2590, (char)0x2580,
				(char)0x2580, (char)0x00D9, (char)0x00DA, (char)0x00DB,
				(char)0x00DC, (char)0x00DD, (char)0x00DE, (char)0x0020,
				(char)0x00DF, (char)0x00E0, (char)0x00E1, (char)0x00E2,

				(char)0x00E3, (char)0x00E4, (char)0x00E5, (char)0x00E6,
				(char)0x00E7, (char)0x00E8, (char)0x00E9, (char)0x00EA,
				(char)0x00EB, (char)0x00EC, (char)0x00ED, (char)0x00EE,
				(char)0x00EF, (char)0x00F0, (char)0x00F1, (char)0x00F2,

				(char)0x00F3, (char)0x00F4, (char)0x00F5, (char)0x00F6,
				(char)0x00F7, (char)0x00F8, (char)0x00F9, (char)0x00FA,
				(char)0x00FB, (char)0x00FC, (char)0x00FD, (char)0x00FE,
				(char)0x00FF, (char)0x00D7, (char)0x00A0, (char)0x00C1
			};


			// In Unicode mode, and for null input, the text passes through as it is. The table is
			// not consulted.
			if (s_IsUnicode || f_MemText == null) return f_MemText;

			int Len = f_MemText.Length;
			char[] charArray = new char[Len];
			for (int i = 0; i < Len; ++i)
			{
				// Each character is used directly as an index into a 256-entry table. Any
				// character at 256 or above would fall outside the table.
				charArray[i] = OEMToANSIConvertTable[(f_MemText[i])];
			}
			return new string(charArray);
		}
	}
}
