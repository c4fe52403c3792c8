using System;
using System.Text;

namespace Telbetec.Utils
{
    /// <summary>
    /// Writes one text journal file whose name is built from a template name plus the current date
    /// and closing number; only one writer is open at a time.
    /// </summary>
    class CTxtJrnFile : IRawTxtJrnFile
    {
        #region Ochrana dat

        protected string m_DefaultFileName; //Nazev souboru v protokolu
        protected string m_CurrentFileName; //Nazev souboru v protokolu s datem
        protected String m_LineSeparator = null;
        protected System.Text.Encoding m_Encoding = null;

        protected string m_CurrentFileDate;
        protected string m_CurrentFileExport;

        protected System.IO.StreamWriter m_WriteFile = null;

        #endregion //Ochrana dat

        #region Zakladni chovani tridy
        /// <summary>
        /// Vytvoří abstraktní třídu pro komunikaci s textovým protokolem
        /// </summary>
        /// <param name="f_Encoding">Jaký encoding použít</param>
        /// <param name="f_LineSeparator">Oddělovač řádků, může být i prázdné</param>
        public CTxtJrnFile(System.Text.Encoding f_Encoding, string f_LineSeparator)
        {
            // An empty separator is kept as given and later becomes the writer's NewLine, so lines
            // are then written without any break.
            m_LineSeparator = f_LineSeparator; //Možná prázdný
            m_Encoding = f_Encoding;
        }
        /// <summary>
        /// Tvoří třídu pro testovýl protokol ze stringu podle názvu kodovani
        /// </summary>
        /// <param name="f_Encoding">Jaký encoding použít</param>
        /// <param name="f_LineSeparator">Oddělovač řádků, může být i prázdné</param>
        public CTxtJrnFile(String f_Encoding,string f_LineSeparator)
        {
            m_LineSeparator = f_LineSeparator; //Možná prázdný

            try
            {
                // An unknown encoding name leaves the encoding null, and CreateFile then falls
                // back to the StreamWriter default encoding.
                m_Encoding = Encoding.GetEncoding(f_Encoding);
            }
            catch
            {
                m_Encoding = null;
            }
        }

        //Nastaví referenční název souboru
        public void SetFileName(String f_DefaultFileName)
        {
            // An empty name is stored as null, which turns the journal off through IsEnabled; null
            // itself is stored unchanged and has the same effect.
            if (f_DefaultFileName == String.Empty)
            {
                m_DefaultFileName = null;
                return;
            }
            m_DefaultFileName = f_DefaultFileName;
        }

