/*
 * Describes a console key by its console value string, character and a combinable set of Shift,
 * Alt and Control flags.
 */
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
}
