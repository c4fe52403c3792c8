using System;

namespace Telbetec.Utils
{
    /// <summary>
    /// Třída core společných funkcí
    /// </summary>
    static class CUtil
    {
        #region Standardní funkce
        /// <summary>
        /// Kontroluje, zda-li čistý string obsahuje jiné než povolené znaky
        /// </summary>
        /// <param name="f_Text">Text ke kontrole</param>
        /// <returns>Vrací true pokud je v textu neplatný znak</returns>
        public static Boolean IsTextBinary(String f_Text)
        {
            if (f_Text==null)
            {
                return false;
            }
            foreach (Char c in f_Text)
            {
                // Any control character below a space counts as binary except the tab (0x09); null
                // text is treated as not binary.
                if (c<' ' && c != '\x0009')
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
