/*
 * Interfaces for call tracing: ICallInterfaceLog logs entering and leaving functions and reports
 * its config string, and IAppCallLog adds received data and errors.
 */
namespace Telbetec.RalriNex
{
	

	internal interface ICallInterfaceLog
	{
		void EnterFunction(string f_FunctionName, params string[] f_Params);

		void LeaveFunction(params string[] values);
		void LeaveFunction(object firstParam, params string[] values);

		string GetCurrentConfig();
	}

	internal interface IAppCallLog : ICallInterfaceLog
	{
		void ReceivedData(string f_ReceivedData);
		void ReceivedError(string f_ReceivedError);
	}
}
