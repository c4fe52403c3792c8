/*
 * Callback contract through which communication code reports progress: categorised info texts, the
 * start and end of each function with error or warning flags, a counted progress position, named
 * operation blocks, a finally marker and error messages.
 */
namespace Telbetec.EvsafenApp
{
	public enum eInfoText
	{
		EcrName,
		Operation,
		TableName,
		EcrInfoHeader,
		EcrInfoData
	}

	/// <summary>
	/// Summary description for ICommProgressInfo
	/// </summary>
	public interface ICommProgressInfo
	{
		void InfoText(eInfoText f_TextType, string f_Text);
		void StartFunction(string f_Function, string f_Param, bool f_InitFnct);
		void EndFunction( string f_RetVal, bool f_IsError, bool f_IsWarning);
		void EndFunction();

		void SetupProgressCount (int f_Count);
		void DisplayProgress (int f_ActPos);

		void StartOperationBlock(string f_BlockName);
		void EndOperationBlock();
		void EnterFinallyBlock();

		void DisplayError(string f_ErrorText, bool f_Warning);
	}
}
