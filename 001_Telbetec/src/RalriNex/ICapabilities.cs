/*
 * Reads a named capability value either as text or as an integer.
 */
namespace Telbetec.RalriNex
{
	
	internal interface ICapabilities
	{
		eGRetVal GetValue(string f_CapabilityName, out string f_CapabilityValue);
		
		eGRetVal GetValue(string f_CapabilityName, out int f_CapabilityValue);
	}
}
