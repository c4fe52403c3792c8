/*
 * Reads named text files out of one packed configuration container that sits beside the executing
 * assembly under the extension "bdc". The first OpenFile opens the container into static stream
 * and reader fields shared by every instance. It checks the header, the CRC and the file list,
 * then requires a "#" entry whose first line gives a FileVersion from 7 to 9. Each instance then
 * stores only the offset and length of the entry it opened, and ReadWholeStr seeks the shared
 * stream there, XOR-decodes the bytes and returns them as ASCII text. CloseCfgFile or SDispose
 * releases the shared stream.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Telbetec.Utils
{
    class CConfigFile : CAbstractDataFile
    {
        #region Ochrana dat

        /// <summary>
        /// Applied by ReadBytes to every byte once a nonzero container version has been read.
        /// </summary>
        private const byte c_ConstXor = 0x55;     //Klíč pro dekódování dat
        /// <summary>
        /// 6 ident bytes, a 2-byte version, a 4-byte CRC and a 4-byte data length add up to these
        /// 16 bytes.
        /// </summary>
        private const int c_HeaderSize = 16;      //Velikost hlavičky konfiguračního souboru

        /// <summary>
        /// Shared by all instances, so every read moves the same stream position; ReadWholeStr
        /// therefore sets Position before each read.
        /// </summary>
        protected static System.IO.BinaryReader s_BinaryFile;
        protected static System.IO.FileStream s_FileStream;
        protected static string[] s_FileListArray;   //Seznam souborů ve tvaru "název|délka"
        protected static ushort s_FileVersion;

        /// <summary>
        /// Absolute offset of the opened entry in the container; 0 means nothing is open, because
        /// real entries start at 16 or later.
        /// </summary>
        protected int m_CurrentFileStart;
        protected int m_CurrentFileLength;

        #endregion //Ochrana dat

        #region Statické chování třídy

        public static void SDispose()
        {
            CloseCfgFile();
        }

        //Název konfiguračního souboru podle umístění knihovny
        protected static string GetConfigFileName()
        {
            string FileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The last three characters of the assembly path are replaced, so "Lib.dll" becomes
            // "Lib.bdc".
            FileName = FileName.Substring(0, FileName.Length - 3) + "bdc";
            return FileName;
        }

        //Otevře konfigurační soubor a otestuje jeho verzi
        protected static RalriNex.eGRetVal OpenConfigFile()
        {
            if (s_FileStream == null)
            {
                try
                {
                    s_FileStream = new System.IO.FileStream(GetConfigFileName(), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                }
                catch
                {
                    return RalriNex.eGRetVal.ConfigFileNotFound;
                }
            }
            if (s_BinaryFile == null)
            {
                try
                {
                    s_BinaryFile = new System.IO.BinaryReader(s_FileStream);
                }
                catch
                {
                    s_FileStream = null;
                    return RalriNex.eGRetVal.ConfigFileNotFound;
                }
            }

            // A container that fails the structural test is closed at once, so the next OpenFile
            // reopens it and tests it again.
            RalriNex.eGRetVal Error = TestConfigFile();
            if (Error != RalriNex.eGRetVal.AllOk)
            {
                CloseCfgFile();
                return Error;
            }

            // The version lives in an entry named "#" whose first line must read "FileVersion=N".
            // For example 8 passes, 10 gives NewerVersion, 6 gives OldVersion, and non-numeric
            // text throws in int.Parse and gives DataMismatch.
            CConfigFile VersionFile = new CConfigFile();
            Error = VersionFile.OpenFile("#");
            if (Error != RalriNex.eGRetVal.AllOk)
            {
                return RalriNex.eGRetVal.ConfigFileVersionError_OldVersion;
            }

            string[] Lines;
            if (VersionFile.ReadWholeArray(out Lines) == false)
            {
                return RalriNex.eGRetVal.ConfigFileVersionError_DataMismatch;
            }
            if (Lines == null || Lines.Length == 0)
            {
                return RalriNex.eGRetVal.ConfigFileVersionError_DataMismatch;
            }

            try
            {
                string VersionLine = Lines[0];
                if (VersionLine == null || VersionLine.StartsWith("FileVersion=") == false)
                {
                    return RalriNex.eGRetVal.ConfigFileVersionError_DataMismatch;
                }
                VersionLine = VersionLine.Remove(0, "FileVersion=".Length);
                int Version = int.Parse(VersionLine);
                if (Version > 9)
                {
                    return RalriNex.eGRetVal.ConfigFileVersionError_NewerVersion;
                }
                if (Version < 7)
                {
                    return RalriNex.eGRetVal.ConfigFileVersionError_OldVersion;
                }
            }
            catch
            {
                return RalriNex.eGRetVal.ConfigFileVersionError_DataMismatch;
            }
            return Error;
        }

        //Uzavře konfigurační soubor
        public static RalriNex.eGRetVal CloseCfgFile()
        {
            // When nothing is open, Close on the null stream throws, the catch returns
            // ErrorOpeningFile and the static fields are left as they were.
            try
            {
                s_FileStream.Close();
                s_BinaryFile.Close();
                s_FileStream = null;
                s_BinaryFile = null;
                s_FileListArray = null;
            }
            catch
            {
                return RalriNex.eGRetVal.ErrorOpeningFile;
            }
            return RalriNex.eGRetVal.AllOk;
        }

        //Otestuje hlavičku, CRC a seznam souborů
        protected static RalriNex.eGRetVal TestConfigFile()
        {
            RalriNex.eGRetVal RetVal = RalriNex.eGRetVal.ErrorOpeningFile;
            try
            {
                // The 6 ident bytes are read while s_FileVersion is 0, so they are not
                // XOR-decoded. The version, CRC and length then come straight from BinaryReader,
                // so they are never decoded either.
                s_FileStream.Seek(0, System.IO.SeekOrigin.Begin);
                s_FileStream.Position = 0;
                // From here on any exception, including a malformed list line, ends in
                // ConfigDataError.
                RetVal = RalriNex.eGRetVal.ConfigDataError;

                s_FileVersion = 0;
                byte[] Data = ReadBytes(6);
                s_FileVersion = s_BinaryFile.ReadUInt16();
                uint StoredCRC = s_BinaryFile.ReadUInt32();
                uint DataLength = s_BinaryFile.ReadUInt32();

                // The CRC is taken over decoded bytes, because s_FileVersion is already set when
                // CalculateCRC32 calls ReadBytes.
                uint CalculatedCRC = CalculateCRC32();
                if (CalculatedCRC != StoredCRC)
                {
                    return RetVal;
                }

                System.Text.Encoding Ascii = System.Text.Encoding.ASCII;
                string Ident = Ascii.GetString(Data);
                if (Ident.Equals("E50cfg") == false)
                {
                    return RetVal;
                }
                if (s_FileVersion != 1)
                {
                    return RalriNex.eGRetVal.ConfigFileVersionError_NewerVersion;
                }
                if (DataLength >= s_FileStream.Length)
                {
                    return RetVal;
                }

                // The file list sits after the data block and runs from offset 16 + DataLength to
                // the end of the container.
                s_FileStream.Position = c_HeaderSize + DataLength;
                Data = ReadBytes((int)(s_FileStream.Length - c_HeaderSize - DataLength));
                s_FileListArray = SplitStringToLines(Ascii.GetString(Data));

                // Lines are "name|length", and their lengths must add up to DataLength: "a|100"
                // and "b|50" need a DataLength of 150.
                int TotalLength = 0;
                foreach (string FileItem in s_FileListArray)
                {
                    string[] Parts = FileItem.Split('|');
                    TotalLength += int.Parse(Parts[1]);
                }
                if (TotalLength == DataLength)
                {
                    RetVal = RalriNex.eGRetVal.AllOk;
                }
            }
            catch
            {
            }
            return RetVal;
        }

        //Vypočte CRC dat za hlavičkou
        protected static uint CalculateCRC32()
        {
            CCRC32 Crc = new CCRC32();
            const int BlockSize = 10240;
            // Covers everything after the header, the file list included. The loop stops at the
            // first block shorter than 10240 bytes, so a container ending exactly on a block
            // boundary also reads one final empty block.
            s_FileStream.Position = c_HeaderSize;
            byte[] Block;
            do
            {
                Block = ReadBytes(BlockSize);
                Crc.CalculateDataBlock(Block);
            } while (Block.Length == BlockSize);
            return Crc.GetCRC32Value();
        }

        //Načte a dekóduje data
        protected static byte[] ReadBytes(int f_BytesToRead)
        {
            byte[] Data = s_BinaryFile.ReadBytes(f_BytesToRead);
            if (s_FileVersion != 0)
            {
                for (int i = 0; i < Data.Length; i++)
                {
                    Data[i] ^= c_ConstXor;
                }
            }
            return Data;
        }

        #endregion

        #region Vlastní chování třídy

        /// <summary>
        /// The entry is found by adding up the lengths of the entries before it. With "a|100" and
        /// "b|50", opening "b" gives start 116 and length 50, while a missing or zero-length entry
        /// returns ErrorOpeningFile.
        /// </summary>
        public override RalriNex.eGRetVal OpenFile(string f_FileName)
        {
            m_CurrentFileStart = 0;
            m_CurrentFileLength = 0;
            if (s_FileListArray == null)
            {
                RalriNex.eGRetVal Error = OpenConfigFile();
                if (Error != RalriNex.eGRetVal.AllOk)
                {
                    // A rejected file is closed, so the next call tests it again.
                    if (s_FileStream != null)
                        CloseCfgFile();
                    return Error;
                }
            }

            try
            {
                m_CurrentFileStart = c_HeaderSize;
                foreach (string FileItem in s_FileListArray)
                {
                    string[] Parts = FileItem.Split('|');
                    int Length = int.Parse(Parts[1]);
                    if (Parts[0].Equals(f_FileName))
                    {
                        m_CurrentFileLength = Length;
                        break;
                    }
                    m_CurrentFileStart += Length;
                }
            }
            catch
            {
                m_CurrentFileStart = 0;
                m_CurrentFileLength = 0;
            }

            if (m_CurrentFileLength != 0)
            {
                return RalriNex.eGRetVal.AllOk;
            }
            m_CurrentFileStart = 0;
            return RalriNex.eGRetVal.ErrorOpeningFile;
        }

        /// <summary>
        /// Resets only this instance; the shared container stays open until CloseCfgFile.
        /// </summary>
        public override RalriNex.eGRetVal Close()
        {
            m_CurrentFileStart = 0;
            m_CurrentFileLength = 0;
            return RalriNex.eGRetVal.AllOk;
        }

        public override bool ReadWholeStr(out string f_Data)
        {
            f_Data = null;
            // Without a successful OpenFile the start is 0 and nothing is read.
            if (m_CurrentFileStart == 0 || m_CurrentFileLength == 0)
            {
                return false;
            }
            try
            {
                System.Text.Encoding Ascii = System.Text.Encoding.ASCII;
                s_FileStream.Position = m_CurrentFileStart;
                f_Data = Ascii.GetString(ReadBytes(m_CurrentFileLength));
                return f_Data != null;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
