/*
 * Drives CComApp.Execute with command-line arguments and checks exit codes, console text, written
 * files and the lines the separate register process prints for each request it answers. xUnit
 * builds a new instance for each test, so the constructor starts that process and waits for its
 * ready line. Dispose kills the process and writes back the Evsafen.cfg text read at construction,
 * which lets a test edit the config. Run captures one job's console text into output, and
 * RegisterLog returns everything the process has printed so far, gathered on an event thread.
 * SendToRegister and WriteLogo set up data that jobs then read or send.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Telbetec.EvsafenApp;
using Telbetec.RalriNex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Evsafen's jobs through CComApp.Execute, as Program runs it, against the register stand-in
    /// (stubs/register) started fresh for each test on COM1 in the test folder.
    /// </summary>
    public class EvsafenTests : IDisposable
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string ConfigFile = Path.Combine(Dir, "Evsafen.cfg");
        static readonly Encoding Win1250 = Encoding.GetEncoding("Windows-1250");
        /// <summary>
        /// Read before any test can edit the file. Dispose writes it back, so BadEcrSetting and
        /// MissingPort leave no changed settings behind for later tests.
        /// </summary>
        readonly string shippedConfig = File.ReadAllText(ConfigFile);
        readonly Process register;
        /// <summary>
        /// The process's output event appends to this builder on another thread while tests read
        /// it, so both sides lock on it.
        /// </summary>
        readonly StringBuilder registerLog = new StringBuilder();
        /// <summary>
        /// Holds the console text of the latest Run only, because each call replaces it.
        /// </summary>
        string output;

        public EvsafenTests()
        {
            // Jobs get relative names such as read.csv, while ReadLines and WriteFile build paths
            // from Dir, so the current directory must be Dir for both to reach the same files.
            Directory.SetCurrentDirectory(Dir);
            // UseShellExecute must be false for standard output to be redirected. The redirected
            // output is both the ready signal and the source of RegisterLog.
            register = Process.Start(new ProcessStartInfo("mono", "RegisterStandIn.exe COM1")
            {
                WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true
            });
            var ready = new ManualResetEventSlim();
            // The handler is attached before BeginOutputReadLine so that no line is lost. e.Data
            // is null once the stream ends, hence the null check before EndsWith.
            register.OutputDataReceived += (s, e) =>
            {
                lock (registerLog) registerLog.AppendLine(e.Data);
                if (e.Data != null && e.Data.EndsWith("ready")) ready.Set();
            };
            register.BeginOutputReadLine();
            // The process prints the line ending in ready only after it has linked COM1, so a job
            // started earlier could not open the port.
            Assert.True(ready.Wait(20000), "register stand-in did not start");
        }

        public void Dispose()
        {
            register.Kill();
            // Waiting for exit keeps the killed process from still serving the port when the next
            // test's process links COM1 anew.
            register.WaitForExit();
            File.WriteAllText(ConfigFile, shippedConfig);
        }

        /// <summary>
        /// Runs one job inside this process and returns its exit code. The asserts read 0 as done,
        /// 1 as a bad settings value, 2 as a command-line error, and 3 as a failed job or, for /?,
        /// the usage text.
        /// </summary>
        int Run(params string[] args)
        {
            TextWriter console = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                return new CComApp().Execute(args);
            }
            finally
            {
                // Restores the console and keeps the captured text even when Execute throws, so a
                // failing test still leaves output to inspect.
                Console.SetOut(console);
                output = captured.ToString();
            }
        }

        string RegisterLog
        {
            get
            {
                Thread.Sleep(100); // the stand-in's last lines reach the log a moment after its reply
                lock (registerLog) return registerLog.ToString();
            }
        }

        string[] ReadLines(string file)
        {
            // Windows-1250 on both ends matches the register process's encoding, so a name such as
            // Rožok written to send.csv appears unchanged in the logged SETREC line.
            return File.ReadAllLines(Path.Combine(Dir, file), Win1250);
        }

        static string WriteFile(string name, string text)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, text, Win1250);
            return path;
        }

        /// <summary>
        /// Puts data into the stand-in's tables directly, as a register could hold it.
        /// </summary>
        static void SendToRegister(string request)
        {
            // Talks to COM1 directly with a raw request line, outside CComApp, so that a later job
            // meets the record as if the register had made it. The reply is awaited for up to 2000
            // but is not checked.
            var link = new CE50USBLinkProtocol();
            link.SetConfigValue("port", "COM1");
            Assert.Equal(eGRetVal.AllOk, link.Connect());
            link.SendApplicationReqestPacket(0, Encoding.ASCII.GetBytes(request + "\n"));
            int type = 0;
            link.GetApplicationPacketData(ref type, out int count, out byte[] data, 2000);
            link.Disconnect();
        }

        static string WriteLogo(string name)
        {
            // 1-bit BMP, 64 x 16: 62 header bytes (with the palette), rows of 8 bytes
            var bmp = new MemoryStream();
            var w = new BinaryWriter(bmp);
            // 0x4D42 written little-endian gives the bytes 42 4D ("BM"), and the file size 62 +
            // 128 = 190 is 0xBE, which is why SendLogo expects the sent header to start with
            // 424DBE.
            w.Write((ushort)0x4D42); w.Write(62 + 16 * 8); w.Write(0); w.Write(62);
            // The info header follows: size 40, 64 wide, 16 high, 1 plane, 1 bit per pixel, no
            // compression and 128 image bytes.
            w.Write(40); w.Write(64); w.Write(16); w.Write((ushort)1); w.Write((ushort)1); w.Write(0); w.Write(16 * 8);
            // Next come 2835 pixels per metre each way and two palette colours, then the palette
            // itself: black 0 and white 0xFFFFFF, four bytes each, which brings the header to 14 +
            // 40 + 8 = 62 bytes.
            w.Write(2835); w.Write(2835); w.Write(2); w.Write(2); w.Write(0); w.Write(0xFFFFFF);
            // (byte)(i * 37) truncates, so i = 7 gives 259 and thus 3. Because 37 is odd, all 128
            // bytes differ, so a swapped or lost row shows up in ReadLogo's byte comparison.
            for (int i = 0; i < 16 * 8; i++) w.Write((byte)(i * 37));
            string path = Path.Combine(Dir, name);
            File.WriteAllBytes(path, bmp.ToArray());
            return path;
        }

        [Fact]
        public void Help_PrintsUsage()
        {
            Assert.Equal(3, Run("/?"));
            Assert.Contains("Evsafen.exe /devinfo", output);
        }

        [Fact]
        public void EcrList_ListsTheCountrysRegisters()
        {
            Assert.Equal(0, Run("/ecrlist"));
            Assert.Contains("330 = Euro-50TE", output);
        }

        [Fact]
        public void DeviceInfo_ShowsWhatTheRegisterReports()
        {
            Assert.Equal(0, Run("/devinfo"));
            Assert.Matches(@"serial_num\s+= SK12345678", output);
            Assert.Matches(@"ecr_name\s+= Euro-50TE", output);
        }

        [Fact]
        public void ReadTable_WritesTheRegistersRecordsWithUserNames()
        {
            // Records 1 and 2 must already be in the register's PLU table from its startup
            // settings. Record 3 is empty there and comes back as a row of empty fields.
            Assert.Equal(0, Run("PLU", "/r", "/file:read.csv", "/filter:1-3"));
            Assert.Equal(new[] { "RECORD_ID\tNAME\tPRICE\tVAT\tDEPT", "1\tChlieb\t1.2\t1\t1", "2\tMlieko\t0.89\t2\t1", "3\t\t\t\t" },
                ReadLines("read.csv"));
        }

        [Fact]
        public void SendFile_ProgramsTheRecords()
        {
            WriteFile("send.csv", "RECORD_ID\tNAME\tPRICE\tVAT\tDEPT\r\n3\tRožok\t0.35\t1\t2\r\n");
            Assert.Equal(0, Run("PLU", "/s", "/file:send.csv"));
            Assert.Contains("SETREC PLU 3 Rožok 0.35 1 2", RegisterLog);
        }

        [Fact]
        public void ClearRecords_ResetsTheRange()
        {
            // RESETREC removes records 1 and 2, so a later read of record 1 gives its index
            // followed by four empty fields.
            Assert.Equal(0, Run("PLU", "/c:1-2"));
            Assert.Contains("RESETREC PLU 1 2", RegisterLog);
            Assert.Equal(0, Run("PLU", "/r", "/file:cleared.csv", "/filter:1"));
            Assert.Equal("1\t\t\t\t", ReadLines("cleared.csv")[1]);
        }

        [Fact]
        public void ClearTable_ClearsTheJournal()
        {
            Assert.Equal(0, Run("EJ", "/clear"));
            Assert.Contains("CLEAR EJ", RegisterLog);
        }

        [Fact]
        public void ReadJournal_StoresTheRawLinesByDayAndClosing()
        {
            // Judging by the record sent below, each journal record carries a day_closing prefix
            // before a colon. The job fills <d> and <n> from that prefix, so lines land in one
            // file per prefix without it, while ej.csv keeps every line.
            Assert.Equal(0, Run("EJ", "/r", "/store_raw:jrn_<d>_<n>.txt", "/file:ej.csv"));
            Assert.Equal(new[] { "0001 Chlieb 1.20", "0001 SPOLU 1.20" }, ReadLines("jrn_20261213_0041.txt"));
            Assert.Equal(new[] { "0002 Mlieko 0.89" }, ReadLines("jrn_20261214_0042.txt"));
            Assert.Equal(new[] { "RECORD_ID\tLINE", "1\t0001 Chlieb 1.20", "2\t0001 SPOLU 1.20", "3\t0002 Mlieko 0.89" },
                ReadLines("ej.csv"));

            // a line whose day is not a number is a bad reply
            SendToRegister("SETREC\tREQ\tEJ\t4\t2026121X_0043:0003 Rozok 0.35");
            Assert.Equal(3, Run("EJ", "/r", "/file:ej.csv"));
            Assert.Contains("2026121X_0043", output);
        }

        [Fact]
        public void Report_SendsTheDefinedReport()
        {
            // /xm reaches the register as MAKEREPORT X MONTH. The register process answers every
            // MAKEREPORT with success, so the failure of a bare /z with 3 comes from Evsafen's
            // side.
            Assert.Equal(0, Run("FIN", "/xm"));
            Assert.Contains("MAKEREPORT X MONTH", RegisterLog);
            Assert.Equal(3, Run("FIN", "/z"));
            Assert.Contains("Invalid Input Missing Data", output);
        }

        [Fact]
        public void Receipt_SellsAndStoresTheFiscalInfo()
        {
            // The sale total is 2 × 1.20 + 1 × 0.89 = 3.29, and paying 5 covers it, which closes
            // receipt 1. Each !fiscalinfo line then adds a header and a row with receipt number,
            // last total and grand total; the two totals are equal here because this is the first
            // receipt since the register started.
            WriteFile("sale.txt", "SALE\tChlieb\t2\t1.20\nSALE\tMlieko\t1\t0.89\t2\nPAY\t5\n!fiscalinfo\n!fiscalinfo\n");
            // Deleted first so that only rows from this run are compared.
            File.Delete(Path.Combine(Dir, "info.csv"));
            Assert.Equal(0, Run("/receipt:REGISTRATION:SALE", "/file:sale.txt", "/rsp:info.csv"));
            Assert.Contains("receipt 1 closed, total 3.29", RegisterLog);
            Assert.Equal(new[] { "receipt\ttotal\tgrandtotal", "1\t3.29\t3.29\t", "receipt\ttotal\tgrandtotal", "1\t3.29\t3.29\t" },
                ReadLines("info.csv"));
        }

        [Fact]
        public void SendLogo_ProgramsHeaderAndRows()
        {
            WriteLogo("logo.bmp");
            Assert.Equal(0, Run("UP_GRLOGO", "/s", "/file:logo.bmp"));
            // ToUpper makes the check independent of the case of the hex digits. Record 16 is the
            // last of the 16 pixel rows.
            Assert.Contains("SETHEAD GRLOGO 424DBE", RegisterLog.ToUpper());
            Assert.Contains("SETREC GRLOGO 16 ", RegisterLog);
        }

        [Fact]
        public void ReadLogo_GivesBackTheSentLogo()
        {
            string sent = WriteLogo("logo.bmp");
            Assert.Equal(0, Run("UP_GRLOGO", "/s", "/file:logo.bmp"));
            Assert.Equal(0, Run("UP_GRLOGO", "/r", "/file:logo_back.bmp"));
            // A byte-for-byte match shows that the header and rows read back rebuild the exact
            // file that was sent.
            Assert.Equal(File.ReadAllBytes(sent), File.ReadAllBytes(Path.Combine(Dir, "logo_back.bmp")));

            // a logo without its header is a bad reply
            SendToRegister("SETHEAD\tREQ\tGRLOGO\t");
            SendToRegister("SETREC\tREQ\tGRLOGO\t1\t00FF");
            Assert.Equal(3, Run("UP_GRLOGO", "/r", "/file:logo_back.bmp"));
        }

        [Fact]
        public void CommandLineErrors_AreReported()
        {
            // Each command-line fault gives 2 with a message naming the fault and the switch: a
            // repeated /r, a /filter with no value, and a table with no action switch.
            Assert.Equal(2, Run("PLU", "/r", "/r"));
            Assert.Contains("DuplicateCmdLineParams /r", output);
            Assert.Equal(2, Run("PLU", "/r", "/filter"));
            Assert.Contains("IncorrectCmdLineParams /filter", output);
            Assert.Equal(2, Run("PLU"));
            Assert.Contains("MissingCmdLineParams", output);
        }

        [Fact]
        public void UnknownSwitch_IsReportedAndTheJobRuns()
        {
            // An unknown switch is only reported: the report still runs and the exit code stays 0.
            Assert.Equal(0, Run("FIN", "/zd", "/bogus"));
            Assert.Contains("UnknownCmdLineParam /bogus", output);
            Assert.Contains("MAKEREPORT Z DAY", RegisterLog);
        }

        [Fact]
        public void UnsupportedTable_FailsWithoutTouchingTheRegister()
        {
            // The table name is rejected before any request is sent, so the register log must hold
            // no GETHEAD.
            Assert.Equal(3, Run("FOO", "/r"));
            Assert.Contains("TableNotSupported FOO", output);
            Assert.DoesNotContain("GETHEAD", RegisterLog);
        }

        [Fact]
        public void BadEcrSetting_ListsTheRegisters()
        {
            // Dispose restores the edited config. A register number that does not exist gives 1
            // and the list of known registers.
            File.WriteAllText(ConfigFile, shippedConfig.Replace("ecr=330", "ecr=999"));
            Assert.Equal(1, Run("PLU", "/r"));
            Assert.Contains("IncorrectSettingsFile ecr=999", output);
            Assert.Contains("330 = Euro-50TE", output);
        }

        [Fact]
        public void Link_CarriesOneLineAndEndsOnTimeOutOrAbort()
        {
            var link = new CE50USBLinkProtocol();
            // Only known keys are accepted: speed is refused and port is accepted. A port with no
            // COM9 link in the folder fails at Connect, and ErrorMessage names it.
            Assert.Equal(eGRetVal.UnknownVariable, link.SetConfigValue("speed", "9600"));
            Assert.Equal(eGRetVal.AllOk, link.SetConfigValue("port", "COM9"));
            Assert.Equal(eGRetVal.PortOpeningError, link.Connect());
            Assert.Contains("COM9", link.ErrorMessage);
            link.SetConfigValue("port", "COM1");
            // The IsConnected query answers AllOk before Connect and AlreadyConnected after it.
            Assert.Equal(eGRetVal.AllOk, link.GetLinkInfo(eLinkStateInfoTypes.IsConnected));
            Assert.Equal(eGRetVal.AllOk, link.Connect());
            try
            {
                Assert.Equal(eGRetVal.AlreadyConnected, link.GetLinkInfo(eLinkStateInfoTypes.IsConnected));
                // type starts at 5 so that the later assert proves the read writes the reply's
                // type back, which is 0 here. With nothing sent, the first read ends in TimeOut
                // after 300.
                int type = 5;
                Assert.Equal(eGRetVal.TimeOut, link.GetApplicationPacketData(ref type, out int count, out byte[] data, 300));

                Assert.Equal(eGRetVal.AllOk, link.SendApplicationReqestPacket(0, Encoding.ASCII.GetBytes("CONNECT\tREQ\n")));
                Assert.Equal(eGRetVal.AllOk, link.GetApplicationPacketData(ref type, out count, out data, 2000));
                Assert.Equal("CONNECT\tRSP\t0\n", Encoding.ASCII.GetString(data, 0, count));
                Assert.Equal(0, type);

                // Abort makes a later read return CommunicationAborted until RemoveAbortFlag is
                // called; after that, reads wait again and time out.
                link.Abort();
                Assert.Equal(eGRetVal.CommunicationAborted, link.GetApplicationPacketData(ref type, out count, out data, 2000));
                link.RemoveAbortFlag();
                Assert.Equal(eGRetVal.TimeOut, link.GetApplicationPacketData(ref type, out count, out data, 100));
            }
            finally
            {
                // Disconnect runs in finally, even after a failed assert, and must itself succeed.
                Assert.Equal(eGRetVal.AllOk, link.Disconnect());
            }
        }

        [Fact]
        public void MissingPort_FailsToConnect()
        {
            // Deleting the port line leaves the link without a port, and the job fails with 3.
            File.WriteAllText(ConfigFile, shippedConfig.Replace("port=COM1", ""));
            Assert.Equal(3, Run("FIN", "/zd"));
            Assert.Contains("Ecr Not Initialised", output);
        }
    }
}
