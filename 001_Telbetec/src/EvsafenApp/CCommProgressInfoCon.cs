/*
 * Writes communication progress, function results, errors and device information to the console,
 * tracking where the cursor is so output lines neither collide nor pile up blank lines. The
 * inherited counter m_FreeLinesCount holds this state: -2 means a "Name(" start is still open on
 * the line, -1 means a progress line is unfinished, and 0 or more counts the blank lines written
 * since the last text. The display methods read and update that counter, so they work together
 * when called in order: start, progress, then end or error. InfoText collects the title and the
 * device table pieces and prints each once they are complete.
 */
using System;
using System.Linq;
using System.Text;
using Telbetec.ConUtils;

namespace Telbetec.EvsafenApp
{
    class CCommProgressInfoCon : CCommProgressInfo
    {
        protected string m_DisplayTableName;
        protected string m_DisplayOperation;
        protected string m_DisplayEcrName;

        /// <summary>
        /// Separator used to split both the device info header and the device info data; it can be
        /// changed with SetDevInfoSplitChar.
        /// </summary>
        protected char m_DevInfoSplitChar = '\t';
        protected string[] m_DevInfoHeader;
        protected string[] m_DevInfoData;

        /// <summary>
        /// A null or empty line counts as one more blank line, and any text resets the count to 0.
        /// </summary>
        protected override void DisplayLine(string f_DisplayLine, bool f_NewLine)
        {
            // If the cursor is still partway through a line, end that line first, so the text or
            // blank line starts on a fresh line.
            if (f_NewLine && m_FreeLinesCount < 0)
            {
                Console.WriteLine();
                m_FreeLinesCount = 0;
            }
            Console.WriteLine(f_DisplayLine);
            if(m_FreeLinesCount <0)
                m_FreeLinesCount = -1;

            if (f_DisplayLine == null || f_DisplayLine == "")
            {
                m_FreeLinesCount++;
                return;
            }
            m_FreeLinesCount = 0;
        }
        /// <summary>
        /// The caller's builder is modified in place: it may get a leading carriage return.
        /// </summary>
        protected override void DisplayProgress(StringBuilder f_ProgressLine)
            {
                if (f_ProgressLine == null)
                {
                    return;
                }
                // A carriage return sends the cursor back to the start of the line, so each
                // progress update overwrites the last unfinished line instead of adding a new one.
                if (m_FreeLinesCount < 0)
                {
                  f_ProgressLine.Insert(0, '\r');
                }
                Console.Write(f_ProgressLine.ToString());
                m_FreeLinesCount = -1;
            }
        protected override void DisplayStartFunction(string f_FunctionName, string f_Param)
        {
            Console.Write(f_FunctionName);
            Console.Write("(");
            if (f_Param != null)
            {
                Console.Write(f_Param);
            }
            // -2 marks that only "Name(" is on the line, so DisplayEndFunction can overwrite it.
            m_FreeLinesCount = -2;
        }
        protected override void DisplayEndFunction(StringBuilder f_DisplayText, bool f_IsError)
        {
            string str = CConOut.TextToCon(f_DisplayText.ToString());
            f_DisplayText.Length = 0;
            f_DisplayText.Append(str);
            // If no progress was shown since the start, the result overwrites the "Name(" line.
            // Otherwise blank lines are added until at least one is present. From -1, one pass
            // ends the line and writes a blank line, giving a count of 1.
            if (m_FreeLinesCount == -2)
                f_DisplayText.Insert(0, '\r');
            else
                while (m_FreeLinesCount < 1)
                    DisplayLine(null, true);
            DisplayLine(f_DisplayText.ToString(), false);
        }

        public override void EnterFinallyBlock()
        {
            // Ensures at least one blank line separates what follows.
            while(m_FreeLinesCount < 1)
                DisplayLine(null, true);
        }

        public override void DisplayError(string f_ErrorText, bool f_Warning)
        {
            while (m_FreeLinesCount < 1)
                DisplayLine(null, true);

            DisplayLine(f_ErrorText, true);
            ProcessError(null, f_ErrorText, f_Warning);
        }

        protected override void ProcessError(string f_Function, string f_ErrorText, bool f_Warning)
            {
            }

        /// <summary>
        /// The first switch stores the value and the second decides whether enough is known to
        /// print.
        /// </summary>
        public override void InfoText(eInfoText f_TextType, string f_Text)
        {
            int i, maxWidth;
            StringBuilder str;

            switch (f_TextType)
            {
                case eInfoText.EcrName:
                    m_DisplayEcrName = f_Text;
                    break;

                case eInfoText.Operation:
                    m_DisplayOperation = f_Text;
                    break;

                case eInfoText.TableName:
                    m_DisplayTableName = f_Text;
                    break;

                case eInfoText.EcrInfoData:
                    m_DevInfoData = f_Text.Split(m_DevInfoSplitChar);
                    break;

                case eInfoText.EcrInfoHeader:
                    m_DevInfoHeader = f_Text.Split(m_DevInfoSplitChar);
                    break;
            }

            switch (f_TextType)
            {
                case eInfoText.EcrName:
                case eInfoText.Operation:
                case eInfoText.TableName:
                    // The title prints only when all three parts are set. Stored parts stay, so a
                    // later change to any one of them prints the title again.
                    if (
                        !String.IsNullOrEmpty(m_DisplayEcrName) &&
                        !String.IsNullOrEmpty(m_DisplayOperation) &&
                        !String.IsNullOrEmpty(m_DisplayTableName)
                        )
                    {
                        DisplayLine(
                            "\"" +
                            m_DisplayEcrName +
                            "\" " +
                            m_DisplayTableName +
                            " /" +
                            m_DisplayOperation
                            , true);
                        DisplayLine("", true);
                    }
                    break;

                case eInfoText.EcrInfoHeader:
                case eInfoText.EcrInfoData:
                    // The header stays stored, while the data is cleared after printing, so each
                    // new data line prints once against the last header.
                    if (m_DevInfoData != null && m_DevInfoHeader != null)
                    {
                        i = 0;
                        maxWidth = 0;
                        // Labels are padded to the longest header name. With headers "Serial" and
                        // "Fw", the width is 6, so the output is "Fw     = x".
                        while (i < m_DevInfoHeader.Length)
                        {
                            if (maxWidth < m_DevInfoHeader[i].Length)
                                maxWidth = m_DevInfoHeader[i].Length;
                            i++;
                        }
                       

                        i = 0;
                        str = new StringBuilder(80);
                        while (i < m_DevInfoData.Length)
                        {

                            str.Length = 0;
                            if (i < m_DevInfoHeader.Length)
                                str.Append(m_DevInfoHeader[i]);

                            // Fields with empty data are skipped entirely.
                            if (m_DevInfoData[i] == "")
                            {
                                i++;
                                continue;
                            }

                            while (str.Length < maxWidth)
                                str.Append(" ");

                            str.Append(" = "); 
                           
                            if (i < m_DevInfoData.Length)
                                str.Append(CConOut.TextToCon(m_DevInfoData[i]));
                            i++;
                            DisplayLine(str.ToString(), true);
                        }
                        
                        m_DevInfoData = null;
                    }
                    break;
            }
        }
         /// <summary>
         /// Only data and headers split after this call use the new separator.
         /// </summary>
         public void SetDevInfoSplitChar(char f_DevInfoSplitChar)
        {
            m_DevInfoSplitChar = f_DevInfoSplitChar;
        }
        public override void SetErrorFileName(string f_FileName)
        {
        }
    }
}
