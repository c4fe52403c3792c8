/*
 * Tracks one open function call and a nesting level of operation blocks, and formats the text
 * shown for them. StartFunction records the name and parameters, and EndFunction builds
 * "name(params) == result" and then clears that state. Output is produced only when all functions
 * are displayed, when the call is an initialization call, or when it ends with an error or
 * warning. Block start and end calls shift the indentation of later lines by two spaces per level.
 * Derived classes supply the actual output, progress display and error processing.
 */
using System.Text;

namespace Telbetec.EvsafenApp
{
  #region ===== CCommProgressInfo =====
  internal abstract class CCommProgressInfo : ICommProgressInfo
  {
    protected string m_FunctionName;
    protected string m_FunctionParam;
    protected bool m_DisplayAllFunctions;
    protected bool m_InitializationFunction;
    protected bool m_DisplayProgress = true;
    protected int m_ProgressMaxCount;
    protected int m_BlockLevel;
    protected int m_FreeLinesCount;

    protected abstract void DisplayLine(string f_DisplayLine, bool f_NewLine);

    protected virtual void DisplayLine(int f_IdentLevel, string f_DisplayLine, bool f_NewLine)
    {
      // Empty text is passed on as null, so blank lines carry no indentation.
      if ((f_DisplayLine == null) || (f_DisplayLine == ""))
      {
        DisplayLine(null, f_NewLine);
        return;
      }
      // A level of 0 means "use the current block level", so an explicit zero indent cannot be
      // requested.
      if (f_IdentLevel == 0) f_IdentLevel = m_BlockLevel;
      StringBuilder outLine = new StringBuilder(80);
      while (f_IdentLevel-- > 0)
        outLine.Append("  ");
      outLine.Append(f_DisplayLine);
      DisplayLine(outLine.ToString(), f_NewLine);
    }

    protected abstract void DisplayProgress(StringBuilder f_ProgressLine);

    protected virtual void DisplayStartFunction(string f_FunctionName, string f_Param)
    {
    }

    protected virtual void DisplayEndFunction(StringBuilder f_DisplayText, bool f_IsError)
    {
      DisplayLine(0, f_DisplayText.ToString(), true);
    }

    public abstract void EnterFinallyBlock();

    public abstract void DisplayError(string f_ErrorText, bool f_Warning);
    protected abstract void ProcessError(string f_Function, string f_ErrorText, bool f_Warning);

    public virtual void StartFunction(string f_Function, string f_Param, bool f_InitFnct)
    {
      // Starting a new function while one is still open closes the old one as a warning with the
      // result "???", which also sends it through ProcessError.
      if (m_FunctionName != null)
        EndFunction("???", false, true);
      m_FunctionName = f_Function;
      if (f_Param == null)
        m_FunctionParam = "";
      else
        m_FunctionParam = f_Param;
      m_InitializationFunction = f_InitFnct;

      if (m_DisplayAllFunctions || m_InitializationFunction)
        if (m_FunctionName != null)
          DisplayStartFunction(f_Function, m_FunctionParam);
    }

    public virtual void EndFunction(string f_RetVal, bool f_IsError, bool f_IsWarning)
    {
      // Errors and warnings are always reported, whatever the display flags say.
      if (m_DisplayAllFunctions || m_InitializationFunction || f_IsError || f_IsWarning)
      {
        if (m_FunctionName != null)
        {
          StringBuilder dispLine = new StringBuilder(80);

          dispLine.Append(m_FunctionName);
          if (m_FunctionParam != null)
          {
            dispLine.Append("(");
            dispLine.Append(m_FunctionParam);
            dispLine.Append(")");
          }
          else
          {
            dispLine.Append("()");
          }
          // ProcessError gets the call text before the " == result" part is appended.
          if (f_IsError || f_IsWarning)
            ProcessError(dispLine.ToString(), f_RetVal, f_IsWarning);

          if (f_RetVal != null)
          {
            dispLine.Append(" == ");
            dispLine.Append(f_RetVal);
          }
          DisplayEndFunction(dispLine, f_IsError || f_IsWarning);
        }
      }
      // Clears the state even when nothing was shown, so the next StartFunction does not see a
      // still-open function.
      m_FunctionName = null;
      m_FunctionParam = null;
    }

    public virtual void EndFunction()
    {
      EndFunction(null, false, false);
    }

    public virtual void SetupProgressCount(int f_Count)
    {
      m_ProgressMaxCount = f_Count;
    }

    public virtual void DisplayProgress(int f_ActPos)
    {
      StringBuilder progressLine = new StringBuilder(80);
      int identCnt = m_BlockLevel;
      while (identCnt-- > 0) progressLine.Append("  ");
      progressLine.Append("Q:");
      progressLine.Append(f_ActPos);

      // Without a positive maximum only "Q:pos" is shown, and a position past the maximum is
      // padded instead of given a percentage.
      if (m_ProgressMaxCount > 0)
      {
        if (m_ProgressMaxCount < f_ActPos)
        {
          progressLine.Append("           ");
        }
        else
        {
          progressLine.Append(" (");
          // Computes hundredths of a percent in long to avoid int overflow. For position 1 of 3:
          // 10000/3 = 3333, shown as "33.33 %".
          long actProc = (long)f_ActPos * 10000;
          actProc /= m_ProgressMaxCount;
          progressLine.Append(actProc / 100);
          progressLine.Append('.');
          progressLine.Append((actProc % 100) / 10);
          progressLine.Append(actProc % 10);
          progressLine.Append(" %)");
        }
      }

      DisplayProgress(progressLine);
    }

    public virtual void StartOperationBlock(string f_BlockName)
    {
      // Writes a blank line and the block name at the old level, then raises the level so that
      // later lines are indented one step deeper.
      DisplayLine(m_BlockLevel, null, true);
      DisplayLine(m_BlockLevel, f_BlockName, true);
      m_BlockLevel++;
      DisplayLine(m_BlockLevel, null, true);
    }

    public virtual void EndOperationBlock()
    {
      DisplayLine(m_BlockLevel, null, true);
      // The level never drops below zero, so an unmatched end call is tolerated.
      if (m_BlockLevel > 0)
        m_BlockLevel--;
      DisplayLine(m_BlockLevel, null, true);
    }

    public abstract void InfoText(eInfoText f_TextType, string f_Text);

    public abstract void SetErrorFileName(string f_FileName);
  }
  #endregion
}