        //Nastaví aktuální datum a číslo uzávěrky a vygeneruje odpovídající jména souborů
        public RalriNex.eGRetVal SetCurrentDate(String f_Date, String f_ExportNumber)
        {
            RalriNex.eGRetVal Error;
            // A change of date or closing number closes the open file first so that later writes
            // cannot go into the file named for the old values.
            if (m_CurrentFileDate != f_Date || m_CurrentFileExport != f_ExportNumber) 
            {
                if (IsOpen() == true)
                {
                    Error = Close();
                    if (Error != RalriNex.eGRetVal.AllOk)
                    {
                        // The new values are stored even when closing fails, so a repeated call
                        // with the same values returns AllOk without retrying the close.
                        m_CurrentFileDate = f_Date;
                        m_CurrentFileExport = f_ExportNumber;
                        return Error;
                    }
                }
            }

            // With both arguments null the early return is skipped and the name is always rebuilt;
            // GetFileName relies on this to build the first name.
            if (f_Date != null || f_ExportNumber != null)
            {
                if (m_CurrentFileDate == f_Date && m_CurrentFileExport == f_ExportNumber)
                {
                    return RalriNex.eGRetVal.AllOk;
                }
            }

            m_CurrentFileDate = f_Date;
            m_CurrentFileExport = f_ExportNumber;

            // The name is rebuilt from the template on every call, so the placeholders and
            // suffixes never pile up from earlier calls.
            m_CurrentFileName = m_DefaultFileName;
            if (IsEnabled() == false)
            {
                return RalriNex.eGRetVal.AllOk;
            }

            // The placeholders are looked up ignoring case, but Replace below only handles "<d>"
            // and "<D>" (and "<n>", "<N>"), so mixed-case forms are not replaced.
            bool DayFound = m_CurrentFileName.IndexOf("<d>", StringComparison.InvariantCultureIgnoreCase) >= 0;
            bool ExportFound = m_CurrentFileName.IndexOf("<n>", StringComparison.InvariantCultureIgnoreCase) >= 0;
            // A space anywhere in the template selects a space instead of an underscore as the
            // separator before an appended date or number.
            bool bSpaceFound = m_CurrentFileName.IndexOf(" ") >= 0;
            int InsertIndex = m_CurrentFileName.LastIndexOf('.');

            // A dot that comes before the last path separator belongs to a directory name, not to
            // an extension, so the suffixes are appended at the end instead.
            if (m_CurrentFileName.LastIndexOf('\\') > InsertIndex)
            {
                InsertIndex = -1;
            }
            if (m_CurrentFileName.LastIndexOf('/') > InsertIndex)
            {
                InsertIndex = -1;
            }

            if (DayFound)
            {
                m_CurrentFileName = m_CurrentFileName.Replace("<d>", f_Date);
                m_CurrentFileName = m_CurrentFileName.Replace("<D>", f_Date);

                if (InsertIndex >= 0 && ExportFound == false) //<d> nalezena, <n> ne (EDF.txt)
                {
                    // Replacing "<d>" can change the length of the name, so the dot is searched
                    // again; the closing number then goes before the extension.
                    InsertIndex = m_CurrentFileName.LastIndexOf('.');
                }
            }
            else if (f_Date != null && f_Date != String.Empty)
            {
                if (bSpaceFound)  //Mezeru ne pro C5 proceduru s daty !!!
                {
                    f_Date = " " + f_Date;
                }
                else
                {
                    f_Date = "_" + f_Date;
                }

                if (InsertIndex < 0)
                {
                    m_CurrentFileName += f_Date;
                }
                else
                {
                    // Example: "jrn.txt" with date "0105" becomes "jrn_0105.txt"; the index moves
                    // past the date so the closing number follows it, giving "jrn_0105_12.txt".
                    m_CurrentFileName = m_CurrentFileName.Insert(InsertIndex, f_Date);
                    InsertIndex += f_Date.Length;
                }
            }

            if (ExportFound)
            {
                m_CurrentFileName = m_CurrentFileName.Replace("<n>", f_ExportNumber);
                m_CurrentFileName = m_CurrentFileName.Replace("<N>", f_ExportNumber);
            }
            else if (f_ExportNumber != null && f_ExportNumber != String.Empty)
            {
                if (bSpaceFound)  //Mezeru ne pro C5 proceduru s daty !!!
                {
                    f_ExportNumber = " " + f_ExportNumber;
                }
                else
                {
                    f_ExportNumber = "_" + f_ExportNumber;
                }

                if (InsertIndex < 0)
                {
                    m_CurrentFileName += f_ExportNumber;
                }
                else
                {
                    m_CurrentFileName = m_CurrentFileName.Insert(InsertIndex, f_ExportNumber);
                }
            }
            return RalriNex.eGRetVal.AllOk;
        }

        //Vraci dočasný název souboru pro podporu 1-3 souboru (pri prepisovani suboru)
        protected string GetFileName(int f_nFileId)
        {
            // The first call with no name built yet builds it from the template with no date or
            // number.
            if (m_CurrentFileName == null)
            {
                SetCurrentDate(null,null);
            }

            // Id 0 is the plain name; ids 1 to 999 get "_[id]" before the extension, for example
            // "jrn.txt" with id 3 becomes "jrn_[3].txt".
            if (string.IsNullOrEmpty(m_CurrentFileName) || f_nFileId == 0)
            {
                return m_CurrentFileName;
            }
            string fileIdStr = string.Format("_[{0}]", f_nFileId);
            int indexOfDot = m_CurrentFileName.LastIndexOf('.');
            int indexOfslash = m_CurrentFileName.LastIndexOf('\\');
            // The backslash wins when both separators occur; the forward slash is checked only
            // when no backslash is present.
            if (indexOfslash < 0)
            {
                indexOfslash = m_CurrentFileName.LastIndexOf('/');
            }
            if (indexOfDot > indexOfslash)
            {
                return m_CurrentFileName.Insert(indexOfDot, fileIdStr);
            }
            return m_CurrentFileName + fileIdStr;
        }

