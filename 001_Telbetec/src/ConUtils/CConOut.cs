/*
 * Builds a table of replacements for the 32 control characters below space and uses it to make
 * text printable on the console. The static constructor first fills the defaults. It then
 * overwrites the entries in order with lines from a config file named after the executing
 * assembly. TextToCon only reads the finished table.
 */
using System.Text;
using System.Reflection;
using Telbetec.Utils;
using Telbetec.RalriNex;

namespace Telbetec.ConUtils
{
  internal class CConOut
  {
    #region ========== Funkce pro převod do textu a do konsole ==========
    private static string[] s_SubstChars;
    private static string[] s_SubstDef;
    static CConOut()
    {
      const string cfgExtension = "log.cfg";
      s_SubstChars = new string[32];
      s_SubstDef = new string[32];
      for (int indx = 0; indx < s_SubstChars.Length; indx++)
      {
        s_SubstChars[indx] = ((char)indx).ToString();
        // Default form for code 27, for example, is "\x1b«".
        s_SubstDef[indx] = string.Format("\\x{0}«", indx.ToString("x2"));
      }
      s_SubstDef[0] = "»nul«";
      s_SubstDef[9] = " » ";
      s_SubstDef[10] = "";
      s_SubstDef[30] = "▲";
      // načtení deklarací
      string execName = Assembly.GetExecutingAssembly().Location;
      // Cuts the last three characters of the assembly path and appends the config suffix, so
      // "App.exe" becomes "App.log.cfg".
      execName = execName.Substring(0, execName.Length - 3) + cfgExtension;
      using (CDataFile rdFile = new CDataFile())
      {
        if (rdFile.OpenFile(execName) == eGRetVal.AllOk)
        {
          int indx = 0;
          string strLine;
          while (rdFile.ReadLine(out strLine))
          {
            // Lines replace entries from index 0 upward. A shorter file keeps the defaults for the
            // rest, and lines past the 32nd are ignored.
            s_SubstDef[indx] = strLine;
            indx++;
            if (indx >= s_SubstDef.Length)
              break;
          }
          rdFile.Close();
        }

      }
    }

    /// <summary>Převod textu pro konzoli - řídicí znaky (pod mezerou) jsou nahrazeny jejich zobrazitelnou náhradou.</summary>
    /// <param name="f_InText">vstupní řetězec</param>
    /// <returns>Vrací upravený řetězec pro console.</returns>
    public static string TextToCon(string f_InText)
    {
      StringBuilder outText = new StringBuilder(f_InText.Length * 3);
      foreach (char actChar in f_InText)
      {
        // Control characters index the table directly: tab (9) becomes " » " and line feed (10) is
        // dropped because its entry is empty.
        if ((actChar >= '\x0') && (actChar < ' '))
          outText.Append(s_SubstDef[actChar]);
        else
          outText.Append(actChar);
      }
      return outText.ToString();
    }
    #endregion
  }
}
