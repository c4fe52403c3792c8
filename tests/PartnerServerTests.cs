/*
 * Drives the PartnerSrv form through its non-public fields and methods, reached by reflection, and
 * pumps the Windows Forms message loop by hand because the test host runs none. Every test gets a
 * new form, shown in the constructor, and the constructor waits until the register list has at
 * least one row. Tests then click buttons or call handlers, and wait on labels, files or folders.
 * Dispose stops the server before disposing the form, then deletes the three working folders under
 * the startup path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PartnerServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PartnerServer's jobs through PartnerSrv as Program creates it, against the fiscar.dll stand-in
    /// (libfiscar.so and fiscar.cfg next to the test assembly). Needs a display: run under xvfb-run.
    /// The form keeps its files under Application.StartupPath, the test host's folder here: they are removed after each test.
    /// </summary>
    public class PartnerServerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own form.
        /// </summary>
        readonly PartnerSrv form = new PartnerSrv();
        readonly string receiptFile = Path.Combine(Application.StartupPath, "temp", "receipt.txt");

        public PartnerServerTests()
        {
            // Cleared before Show so that XReport_ReachesTheRegister reads only text written
            // during its own test.
            File.Delete(receiptFile);
            form.Show();
            // The result is ignored: if no row appears within 10 s, the constructor carries on and
            // the tests fail when they index Items[0].
            Pump(() => Get<ListView>("listViewCM").Items.Count > 0);
        }

        public void Dispose()
        {
            // Must run before form.Dispose, because the close path is what would ask the question.
            Invoke("StopServer"); // no "close the server?" question
            form.Dispose();
            foreach (string dir in new[] { "temp", "BonuriTemp", "Bonuri" })
                Directory.Delete(Path.Combine(Application.StartupPath, dir), true);
        }

        T Get<T>(string name)
        {
            // Only non-public instance fields are searched, so a wrong name gives null and
            // GetValue throws; a wrong T throws InvalidCastException.
            return (T)typeof(PartnerSrv).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        object Invoke(string name, params object[] args)
        {
            // Public is included so that both event handlers and private helpers can be reached; a
            // void method returns null.
            return typeof(PartnerSrv).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(form, args);
        }

        static bool Pump(Func<bool> done)
        {
            // Polls every 20 ms for up to 10 s. DoEvents runs the form's timers and queued
            // messages on this thread between checks.
            for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end; Thread.Sleep(20))
            {
                Application.DoEvents();
                if (done())
                    return true;
            }
            // Timeout; callers that care wrap this in Assert.True.
            return false;
        }

        [Fact]
        public void Start_ListsTheDriversRegisters()
        {
            ListViewItem item = Get<ListView>("listViewCM").Items[0];
            Assert.Equal("1", item.Text);
            Assert.Equal("localhost", item.SubItems[2].Text);
            Assert.Equal("RO 4000012345", item.SubItems[3].Text);
            Assert.Equal("True", item.SubItems[6].Text);
        }

        [Fact]
        public void TestConnection_ShowsTheRegisterConnected()
        {
            Get<Button>("btnConnect").PerformClick();
            // The status label changes only after queued events run, so it is polled rather than
            // read at once.
            Assert.True(Pump(() => Get<Label>("label_StatusCm").Text.Contains("conectată - localhost")));
            Assert.Equal("4000012345", Get<Label>("label_SerieFiscalaCm").Text);
            Assert.Equal("True", Get<ListView>("listViewCM").Items[0].SubItems[6].Text);
        }

        [Fact]
        public void XReport_ReachesTheRegister()
        {
            Get<Button>("btnConnect").PerformClick();
            Get<Button>("button_RaportX").PerformClick();
            // The file is read with no Pump, so the test relies on the click writing the receipt
            // before it returns.
            Assert.Contains("RAPORT X", File.ReadAllText(receiptFile));
        }

        [Fact]
        public void CommandFiles_AreQueuedFromTheBonuriFolder()
        {
            Get<System.Windows.Forms.Timer>("timer_ListareBonuri").Enabled = false; // queue only: the licence is not valid here
            File.WriteAllText(Path.Combine(Application.StartupPath, "Bonuri", "a.inp"), "S;Paine alba;1000;350;1\r\nP;1;350\r\n");
            File.WriteAllText(Path.Combine(Application.StartupPath, "Bonuri", "b.inp"), "S;Lapte;1000;450;1\r\nP;1;450\r\n");
            // The timer's queueing must move both .inp files out of Bonuri. The count must be
            // exactly 2.
            Assert.True(Pump(() => Directory.GetFiles(Path.Combine(Application.StartupPath, "BonuriTemp")).Length == 2));
        }

        [Fact]
        public void SaveActivationCode_WritesLicenceFile()
        {
            string file = Path.Combine(Application.StartupPath, "licenta.txt");
            File.Delete(file);
            Get<TextBox>("textBox_Licenta").Text = "1234-5678";
            // The test instance stands in as sender, which fits the handler's object/EventArgs
            // signature.
            Invoke("button_SaveCodActivare_Click", this, EventArgs.Empty);
            Assert.Equal("1234-5678", File.ReadAllText(file));
            // licenta.txt lies outside the folders removed in Dispose, so it is deleted here.
            File.Delete(file);
        }

        [Fact]
        public void Licence_WrongCodeDoesNotMatchTheSerial()
        {
            // The worker compares the serial's digits with GetCod of the code without spaces and dashes.
            Assert.NotEqual("4000012345", Invoke("GetCod", "1234567890123"));
        }
    }
}