        //Vytvoří soubor podle zadaného jména
        //Nejprve zkusi vytvočit soubor, při chybě se vytvoří s indexem.  
        //Pokud je zakázáno přepisování tak se do indexu testuje existence souboru.  
        //Včechny chyby se ukládají do souborů FilenName_[1-999]
        public RalriNex.eGRetVal CreateFile(bool f_bCanBeOwerWritten)
        {
            if (IsEnabled() == false)
            {
                return RalriNex.eGRetVal.InvalidCallOrder;
            }

            try
            {
                int i = 0;
                // When overwriting is allowed, only the plain name is deleted and recreated and no
                // indexed file is tried.
                if (f_bCanBeOwerWritten == true && System.IO.File.Exists(GetFileName(0)))
                {
                    System.IO.File.Delete(GetFileName(0)); //může se tvořit nový soubor
                }
                else
                {
                    // Otherwise the first name that does not exist is used, trying the plain name
                    // and then indices 1 to 999.
                    while (i < 1000 && System.IO.File.Exists(GetFileName(i)))
                    {
                        i++; //Pokud je zakazano prepisovat, hledej novy
                    }
                    if (i > 999)
                    {
                        return RalriNex.eGRetVal.RawFileCanNotBeOverwritten;//Příliš mnoho protokolů všechny už existují.  Musí se vybrat všechny
                    }
                }
                //Generuj soubor s nejvyšším indexem, pokud je zakázáno přepisování, vytváří se protkol s názvem obsahujícím index.  
                if (m_Encoding != null)
                {
                    m_WriteFile = new System.IO.StreamWriter(GetFileName(i), false, m_Encoding);
                }
                else
                {
                    m_WriteFile = new System.IO.StreamWriter(GetFileName(i), false);
                }

                // Together with the append flag set to false, this makes writing start at the
                // beginning of the file.
                m_WriteFile.BaseStream.Position = 0;
                // The separator chosen in the constructor replaces the platform line ending for
                // every WriteLine.
                m_WriteFile.NewLine = m_LineSeparator;

            }
            catch
            {
                // On any failure no writer is kept, so IsOpen is false and WriteLine reports that
                // no file is open.
                m_WriteFile = null;
                return RalriNex.eGRetVal.FileSaveError;
            }
            return RalriNex.eGRetVal.AllOk;
        }

        //Zapisuje radku do tiskového souboru
        public RalriNex.eGRetVal WriteLine(String f_Line)
        {
            if (m_WriteFile == null)
            {
                return RalriNex.eGRetVal.CanNotSaveFileNotOpen;
            }
            if (f_Line == null)
            {
                return RalriNex.eGRetVal.InvalidInputZeroData;
            }
            try
            {
                m_WriteFile.WriteLine(f_Line);

                return RalriNex.eGRetVal.AllOk;
            }
            catch
            {
                return RalriNex.eGRetVal.FileSaveError;
            }
        }

        //Uzavře aktuální tiskový soubor
        public RalriNex.eGRetVal Close()
        {
            if (m_WriteFile == null)
            {
                return RalriNex.eGRetVal.CanNotSaveFileNotOpen;
            }
            try
            {
                // The writer is released only when Flush and Close succeed; after an exception it
                // stays set, so IsOpen stays true.
                m_WriteFile.Flush();
                m_WriteFile.Close();
                m_WriteFile.Dispose();
                m_WriteFile = null;
                return RalriNex.eGRetVal.AllOk;
            }
            catch
            {
                return RalriNex.eGRetVal.FileSaveError;
            }
        }

        //Je zapisovací soubor otevřený?
        public bool IsOpen() { return (m_WriteFile != null); }
        public bool IsEnabled() { return (m_DefaultFileName != null); }

        #endregion
    }
}
