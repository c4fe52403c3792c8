/*
 * Extends ICapabilitiesList with opening a register list chosen by country code and type name.
 */
namespace Telbetec.RalriNex
{
	internal interface ICashRegList : ICapabilitiesList
	{
		eGRetVal OpenCashRegisterList(string f_CountryCode, string f_EcrTypeName);
		
	}
}
