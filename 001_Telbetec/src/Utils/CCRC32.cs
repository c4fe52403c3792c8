using System;

namespace Telbetec.Utils
{
    /// <summary>
    /// Reflected CRC-32 with the 0x04C11DB7 polynomial, initial value 0xFFFFFFFF and final XOR
    /// 0xFFFFFFFF; the data can be fed in several blocks.
    /// </summary>
    class CCRC32
    {
        UInt32 m_dwCRC32 = 0xFFFFFFFF; //Výsledek CRC

        #region Statické položky

        /// <summary>
        /// The shared table is built once on first use; building it is not locked between threads.
        /// </summary>
        static UInt32[] s_adwTable = null;      // kolekce pro rychlý výpočet reflect-CRC32

        /// <summary>
        /// Zaměna bitů v integeru pro potřeby CRC32
        /// </summary>
        private static UInt32 ReverseBits(UInt32 InNum, Byte ReversCount)
        {
            UInt32 OutNum = 0;
            while (ReversCount > 0)
            {
                // Example: ReverseBits(0x01, 8) gives 0x80; the low ReversCount bits come out
                // mirrored and higher bits are dropped.
                OutNum = (OutNum << 1) | (InNum & 1);
                InNum >>= 1;
                ReversCount--;
            }
            return OutNum;
        }

        /// <summary>
        /// Vygenerování kolekce pro rychlý výpočet reflect-CRC32
        /// </summary>
        private static void SInitTable()
        {
            const UInt32 wPolynomial = 0x04C11DB7;
            if (s_adwTable != null)
            {
                return;
            }
            // The table is filled first and published after, so another thread never sees it half
            // filled.
            UInt32[] adwTable = new UInt32[256];
            // Uloží CRC pro všechny możná slova 
            for (UInt32 i = 0; i <= 255; i++)
            {
                // Each entry is built as a normal CRC of the mirrored byte and then mirrored back,
                // which gives the reflected table.
                adwTable[i] = ReverseBits(i, 8) << 24;
                for (byte j = 0; j < 8; j++)
                {
                    adwTable[i] = (adwTable[i] << 1) ^ ((adwTable[i] & 0x80000000) != 0 ? wPolynomial : 0);
                }
                adwTable[i] = ReverseBits(adwTable[i], 32);
            }
            s_adwTable = adwTable;
        }

        #endregion

        #region Vlastní chování třídy

        public void CalculateDataBlock(Byte[] BytesArray)
        {
            if (s_adwTable == null)
            {
                SInitTable();
            }
            for (UInt32 i = 0; i < BytesArray.Length; i++)
            {
                // The low byte of the running CRC is combined with the next data byte to pick the
                // table entry.
                m_dwCRC32 = ((m_dwCRC32) >> 8) ^ (s_adwTable[((m_dwCRC32) & 0x000000FF) ^ BytesArray[i]]);
            }
        }
        
        public UInt32 GetCRC32Value()
        {
            // The final XOR does not change the stored state, so more blocks can still be added
            // after this call.
            return m_dwCRC32 ^ 0xFFFFFFFF;
        }

        #endregion
    }
}
