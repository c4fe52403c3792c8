using System;
using System.Text;
using System.IO;
using Telbetec.RalriNex;

namespace Telbetec.Utils
{
    /// <summary>
    /// Untilities for handling data as a string. These functions provide a simple line oriented string abstraction, rather than having
    /// to deal with the TextReader of TextWriter directly while not having to deal with text representing file or Internet  fundamentally different
    /// input streams differently readers all act as the same abstract data type,
    /// </summary>
    internal abstract class CAbstractDataFile : IDisposable
    {
        #region Abstract methods

        /// <summary>
        /// Opens the data file as text. This function should apply whatever encoding is required by default.
        /// </summary>
        /// <param name="f_FileName">The name of the file to open.</param>
        public abstract eGRetVal OpenFile(string f_FileName);

        /// <summary>
        /// Read the whole file or nested file.
        /// </summary>
        public abstract bool ReadWholeStr(out string f_Data);

        /// <summary>
        /// Closes the file or nested file. This has to be called or the disposable interface will not work reliably.
        /// It might be called either by the class user or by the IDisposable interface.
        /// </summary>
        public abstract eGRetVal Close();
        #endregion Abstract methods

        /// <summary>
        /// Reads the contents of the file or stream object as an array of lines.
        /// </summary>
        /// <param name="f_DataLines">The array of lines of the data items, null if no lines are read.</param>
        /// <returns>True if the method completes normally, false if one of the read functions fails.</returns>
        public virtual bool ReadWholeArray(out string[] f_DataLines)
        {
            f_DataLines = null;
            string lRawDataText;
            if (!ReadWholeStr(out lRawDataText))
            {
                return false;
            }
            try
            {
                // SplitStringToLines throws on a null input, and that is reported as false here.
                f_DataLines = SplitStringToLines(lRawDataText);
                return true;
            }
            catch
            {
                return false;
            }
        } // public virtual bool ReadWholeArray(out string[] f_DataLines)

        /// <summary>
        /// This method is similar to string.Split except that it also removes consecutive line feeds so
        /// there are no zero length lines between data lines when split. CRLF and CR line ends are converted to line feeds first.
        /// Any other blank string (either all spaces or spaces, tabulations or other 
        /// characters that cause an empty string to appear on output) will be sent to the caller. It will also remove any line feed characters that
        /// appear at the end of the input string, preventing any zero length lines, rather than just one as with a normal string parse.
        /// This will generate platform independent lines.
        /// </summary>
        /// <param name="f_InputString">The input characters as a string object.</param>
        /// <returns>An array of strings separated into a line each.</returns>
        public static string[] SplitStringToLines(string f_InputString)
        {
            // Line ends are unified before blank lines are collapsed. For example, "a\r\n\r\nb\n"
            // gives { "a", "b" }.
            f_InputString = f_InputString.Replace("\r\n", "\n");
            f_InputString = f_InputString.Replace('\r', '\n');
            // A single Replace leaves "\n\n" behind when three or more newlines occur in a row, so
            // it is repeated until none remain.
            while (f_InputString.IndexOf("\n\n") >= 0)
            {
                f_InputString = f_InputString.Replace("\n\n", "\n");
            }
            // After the loop above, at most one trailing newline remains, so removing it leaves no
            // empty last line.
            while(f_InputString.EndsWith("\n"))
            {
                f_InputString = f_InputString.Substring(0, f_InputString.Length - 1);
            }

            // Empty entries are dropped, so empty input gives no line and a leading newline no
            // empty first line.
            string[] lSplitArray = f_InputString.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return lSplitArray;
        }

        /// <summary>
        /// Explicitly closes the file or nested file. The Close method should normally be called rather than the Dispose method, but this method is 
        /// provided to prevent double call to exists code that has no direct try/finally or try/catch code so always need dispose.
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose just forwards to Close, so closing twice depends on Close tolerating a
            // second call.
            Close();
        }
    } // abstract class CAbstractDataFile

    /// <summary>
    /// This is a simple encapsulation of a file containing only text, such as CSV files, configuration files or other
    /// data files. The file is always treated as a text file, so it cannot be used for binary files.
    /// </summary>
    internal class CDataFile : CAbstractDataFile
    {
        protected StreamReader m_DataFile;

        /// <summary>
        /// Opens the data file as text, with the default encoding.
        /// </summary>
        /// <param name="f_FileName">The name of the file to open.</param>
        public override eGRetVal OpenFile(string f_FileName)
        {
            try
            {
                // The reader detects the encoding from a byte order mark, and otherwise uses
                // UTF-8.
                m_DataFile = new StreamReader(f_FileName);
                return eGRetVal.AllOk;
            }
            catch
            {
                return eGRetVal.ErrorOpeningFile;
            }
        }

        /// <summary>
        /// Opens the data file as text with a specified encoding.
        /// </summary>
        /// <param name="f_FileName">The name of the file to open.</param>
        /// <param name="f_Encoding">The encoding required, not null.</param>
        public virtual eGRetVal OpenFile(string f_FileName, Encoding f_Encoding)
        {
            try
            {
                // Byte order mark detection is off here, so the given encoding is always used.
                m_DataFile = new StreamReader(f_FileName, f_Encoding, false);
                return eGRetVal.AllOk;
            }
            catch
            {
                return eGRetVal.ErrorOpeningFile;
            }
        } // public virtual eGRetVal OpenFile(string f_FileName, Encoding f_Encoding)

        /// <summary>
        /// Opens the data file as text with a specified encoding.
        /// </summary>
        /// <param name="f_FileName">The name of the file to open.</param>
        /// <param name="f_Encoding">The required encoding, or if null the default encoding is used.</param>
        public virtual eGRetVal OpenFile(string f_FileName, string f_Encoding)
        {
            if (f_Encoding == null)
            {
                return OpenFile(f_FileName);
            }
            // Encoding.GetEncoding throws for an unknown name. That exception is not caught here,
            // unlike the open errors.
            return OpenFile(f_FileName, Encoding.GetEncoding(f_Encoding));
        }

        /// <summary>
        /// Read a single line from the file. This obviously only works on a file that has line ends,
        /// so can't be used on binary files.
        /// </summary>
        /// <param name="f_Line">A line of text.</param>
        /// <returns>True unless the another line read after end of file is called or an IO error occurs.</returns>
        public virtual bool ReadLine(out string f_Line)
        {
            f_Line = null;
            try
            {
                // At the end ReadLine returns null.
                f_Line = m_DataFile.ReadLine();
                // A null result marks the end of the file, so false can mean either the end of the
                // file or a read error.
                return (f_Line != null);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the whole of a text file as a string. This is useful for parsing small configuration files
        /// but may not be very efficient to handle large data files. The line ends will be in the resource
        /// file line ends.
        /// </summary>
        /// <param name="f_Data">The data file as a string, null if there was an error.</param>
        public override bool ReadWholeStr(out string f_Data)
        {
            f_Data = null;
            try
            {
                f_Data = m_DataFile.ReadToEnd();
                return (f_Data != null);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the file or nested file. This has to be called or the disposable interface will not work.
        /// The Close method can be called from this close
        /// method or by the class user safely as all these methods will only close the file once.
        /// </summary>
        public override eGRetVal Close()
        {
            try
            {
                // Before any successful open, m_DataFile is null. The exception that follows is
                // caught and reported as ErrorOpeningFile.
                m_DataFile.Close();
            }
            catch
            {
                return eGRetVal.ErrorOpeningFile;
            }
            return eGRetVal.AllOk;
        } // public override eGRetVal Close()
    }
}
