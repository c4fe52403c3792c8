/*
 * Raw text journal file handling: set a default name and a date with an export number, create the
 * file (optionally overwritable), write lines, close it, and query whether it is open or enabled.
 */
using Telbetec;
using Telbetec.RalriNex;

namespace Telbetec.Utils
{
    interface IRawTxtJrnFile
    {
        void SetFileName(string f_DefaultFileName);
        eGRetVal SetCurrentDate(string f_Date, string f_ExportNumber);
        eGRetVal CreateFile(bool f_bCanBeOwerWritten);
        eGRetVal WriteLine(string f_Line);
        eGRetVal Close();

        bool IsOpen();
        bool IsEnabled();
    }
}
