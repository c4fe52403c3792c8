/*
 * Runs a tray-resident Windows form that turns text command files into operations on a fiscal cash
 * register driven through a native library. On load the form hands six callbacks and eight temp
 * file paths to the library through _Create, then starts watching the Bonuri folder. Each accepted
 * change there is copied into the BonuriTemp queue. Every 500 ms, while the worker is idle, the
 * timer copies the first queued file over cashfile.inp and starts the background worker. The
 * worker checks the connection and the license, sends each recognised line to the register through
 * curHandle, deletes the queued file and writes bonok.txt from the register's receipt file. The
 * device list arrives through a callback that fills the list view and selects the first row; that
 * row supplies FCurItem and curHandle, which the UI handlers and the worker share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;

namespace PartnerServer
{
    public partial class PartnerSrv : Form
    {
        /// <summary>
        /// After the designer builds the controls, makes sure the BonuriTemp and temp folders exist
        /// and composes the eight file paths later passed to _Create. directorTempBonuri can be
        /// used here because field initializers run before the constructor body.
        /// </summary>
        public PartnerSrv()
        {
            InitializeComponent();
            string directorTemp;

            bool exista = System.IO.Directory.Exists(directorTempBonuri);
            if (!exista)
                System.IO.Directory.CreateDirectory(directorTempBonuri);

            // directorTemp ends with a directory separator, so the file names below are appended
            // by plain concatenation, e.g. the startup folder plus "temp" plus the separator plus
            // "receipt.txt".
            directorTemp = System.IO.Path.Combine(Application.StartupPath, "temp") + System.IO.Path.DirectorySeparatorChar;
            exista = System.IO.Directory.Exists(directorTemp);
            if (!exista)
                System.IO.Directory.CreateDirectory(directorTemp);

            // These paths go to the native library in PartnerSrv_Load. fReceiptfile is also read
            // after each processed file to find the receipt number and whether the receipt was
            // closed, and it is deleted before processing so only the current file's output is
            // read.
            fReceiptfile = directorTemp + "receipt.txt";
            fSaledbfile = directorTemp + "sale.txt";
            fClerkdbfile = directorTemp + "clerk.txt";
            fDiscountdbfile = directorTemp + "discount.txt";
            fTaxdbfile = directorTemp + "tax.txt";
            fDepartmentdbfile = directorTemp + "department.txt";
            fPLUdbfile = directorTemp + "plu.txt";
            fFileIdxdbfile = directorTemp + "fileIdx.txt";
        }


        /// <summary>
        /// Every DllImport below loads this library. It is resolved at the first call, so a missing
        /// or unloadable DLL shows up as an exception inside PartnerSrv_Load, where it is caught
        /// and shown in a message box.
        /// </summary>
        private const string dllName = "fiscar.dll";

        /// <summary>
        /// Filled by AddFisierLaComenzi and read by PrelucreazaFisierText, both on the worker's
        /// thread, one command file at a time.
        /// </summary>
        private List<string> comenzi;  //retine comenzile pana la "END"
        private string fReceiptfile;
        private string fSaledbfile;
        private string fClerkdbfile;
        private string fDiscountdbfile;
        private string fTaxdbfile;
        private string fDepartmentdbfile;
        private string fPLUdbfile;
        private string fFileIdxdbfile;
        /// <summary>
        /// Folder whose .inp files are watched. StartServer creates it, so producers can drop
        /// command files here right after startup.
        /// </summary>
        private string directorBonuri = System.IO.Path.Combine(Application.StartupPath, "Bonuri");
        /// <summary>
        /// Queue folder. Each accepted watcher event leaves one copy here, and the timer takes them
        /// one at a time.
        /// </summary>
        private string directorTempBonuri = System.IO.Path.Combine(Application.StartupPath, "BonuriTemp");
        /// <summary>
        /// Fixed working copy the worker reads. The timer overwrites it with the queued file just
        /// before each run, so only one file can be in flight.
        /// </summary>
        private string fisierBonuri = System.IO.Path.Combine(Application.StartupPath, "cashfile.inp");
        /// <summary>
        /// Result file for the last processed command file: "bonok = 1" plus the receipt number, or
        /// "bonok = 0" plus an error line. It is deleted before processing so a stale result never
        /// stays next to a new file.
        /// </summary>
        private string fisierNumarBon = System.IO.Path.Combine(Application.StartupPath, "Bonuri", "bonok.txt");
        /// <summary>
        /// Queued file now in flight. The worker deletes it in its finally block, and only then
        /// does the queue shrink.
        /// </summary>
        private string lastFile = "";
        /// <summary>
        /// For each watched source path, the time its last copy was queued. Used to drop the burst
        /// of repeated events that one write produces.
        /// </summary>
        private Dictionary<string, DateTime> _lastWrite = new Dictionary<string, DateTime>();

        /// <summary>
        /// The delegates live in fields so the garbage collector keeps them alive while the native
        /// library holds the function pointers passed in _Create.
        /// </summary>
        private CallBackonprogress cbprogress;
        private CallBackonfmdb cbonfmdb;
        private CallBackonline cbonline;
        private CallBackview cbview;
        private CallBackerror cberror;
        private CallBackdevice cbdevice;


        /// <summary>
        /// Creates the native server with the callbacks, the eight file paths and a port (15001
        /// from Load). It must run before any call that takes a device handle.
        /// </summary>
        [DllImport(PartnerSrv.dllName)]
        private static extern void _Create(CallBackdevice cb_device, CallBackerror cb_error, CallBackonline cb_online, CallBackview cb_view, CallBackonfmdb cb_onfmdb, CallBackonprogress cb_onPreg, string receiptfile, string saledbfile, string clerkdbfile, string discountdbfile, string taxdbfile, string departmentdbfile, string pLUdbfile, string fileIdxdbfile, int port);
        [DllImport(PartnerSrv.dllName)]
        private static extern void _Destroy();
        [DllImport(PartnerSrv.dllName)]
        private static extern uint _IndexOf(string MachineId);
        [DllImport(PartnerSrv.dllName)]
        private static extern void _Delete(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern int _Count();
        [DllImport(PartnerSrv.dllName)]
        private static extern string _Items(int index, ref uint handle);
        /// <summary>
        /// Fills Data with the device list text that SetEcrList parses: rows separated by CRLF,
        /// fields by commas. A false return makes SetEcrList stop with an empty list.
        /// </summary>
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _GetDeviceList(ref StringBuilder Data);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Connected(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern void _Close(uint handle);
        /// <summary>
        /// Used by Connect, TestConnect and TestConectareCasa. A true result is what marks a list
        /// row as connected.
        /// </summary>
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Connection(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Disconnection(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Login(uint handle, int ClerkId, string Password);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Logout(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Department(uint handle, int id, double qty, double price);
        /// <summary>
        /// S lines call this with id 1, the trimmed name as both name and barcode, the price as
        /// both inprice and unitPrice, and group 1.
        /// </summary>
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PLU(uint handle, int id, double qty, double inprice, string name, string barcode, double unitPrice, int depIdx, int groupIdx);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Discountplus(uint handle, double e);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Discountreduce(uint handle, double e);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DiscountREplus(uint handle, double e);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DiscountREtreduce(uint handle, double e);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Ticket(uint handle, double e);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Payment(uint handle, int Payid, double e);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _AllVoid(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PLUReturn(uint handle, int id, double qty, double inprice, string name, string barcode, double unitPrice, int depIdx, int groupIdx);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PLUVoid(uint handle, int id, double qty, double inprice, string name, string barcode, double unitPrice, int depIdx, int groupIdx);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DepartmentVoid(uint handle, int id, double qty, double price);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DepartmentReturn(uint handle, int id, double qty, double price);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _EC(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Subtotal(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _RAPO(uint handle, bool isRA, double amount);
        /// <summary>
        /// Receives the line number parsed from a T line and text already cut to 32 characters.
        /// </summary>
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PrintMsg(uint handle, byte Line, string msg);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PrintReceiptText(uint handle, string ReceiptText);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _OnlineSale(uint handle, bool isfound, int cIndex, string Barcode, string name, double unitPrice, int depIdx, int groupIdx, int para);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PrintXReport(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PrintZReport(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PrintIntervalReportDay(uint handle);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PrintZPLUReport(uint handle, int formNo, int toNo);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _PrintXPLUReport(uint handle, int formNo, int toNo);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _GetecrProperties(uint handle, ref int status);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadfmData(uint handle, string fileName);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadPLU(uint handle, string fileName);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadPLU(uint handle, string fileName);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadDepartment(uint handle, string fileName);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadDepartment(uint handle, string fileName);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadGroup(uint handle, string fileName);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadGroup(uint handle, string fileName);

        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoSystemflags(uint handle, byte sysFlag0, bool useQtyBarcode, string saletotaldes);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoSystemflags(uint handle, ref byte sysFlag0, ref bool useQtyBarcode, ref string saletotaldes);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoDiscountSet(uint handle, double mPRate, double pPRate, double discount, double surcharge);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoDiscountSet(uint handle, ref double mPRate, ref double pPRate, ref double discount, ref double surcharge);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoTicket(uint handle, int Para, double price);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoTicket(uint handle, ref int Para, ref double price);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoTailMsg(uint handle, int tailSpaceLine, int tailDisType, int tailDisTypeLine, string tail1, string tail2);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoTailMsg(uint handle, ref int tailSpaceLine, ref int tailDisType, ref int tailDisTypeLine, ref string tail1, ref string tail2);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoClerkSet(uint handle, uint[] psw, string[] clerkName);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoClerkSet(uint handle, ref uint psw1, ref uint psw2, ref uint psw3, ref uint psw4, ref uint psw5, ref uint psw6, ref uint psw7, ref uint psw8, ref uint psw9, ref uint psw10, ref uint psw11, ref uint psw12, ref uint psw13, ref uint psw14, ref uint psw15, ref uint psw16, ref string ClerkName1, ref string ClerkName2, ref string ClerkName3, ref string ClerkName4, ref string ClerkName5, ref string ClerkName6, ref string ClerkName7, ref string ClerkName8, ref string ClerkName9, ref string ClerkName10, ref string ClerkName11, ref string ClerkName12, ref string ClerkName13, ref string ClerkName14, ref string ClerkName15, ref string ClerkName16);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoCreditSet(uint handle, string Credit1Name, string Credit2Name);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoCreditSet(uint handle, ref string Credit1Name, ref string Credit2Name);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoAdvertMsg(uint handle, bool advdisp, string advertMsg);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoAdvertMsg(uint handle, ref bool advdisp, ref string advertMsg);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Downloadposcanset(uint handle, bool scanUse, bool scanChksum, int scanBaudRate);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Uploadposcanset(uint handle, ref bool scanUse, ref bool scanChksum, ref int scanBaudRate);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Downloadposcaleset(uint handle, bool scaleUse, int wayint, int scaleBaudRate);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _Uploadposcaleset(uint handle, ref bool scaleUse, ref int wayint, ref int scaleBaudRate);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoPrnSpeed(uint handle, int prnSpeed);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoPrnSpeed(uint handle, ref int prnSpeed);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoHeadMsg(uint handle, int hdMsgflag, string hdMsg1, string hdMsg2, string hdMsg3, string hdMsg4, string hdMsg5, string hdMsg6, string hdMsg7, string hdMsg8);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoHeadMsg(uint handle, ref int hdMsgflag, ref string hdMsg1, ref string hdMsg2, ref string hdMsg3, ref string hdMsg4, ref string hdMsg5, ref string hdMsg6, ref string hdMsg7, ref string hdMsg8);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoTaxRate(uint handle, double[] taxRateArr);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoTaxRate(uint handle, ref double[] taxRateArr);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _DownloadpoOtherSet(uint handle, DateTime serviceDate, double rcptLimit, bool AutoOffecr);
        [DllImport(PartnerSrv.dllName)]
        private static extern bool _UploadpoOtherSet(uint handle, ref DateTime serviceDate, ref double rcptLimit, ref bool AutoOffecr);

        [DllImport(PartnerSrv.dllName)]
        private static extern void _AddTCPDevice(int port, string host);

        [DllImport(PartnerSrv.dllName)]
        private static extern void _AddSerialDevice(int baudRate, string SerialName);


        /// <summary>
        /// True while the watcher and timer are armed. Form_Closing asks for confirmation only
        /// while it is true.
        /// </summary>
        private bool _isRunning = true;
        /// <summary>
        /// Set to 1 once the "no device" error has been logged, so later files that find no device
        /// do not log it again. It goes back to 0 only after a file is actually processed.
        /// </summary>
        private int nrAfisMesaj = 0;
        /// <summary>
        /// Digits of the current device's fiscal code. The worker refreshes it before each file and
        /// compares it with the decoded activation code.
        /// </summary>
        private string serieFiscala = "";
        /// <summary>
        /// Activation code text, loaded from licenta.txt at startup and replaced when the user
        /// saves a new one, so the next file is checked against it without a restart.
        /// </summary>
        private string licenta = "";

        /// <summary>
        /// Handle of the current register, parsed from the first list column. Every native call
        /// that takes a handle uses it, and 0 means no row is current.
        /// </summary>
        private uint curHandle = 0;
        private RadioButton checkButton = null;
        /// <summary>
        /// Current device row. Its sub-items are read by position: 2 host, 3 fiscal code, 5
        /// enabled, 6 connected ("True" or "False").
        /// </summary>
        private ListViewItem FCurItem = null;
        /// <summary>
        /// Opens, or creates, the current user's Run key when the form is built. The startup
        /// checkbox writes or deletes a value named after the product here.
        /// </summary>
        RegistryKey rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");

        /// <summary>
        /// Enables or disables every control on the operations tab, including the report buttons,
        /// the connect button and the startup checkbox.
        /// </summary>
        private void SetControlEnabled(Boolean AEnabled)
        {
            foreach (Control control in tabPage_Operatiuni.Controls)
            {
                control.Enabled = AEnabled;
            }
        }

        private void SetEnabled(Boolean AEnabled)
        {
        }


        /// <summary>
        /// Lets SetConned be queued with BeginInvoke, so the connection display is updated on the
        /// form's thread.
        /// </summary>
        private delegate void dgSetBool(bool Value);
        /// <summary>
        /// Mirrors the connection state onto the operations tab. The button's Tag becomes 1 or 0,
        /// which TestConnect reads to decide whether to connect, and the label and picture switch
        /// between the connected and disconnected looks. The connected branch reads FCurItem's host
        /// column, so FCurItem must be set before this runs.
        /// </summary>
        private void SetConned(bool Conned)
        {
            if (Conned)
            {
                btnConnect.Tag = 1;
                SetControlEnabled(true);
                label_StatusCm.Text = "Casă de marcat " + System.Environment.NewLine + "conectată - " + FCurItem.SubItems[2].Text;
                pictureBoxCM.Image = Properties.Resources.casa;
            }
            else
            {
                btnConnect.Tag = 0;
                SetControlEnabled(false);
                label_StatusCm.Text = "Casă de marcat deconectată";
                pictureBoxCM.Image = Properties.Resources.casad;
            }
        }

        private void SetLogin(bool Login)
        {
        }

        /// <summary>
        /// Makes Item the current device. curHandle is zeroed first, so a null or detached item
        /// leaves no handle and a disabled connect button. Otherwise the handle is read from the
        /// first column in base 10 (e.g. "3" gives 3), and the connected column decides the display
        /// through a queued SetConned.
        /// </summary>
        private void SetCurItem(ListViewItem Item)
        {
            curHandle = 0;
            if (Item == null || Item.Index == -1)
            {
                btnConnect.Enabled = false;
            }
            else
            {
                btnConnect.Enabled = true;
                // Convert.ToUInt32 throws on text that is not a number. When this runs from
                // SetEcrList, that exception is caught there and shown.
                curHandle = Convert.ToUInt32(Item.Text, 10);
                lbCurHandle.Text = "EcrHandle:" + curHandle.ToString();
                SetEnabled(Item.SubItems[5].Text.Equals("True"));
                // BeginInvoke queues the update instead of running it now, so SetConned runs after
                // the current handler returns, with the connected flag read at this moment.
                btnConnect.BeginInvoke(new dgSetBool(SetConned), Item.SubItems[6].Text.Equals("True"));
            }
        }

        private delegate void dgWriteLog(string Log);
        /// <summary>
        /// Appends one line to the log box. It runs on the UI thread because Display queues it
        /// there.
        /// </summary>
        private void WriteLog(string log)
        {
            txtLog.Text = txtLog.Text.ToString() + "\r\n" + log;
            // This warning is shown only when the new message holds that exact text.
            if (log.Contains("txtLogDepasire 24 H"))
                MessageBox.Show("Eroare 40, Efectuati Raportul Z!");
        }

        /// <summary>
        /// Sends non-blank text to the log. BeginInvoke lets native callbacks arriving on other
        /// threads log without touching the text box directly, and whitespace-only messages are
        /// dropped.
        /// </summary>
        private void Display(string txt)
        {
            if (txt.Trim() != "")
            {
                txtLog.BeginInvoke(new dgWriteLog(WriteLog), txt);
            }
        }

        /// <summary>
        /// Callback signatures handed to the native library in _Create. Their parameter lists and
        /// order must match the calls the library makes.
        /// </summary>
        private delegate void CallBackonprogress(int max, int Position);
        private delegate void CallBackonfmdb();
        private delegate void CallBackonline(string barcode);
        private delegate void CallBackview(bool isPLUReport, bool isReceipt, bool isClear, int Count, double Amount, double Payed, double Short, double Change);
        private delegate void CallBackerror(int ErrId, string msg);
        private delegate void CallBackdevice();

        /// <summary>
        /// Shows progress as "Position/max" in the status bar, e.g. position 3 of 10 shows "3/10".
        /// A max of 0 returns early, so no "x/0" text appears.
        /// </summary>
        private void fiscar_OnProgress(int max, int Position)
        {
            if (max == 0)
                return;

            BeginInvoke(new MethodInvoker(() => Label1.Text = Position.ToString() + "/" + max.ToString()));
        }

        /// <summary>
        /// Shows a checking message in the status bar whenever the library raises this callback.
        /// </summary>
        private void fiscar_Onfmdb()
        {
            BeginInvoke(new MethodInvoker(() => Label1.Text = "check ecr..."));
        }

        private void fiscar_Ononline(string barcode)
        {
        }

        private void fiscar_Onviewdb(bool isPLUReport, bool isReceipt, bool isClear, int Count, double Amount, double Payed, double Short, double Change)
        {
        }

        /// <summary>
        /// Sets the status bar from the error id: -999 and 0 clear it, and any other id shows
        /// "Eroare id:" with the number. A non-empty message is also written to the log through
        /// Display.
        /// </summary>
        private void fiscar_Onerror(int ErrId, string msg)
        {
            if (ErrId == -999)
            {
                Label1.Text = "";
            }
            else if (ErrId != 0)
            {
                Label1.Text = "Eroare id:" + ErrId.ToString();
            }
            else
            {
                Label1.Text = "";
            }

            if (!msg.Equals(""))
            {
                Display(msg);
            }
        }

        private delegate void SetDevice();

        /// <summary>
        /// Device-change callback. The list rebuild is queued onto the list view's thread, because
        /// SetEcrList touches controls.
        /// </summary>
        private void fiscar_Ondevice()
        {
            listViewCM.BeginInvoke(new SetDevice(SetEcrList));

        }

        /// <summary>
        /// Rebuilds the device list from _GetDeviceList. Each row needs at least seven fields:
        /// handle, type, host, fiscal code, clerk id, enabled, connected. "1" in type, enabled or
        /// connected becomes Auto/True, and anything else becomes Manual/False. The first row then
        /// becomes current. If rows arrive but none parse, SetCurItem(null) disables the connect
        /// button. The early returns for a false or empty result leave the list empty without
        /// calling SetCurItem.
        /// </summary>
        private void SetEcrList()
        {
            StringBuilder data = new StringBuilder(4096);
            listViewCM.Items.Clear();
            // Cleared up front, so a failed or empty fetch never leaves a reference to a row that
            // Items.Clear removed.
            FCurItem = null;
            try
            {
                if (false == _GetDeviceList(ref data))
                    return;

                if (data.ToString().Equals(""))
                    return;

                string deviceList = data.ToString();
                int i = 0;
                // Scans back to the last comma and keeps that comma and the single character after
                // it. For example, text ending "...,1,0\r\n" is cut to end at "...,1,0", so the
                // trailing line break does not become an empty row. With no comma the loop stops
                // at 0 and only the first two characters are kept.
                for (i = deviceList.Length - 1; i > 0; i--)
                {
                    if (deviceList[i] == ',')
                        break;
                }
                deviceList = deviceList.Substring(0, i + 2);

                // Rows are split on CRLF and fields on commas, so a host or fiscal code containing
                // a comma would shift every later field.
                string[] rows = System.Text.RegularExpressions.Regex.Split(deviceList, "\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                foreach (string row in rows)
                {
                    string[] fields = System.Text.RegularExpressions.Regex.Split(row, ",", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    // Rows with fewer than seven fields, such as a blank row, are skipped and not
                    // shown.
                    if (fields.Count() < 7)
                        continue;

                    string Handle = fields.GetValue(0).ToString();
                    string Type;
                    if (fields.GetValue(1).ToString().Equals("1"))
                        Type = "Auto";
                    else
                        Type = "Manual";
                    string Host = fields.GetValue(2).ToString();
                    string Fiscode = fields.GetValue(3).ToString();
                    string ClerkID = fields.GetValue(4).ToString();
                    string Enabled;
                    if (fields.GetValue(5).ToString().Equals("1"))
                        Enabled = "True";
                    else
                        Enabled = "False";
                    string Conned;
                    if (fields.GetValue(6).ToString().Equals("1"))
                        Conned = "True";
                    else
                        Conned = "False";
                    // The handle is the item text with image index 0. Sub-items are added in
                    // column order, so positions 1 to 6 match Type through Conned, the positions
                    // other methods read.
                    ListViewItem item = listViewCM.Items.Add(Handle, 0);
                    item.SubItems.Add(Type);
                    item.SubItems.Add(Host);
                    item.SubItems.Add(Fiscode);
                    item.SubItems.Add(ClerkID);
                    item.SubItems.Add(Enabled);
                    item.SubItems.Add(Conned);
                }

                // Only the first row is selected. Selecting it raises ItemSelectionChanged, and
                // SetCurItem below makes it current either way.
                if (listViewCM.Items.Count != 0)
                {
                    FCurItem = listViewCM.Items[0];
                    FCurItem.Selected = true;
                }
                SetCurItem(FCurItem);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        int StrToInt(string text)
        {
            return StrToIntDef(text, 0);
        }
        int StrToIntDef(string text, int iDefault)
        {
            int Value = 0;
            if (Int32.TryParse(text, out Value))
                return Value;
            else
                return iDefault;
        }
        double StrToDouble(string text)
        {
            return StrToDoubleDef(text, 0.000);
        }
        double StrToDoubleDef(string text, double iDefault)
        {
            double Value = 0.000;
            if (Double.TryParse(text, out Value))
                return Value;
            else
                return iDefault;
        }


        /// <summary>
        /// Startup sequence. Deletes an old log.txt, registers the callbacks and creates the native
        /// server on port 15001, arms the watcher, restores the startup checkbox from the Run key
        /// and loads the saved activation code. Any exception shows its message and skips the
        /// remaining steps; for example, if _Create throws, the watcher is never armed.
        /// </summary>
        private void PartnerSrv_Load(object sender, EventArgs e)
        {
            try
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "log.txt")))
                    System.IO.File.Delete(System.IO.Path.Combine(Application.StartupPath, "log.txt"));

                comenzi = new List<string>();

                // The callbacks are built and stored before _Create, because _Create receives them
                // and the library may call them from then on.
                cbprogress = new CallBackonprogress(this.fiscar_OnProgress);
                cbonfmdb = new CallBackonfmdb(this.fiscar_Onfmdb);
                cbonline = new CallBackonline(this.fiscar_Ononline);
                cbview = new CallBackview(this.fiscar_Onviewdb);
                cberror = new CallBackerror(this.fiscar_Onerror);
                cbdevice = new CallBackdevice(this.fiscar_Ondevice);
                _Create(cbdevice, cberror, cbonline, cbview, cbonfmdb, cbprogress, fReceiptfile, fSaledbfile, fClerkdbfile, fDiscountdbfile, fTaxdbfile, fDepartmentdbfile, fPLUdbfile, fFileIdxdbfile, 15001);

                // StartServer creates the Bonuri folder when it is missing, then arms the watcher
                // and timer.
                StartServer();

            
                // The box is checked only when the Run key holds a value named after the product.
                // Setting Checked raises CheckedChanged, which writes the value back or deletes
                // it.
                if (rk != null)
                {
                    if (rk.ValueCount > 0)
                    {
                        if (rk.GetValue(Application.ProductName) != null)
                        {
                            checkBox_RunAtStartup.Checked = true;
                        }
                        else
                            checkBox_RunAtStartup.Checked = false;
                    }
                    else
                        checkBox_RunAtStartup.Checked = false;
                }
                else
                    checkBox_RunAtStartup.Checked = false;

                // The whole file is read as the code. The worker strips only spaces and dashes
                // from it before decoding.
                if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "licenta.txt")))
                {
                    licenta = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.StartupPath, "licenta.txt"));
                    textBox_Licenta.Text = licenta;
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// A close started by the owner form, Task Manager or Windows shutdown goes through without
        /// a question. Any other close while the server runs asks first, and "No" cancels the close
        /// and hides the form to the tray instead.
        /// </summary>
        private void Form_Closing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.FormOwnerClosing ||
                e.CloseReason == CloseReason.TaskManagerClosing ||
                e.CloseReason == CloseReason.WindowsShutDown)
            { }
            else
            {
                if (_isRunning)
                {
                    if (MessageBox.Show("Atentie! Serverul se va inchide! Continuati?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        this.Hide();
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checked writes the executable path under the product name. Unchecked deletes that value,
        /// and the false flag keeps DeleteValue from throwing when it is already absent. This also
        /// runs when Load sets the box.
        /// </summary>
        private void checkBox_RunAtStartup_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_RunAtStartup.Checked)
                rk.SetValue(Application.ProductName, Application.ExecutablePath.ToString());
            else
                rk.DeleteValue(Application.ProductName, false);
        }
        /// <summary>
        /// Brings the window back from minimized or hidden state. The tray icon's click and the
        /// message handled in WndProc both use it.
        /// </summary>
        private void notifyIcon_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Normal;
            this.Activate();
            this.Show();
        }
        protected override void WndProc(ref Message m)
        {
            // A second start sends this message to bring the running copy forward.
            if (m.Msg == ServerInstance.MessageID)
                notifyIcon_Click(this, EventArgs.Empty);
            base.WndProc(ref m);
        }
        /// <summary>
        /// Both status-bar links share this handler and open the label's own text through the
        /// shell, so the text must be something the shell can open.
        /// </summary>
        private void toolStripStatusLabel_Click(object sender, EventArgs e)
        {
            ToolStripLabel toolStripLabel = sender as ToolStripLabel;

            System.Diagnostics.Process.Start(toolStripLabel.Text);
        }

        /*Connect to the Device, return connection status*/
        public bool TestConnect()
        {
            // With no current row there is nothing to connect, so the result is false.
            if (FCurItem == null)
                return false;

            // Tag 0, set by SetConned, means not connected, so one connection attempt is made. Tag
            // 1 returns true without calling the library.
            if (btnConnect.Tag.Equals(0))
            {
                if (_Connection(curHandle))
                {
                    // Marking the row connected also locks the list selection, because
                    // listViewCM_ItemSelectionChanged returns early for a connected current row.
                    FCurItem.SubItems[6].Text = "True";
                    btnConnect.BeginInvoke(new dgSetBool(SetConned), true);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                return true;
        }


        /*Connect or disconnect*/
        public void Connect()
        {
            // Makes one connection attempt to curHandle and, on success, marks the row and updates
            // the display. Any exception, including one from the native call, is swallowed. The
            // worker runs this on the form's thread through Invoke.
            try
            {
                if (FCurItem == null)
                    return;

                if (_Connection(curHandle))
                {
                    FCurItem.SubItems[6].Text = "True";
                    btnConnect.BeginInvoke(new dgSetBool(SetConned), true);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Connects and fills the status labels on both tabs. On success it also shows the digits
        /// of the fiscal code on the license tab and enables the copy button. On failure both
        /// labels show the connection error and the copy button is disabled.
        /// </summary>
        public void TestConectareCasa()
        {
            if (FCurItem == null)
            {
                label_StatusCm.Text = "Eroare la conectare";
                pictureBoxCM.Image = Properties.Resources.casad;
                button_CopyClipBoard.Enabled = false;
            }

            if (_Connection(curHandle))
            {
                label_StatusCm.Text = "Casă de marcat " + System.Environment.NewLine + "conectată - " + FCurItem.SubItems[2].Text;
                label_StatusCmLicenta.Text = label_StatusCm.Text;
                label_SerieFiscalaCm.Text = GetSerieFisc(FCurItem.SubItems[3].Text);
                pictureBoxCM.Image = Properties.Resources.casa;
                FCurItem.SubItems[6].Text = "True";
                btnConnect.BeginInvoke(new dgSetBool(SetConned), true);
                button_CopyClipBoard.Enabled = true;
            }
            else
            {
                label_StatusCm.Text = "Eroare la conectare";
                label_StatusCmLicenta.Text = label_StatusCm.Text;
                pictureBoxCM.Image = Properties.Resources.casad;
                button_CopyClipBoard.Enabled = false;
            }
            // The copy button also stays disabled when the fiscal code has no digits, e.g. a code
            // of only letters gives "" here.
            if (label_SerieFiscalaCm.Text == "")
                button_CopyClipBoard.Enabled = false;
        }
       
        private void btnConnect_Click(object sender, EventArgs e)
        {
            TestConectareCasa();
        }

        /// <summary>
        /// Once the current row shows connected, selection changes no longer switch devices.
        /// Otherwise the item from the event becomes current. The event fires for deselection as
        /// well, and e.Item is passed in both cases.
        /// </summary>
        private void listViewCM_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (FCurItem.SubItems[6].Text == "True")
                return;

            FCurItem = e.Item;
            SetCurItem(FCurItem);
        }

        /// <summary>
        /// A Z report is sent only after Yes in the confirmation box. A false result from the
        /// library shows an error message.
        /// </summary>
        private void button_RaportZ_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("Printați raportul Z?","Partner",MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes)
            {
                if (!_PrintZReport(curHandle))
                    MessageBox.Show("Eroare la listare raport Z");
            }
        }

        /// <summary>
        /// An X report is sent right away, with no confirmation. A false result shows an error
        /// message.
        /// </summary>
        private void button_RaportX_Click(object sender, EventArgs e)
        {
            if (!_PrintXReport(curHandle))
                MessageBox.Show("Eroare la listare raport X");
        }

        private void listBox_Index_SelectedValueChanged(object sender, EventArgs e)
        {
            Connect();
        }

        /// <summary>
        /// Opening the license tab runs a connection test, so the fiscal code and status shown
        /// there are current.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl.SelectedTab == tabPage_Licenta)
            {
                TestConectareCasa();
            }
        }

        /// <summary>
        /// Copies the digits-only fiscal code shown on the license tab, the value that the
        /// activation code must decode to.
        /// </summary>
        private void button_CopyClipBoard_Click(object sender, EventArgs e)
        {
            Clipboard.Clear();
            Clipboard.SetText(label_SerieFiscalaCm.Text);
        }

        /// <summary>
        /// Stores the typed code in licenta.txt and in licenta, so the next processed file is
        /// checked against it.
        /// </summary>
        private void button_SaveCodActivare_Click(object sender, EventArgs e)
        {
            
            if(!System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "licenta.txt")))
            {
                System.IO.FileStream fs = System.IO.File.Create(System.IO.Path.Combine(Application.StartupPath, "licenta.txt"));
                fs.Close();
            }
            System.IO.File.WriteAllText(System.IO.Path.Combine(Application.StartupPath, "licenta.txt"), textBox_Licenta.Text);
            licenta = textBox_Licenta.Text;
        }

        private void notifyIcon_MouseUp(object sender, MouseEventArgs e)
        {
            
            if (e.Button == MouseButtons.Left)
            {
                this.WindowState = FormWindowState.Normal;
                this.Activate();
                this.Show();
            }
        }

        /// <summary>
        /// Only hides the form. The tray icon stays visible and clicking it brings the form back.
        /// </summary>
        private void button_Ascunde_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Because SynchronizingObject is the form, the watcher raises this and the Changed handler
        /// on the form's thread. Both pass the full path to PrelucreazaFisierRezident.
        /// </summary>
        private void fileSystemWatcher_Created(object sender, System.IO.FileSystemEventArgs e)
        {
            if (e.ChangeType == System.IO.WatcherChangeTypes.Changed || e.ChangeType == System.IO.WatcherChangeTypes.Created)
            {
                PrelucreazaFisierRezident(e.FullPath);
            }
        }

        private void fileSystemWatcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            if (e.ChangeType == System.IO.WatcherChangeTypes.Changed || e.ChangeType == System.IO.WatcherChangeTypes.Created)
            {
                PrelucreazaFisierRezident(e.FullPath);
            }
        }

        /// <summary>
        /// Worker body, run on a pool thread. It loads cashfile.inp into comenzi and then processes
        /// it. The load result is not checked, but comenzi is cleared before reading, so a failed
        /// read leaves it empty.
        /// </summary>
        private void backgroundWorker_ListareBonuri_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            bool test = AddFisierLaComenzi();
            PrelucreazaFisierText();
        }

        /// <summary>
        /// Runs every 500 ms, only while the worker is idle. It takes the first queued file, copies
        /// it over cashfile.inp, records it as lastFile and starts the worker. A queued file leaves
        /// the queue only in the worker's finally block, so a file that was skipped with AddOk
        /// false is picked up again on a later tick.
        /// </summary>
        private void timer_ListareBonuri_Tick(object sender, EventArgs e)
        {
            if (!backgroundWorker_ListareBonuri.IsBusy)
            { 
                if (System.IO.Directory.GetFiles(directorTempBonuri).Length > 0)
                {
                    string[] files = System.IO.Directory.GetFiles(directorTempBonuri);
                    lastFile = files[0];
                    System.IO.File.Copy(files[0], fisierBonuri, true);
                    backgroundWorker_ListareBonuri.RunWorkerAsync();
                }
            }
        }

        private void inchideServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens Documentatie.pdf from the executable's folder with its associated program. If the
        /// file is absent, nothing happens.
        /// </summary>
        private void linkLabel_Documentatie_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string fisierDocumentatie = System.IO.Path.Combine(Application.StartupPath, "Documentatie.pdf");
            if (System.IO.File.Exists(fisierDocumentatie))
                System.Diagnostics.Process.Start(fisierDocumentatie);
        }

        /// <summary>
        /// Keeps only the digits, in order, e.g. "AB 1234-56" gives "123456". Input with no digits
        /// gives "".
        /// </summary>
        private string GetSerieFisc(string serieFisc)
        {   
            string serieFiscCheck = "";

            foreach (char letter in serieFisc)
            {
                if (Char.IsDigit(letter))
                    serieFiscCheck += letter;
            }
            
            return serieFiscCheck;
        }

        /// <summary>
        /// Queues a copy of the changed file into BonuriTemp. The name is built from the current
        /// hour, minute, second and millisecond with no padding, e.g. 9:05:07.042 gives "95742",
        /// and "1" is prefixed when that name with ".inp" already exists. Any exception from the
        /// copy shows its message, and the path's time is then not updated, so the next event for
        /// that path is tried again.
        /// </summary>
        private void PrelucreazaFisierRezident(string fisierSursa)
        {
            try
            {
                DateTime lastWrite;
                // A path seen for the first time counts as written a minute ago, so its first
                // event always passes the 300 ms check.
                if (!_lastWrite.TryGetValue(fisierSursa, out lastWrite))
                    lastWrite = DateTime.Now.AddMinutes(-1);
                TimeSpan ts = DateTime.Now - lastWrite;
                // Change and create events for one write often arrive several times within a few
                // milliseconds. Events for the same file within 300 ms of its accepted copy are
                // ignored, so one command file is queued only once.
                if (ts.TotalMilliseconds > 300)
                {
                    bool exista = System.IO.Directory.Exists(directorTempBonuri);
                    if (!exista)
                        System.IO.Directory.CreateDirectory(directorTempBonuri);

                    String fisierDestinatie = System.IO.Path.Combine(directorTempBonuri, DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Millisecond.ToString());

                    // The existence check adds ".inp" here because the extension is appended to
                    // fisierDestinatie only after this check.
                    exista = System.IO.File.Exists(fisierDestinatie + ".inp");
                    if (exista)
                        fisierDestinatie = System.IO.Path.Combine(directorTempBonuri, "1" + System.IO.Path.GetFileName(fisierDestinatie));

                    fisierDestinatie += ".inp";

                    System.IO.File.Copy(fisierSursa, fisierDestinatie);

                    // The time is recorded only after a successful copy, so events that arrive
                    // within 300 ms after this are dropped.
                    _lastWrite[fisierSursa] = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Replaces comenzi with the lines of cashfile.inp, one command per line. It returns false
        /// when reading throws, and comenzi is left empty in that case.
        /// </summary>
        private bool AddFisierLaComenzi()
        {
            bool AddOk = true;
            try
            {
                comenzi.Clear();
                string[] lines = System.IO.File.ReadAllLines(fisierBonuri);
                foreach (string linie in lines)
                {
                    comenzi.Add(linie);
                }
            }
            catch (Exception ex)
            {
                AddOk = false;
            }
            return AddOk;
        }

        /// <summary>
        /// Processes the loaded commands. It first checks the device and the license, then sends
        /// each line to the register in file order by its prefix. Quantities are given in
        /// thousandths and amounts in hundredths. Lines with an unknown prefix are ignored. An
        /// exception on any line, such as one with too few fields, ends the loop, so the remaining
        /// lines of that file are not sent.
        /// </summary>
        private void PrelucreazaFisierText()
        {
            bool AddOk = true;
            char[] spliter = { ';' };
            int retorno = 0;
            string currentParam = "";

            // With a device listed, a reconnect is tried only when the log is empty or its last
            // line reports "Lost Connection". This avoids reconnecting before every file.
            // The worker runs on a pool thread, so the form's controls are read and Connect is
            // run on the form's thread.
            if ((int)Invoke(new Func<int>(() => listViewCM.Items.Count)) > 0)
            {
                bool inchide = false;

                string[] logLines = (string[])Invoke(new Func<string[]>(() => txtLog.Lines));

                if (logLines.Length == 0)
                    inchide = true;
                if (logLines.Length > 0)
                {
                    string ultim = logLines[logLines.Length - 1];
                    if (ultim.Contains("Lost Connection"))
                        inchide = true;
                }

                if (inchide)
                    Invoke(new MethodInvoker(Connect));
            }
            else
            {
                // With no device listed, a connection is still attempted but the file is not
                // processed. Only on the first such file is the error logged and the old receipt
                // and result files removed.
                Invoke(new MethodInvoker(Connect));
                AddOk = false;
                if (nrAfisMesaj == 0)
                {
                    LogError("CM", "Eroare la conecatarea casei de marcat");
                    nrAfisMesaj++;
                    if (System.IO.File.Exists(fReceiptfile))
                        System.IO.File.Delete(fReceiptfile);

                    if (System.IO.File.Exists(fisierNumarBon))
                        System.IO.File.Delete(fisierNumarBon);
                }
            }

            // serieFiscala is refreshed from the current row, read through Invoke. The receipt and
            // result files are removed so that what is written after this file comes only from
            // this file.
            if (FCurItem != null)
            {
                serieFiscala = GetSerieFisc((string)Invoke(new Func<string>(() => FCurItem.SubItems[3].Text)));
                if (System.IO.File.Exists(fReceiptfile))
                    System.IO.File.Delete(fReceiptfile);

                if (System.IO.File.Exists(fisierNumarBon))
                    System.IO.File.Delete(fisierNumarBon);
            }            

            // The license check runs only when the fiscal code has digits. Spaces and dashes are
            // removed from the stored code, which is decoded by GetCod and must equal those digits
            // exactly. An empty stored code decodes to "" and fails. On a mismatch a message box
            // is shown and the file is skipped.
            if (serieFiscala != "")
            {
                string licCheck = licenta.Replace(" ", "").Replace("-", "");
                string licFinal = "";
                if (licenta != "")
                    licFinal = GetCod(licCheck);
                if (serieFiscala != licFinal)
                {
                    System.Windows.Forms.MessageBox.Show("Licență incorectă!");
                    AddOk = false;
                }     
            }        

            if (AddOk)
            {
                try
                {
                    // Counts the S, V and VS lines that the register accepted.
                    int adaugat = 0;
                    foreach (string linie in comenzi)
                    {                        
                        // Format is "S;name;qty;price;department". The name is cut to 24
                        // characters. For example, "S;Bread;1500;250;2" sells quantity 1.5 at 2.50
                        // in department 2. A line with fewer than five fields throws when tokens
                        // are read, which ends the loop.
                        if (linie.StartsWith("S;")) //SALE procedeu plu
                        {
                            
                            currentParam = "S";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            String s_name = tokens[1];

                            if(s_name.Length > 24)
                                s_name = s_name.Substring(0,24);

                            String s_qty = tokens[2];
                            double d_qty = 0;
                            String s_amount = tokens[3];
                            double d_amount = 0;
                            String s_depIdx = tokens[4];
                            int i_depIdx = 1;

                            bool test = true;
                            if (test)
                            {
                                test = double.TryParse(s_qty, out d_qty);
                                if (!test)
                                    LogError(currentParam, "Cantitate in format incorect");
                            }
                            if (test)
                            {
                                test = double.TryParse(s_amount, out d_amount);
                                if (!test)
                                    LogError(currentParam, "Pret in format incorect");
                                // This check runs even when parsing fails. d_amount then stays 0,
                                // so the positive-price message is logged as well.
                                if (d_amount <= 0)
                                {
                                    test = false;
                                    LogError(currentParam, "Pretul trebuie sa fie pozitiv");
                                }
                            }
                            if (test)
                            {
                                test = int.TryParse(s_depIdx, out i_depIdx);
                                if (!test)
                                    LogError(currentParam, "Department in format incorect");
                            }
                            if (test)
                            {
                                // Quantity is divided by 1000 and price by 100 before the call. A
                                // false return logs the failure, and the line is not counted.
                                if (!_PLU(curHandle, 1, d_qty / 1000.0, d_amount / 100, s_name, s_name, d_amount / 100, i_depIdx, 1))
                                {
                                    LogError(currentParam, "Vanzare esuata - " + retorno);
                                }
                                else
                                    adaugat++;
                            }
                            if (!test)
                                LogError("S", linie + "- Erroare");
                        }
                        else if (linie.StartsWith("V;")) //VOID procedeu plu
                        {
                            // Same layout and checks as S, sent as a void of an item already on
                            // the receipt.
                            currentParam = "V";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            String s_name = tokens[1];

                            if (s_name.Length > 24)
                                s_name = s_name.Substring(0, 24);

                            String s_qty = tokens[2];
                            double d_qty = 0;
                            String s_amount = tokens[3];
                            double d_amount = 0;
                            String s_depIdx = tokens[4];
                            int i_depIdx = 1;
                            bool test = true;
                            if (test)
                            {
                                test = double.TryParse(s_qty, out d_qty);
                                if (!test)
                                    LogError(currentParam, "Cantitate in format incorect");
                            }
                            if (test)
                            {
                                test = double.TryParse(s_amount, out d_amount);
                                if (!test)
                                    LogError(currentParam, "Pret in format incorect");
                                if (d_amount <= 0)
                                {
                                    test = false;
                                    LogError(currentParam, "Pretul trebuie sa fie pozitiv");
                                }
                            }
                            if (test)
                            {
                                test = int.TryParse(s_depIdx, out i_depIdx);
                                if (!test)
                                    LogError(currentParam, "Department in format incorect");
                            }
                            if (test)
                            {
                                if (!_PLUVoid(curHandle, 1, d_qty / 1000.0, d_amount / 100, s_name, s_name, d_amount / 100, i_depIdx, 1))
                                {
                                    LogError(currentParam, "Anulare esuata - " + retorno);
                                    test = false;
                                }
                                else
                                    adaugat++;
                            }
                            if (!test)
                                LogError("V", linie + "- Erroare");
                        }
                        else if (linie.StartsWith("VS;")) //VOID procedeu plu
                        {
                            // Same layout and checks as S, sent through _PLUReturn. Its final
                            // failure line is logged under "V".
                            currentParam = "VS";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            String s_name = tokens[1];

                            if (s_name.Length > 24)
                                s_name = s_name.Substring(0, 24);

                            String s_qty = tokens[2];
                            double d_qty = 0;
                            String s_amount = tokens[3];
                            double d_amount = 0;
                            String s_depIdx = tokens[4];
                            int i_depIdx = 1;
                            bool test = true;
                            if (test)
                            {
                                test = double.TryParse(s_qty, out d_qty);
                                if (!test)
                                    LogError(currentParam, "Cantitate in format incorect");
                            }
                            if (test)
                            {
                                test = double.TryParse(s_amount, out d_amount);
                                if (!test)
                                    LogError(currentParam, "Pret in format incorect");
                                if (d_amount <= 0)
                                {
                                    test = false;
                                    LogError(currentParam, "Pretul trebuie sa fie pozitiv");
                                }
                            }
                            if (test)
                            {
                                test = int.TryParse(s_depIdx, out i_depIdx);
                                if (!test)
                                    LogError(currentParam, "Department in format incorect");
                            }
                            if (test)
                            {
                                if (!_PLUReturn(curHandle, 1, d_qty / 1000.0, d_amount / 100, s_name, s_name, d_amount / 100, i_depIdx, 1))
                                {
                                    LogError(currentParam, "Stornare esuata - " + retorno);
                                    test = false;
                                }
                                else
                                    adaugat++;
                            }
                            if (!test)
                                LogError("V", linie + "- Erroare");
                        }
                        else if (linie.StartsWith("D;")) //DISCOUNT valoric
                        {
                            // Only a three-field line supplies the amount in its second field, in
                            // hundredths. For example, "D;500;x" gives 5.00 through
                            // _DiscountREtreduce. With any other field count s_discount stays "",
                            // parsing fails, and the line is logged.
                            currentParam = "D";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            tokens = linie.Split(spliter);
                            String s_discount = "";
                            double d_discount = 0;
                            if (tokens.Length == 3) //29;600;31.10
                                {
                                    s_discount = tokens[1]; //suma
                                }

                            bool test = true;
                            if (test)
                            {
                                test = double.TryParse(s_discount, out d_discount);
                                if (!test)
                                    LogError(currentParam, "Discount in format incorect");
                            }
                            else
                                LogError(currentParam, "Discount esuat");

                            if (test)
                            {
                                if (!_DiscountREtreduce(curHandle, d_discount / 100))
                                {
                                    LogError(currentParam, "Comanda discount esuata - " + retorno);
                                    test = false;
                                }
                            }
                            if (!test)
                                LogError("D", linie + "- Erroare");
                        }
                        else if (linie.StartsWith("DV;")) //DISCOUNT valoric
                        {
                            // Same layout as D. The amount in hundredths goes through
                            // _Discountreduce instead.
                            currentParam = "DV";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            tokens = linie.Split(spliter);
                            String s_discount = "";
                            double d_discount = 0;
                            if (tokens.Length == 3) //29;600;31.10
                            {
                                s_discount = tokens[1]; //suma
                            }

                            bool test = true;
                            if (test)
                            {
                                test = double.TryParse(s_discount, out d_discount);
                                if (!test)
                                    LogError(currentParam, "Discount valoric in format incorect");
                            }
                            else
                                LogError(currentParam, "Discount valoric esuat");

                            if (test)
                            {
                                if (!_Discountreduce(curHandle, d_discount/100))
                                {
                                    LogError(currentParam, "Comanda discount valoric esuata - " + retorno);
                                    test = false;
                                }
                            }
                            if (!test)
                                LogError("DV", linie + "- Erroare");
                        }
                        else if (linie.StartsWith("ST;")) //Subtotal
                        {
                            // Subtotal takes no fields. A failure is logged under whatever
                            // currentParam the previous line left.
                            if (!_Subtotal(curHandle))
                                LogError(currentParam, "Subtotal esuat - " + retorno);
                        }
                        else if (linie.StartsWith("P;")) //PlATÇ
                        {
                            // Format is "P;payId;amount". For example, "P;1;1000" pays 10.00 with
                            // payment type 1. An id that does not parse stops the line before any
                            // amount is read.
                            currentParam = "P";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            tokens = linie.Split(spliter);
                            String s_paraid = tokens[1];
                            String s_amount = tokens[2];
                            int i_paraid = 1;
                            double d_amount = 0;
                            bool test = true;
                            if (test)
                            {
                                test = Int32.TryParse(s_paraid, out i_paraid);
                                if (!test)
                                    LogError(currentParam, "Suma plata in format incorect");
                            }
                            if (test)
                            {
                                test = Double.TryParse(s_amount, out d_amount);
                                if (!test)
                                    LogError(currentParam, "Suma plata in format incorect");
                                else
                                    d_amount = d_amount / 100;
                            }
                            if (test)
                            {
                                if (!_Payment(curHandle, i_paraid, d_amount))
                                {
                                    LogError(currentParam, "Comanda plata esuata - " + retorno);
                                    test = false;
                                }
                            }

                            if (!test)
                                LogError("P", linie + "- Erroare");
                        }
                        else if (linie.StartsWith("I;")) //suma introduse in sertar
                        {
                            // Format is "I;amount" in hundredths. For example, "I;5000" records
                            // 50.00 put into the drawer.
                            currentParam = "I";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            tokens = linie.Split(spliter);
                            String s_amount = tokens[1];
                            double d_amount = 0;

                            bool test = true;
                            if (test)
                            {
                                test = double.TryParse(s_amount, out d_amount);
                                if (!test)
                                    LogError(currentParam, "Suma intrata in sertar in format incorect");
                                else
                                    d_amount = d_amount / 100;
                            }
                            if (test)
                            {
                                if (!_RAPO(curHandle, true, d_amount))
                                {
                                    LogError(currentParam, "Comanda suma intrata sertar esuata - " + retorno);
                                    test = false;
                                }
                            }
                            if (!test)
                                LogError("I", linie + "- Erroare");
                        }
                        else if (linie.StartsWith("O;")) //suma iesita din sertar
                        {
                            // Format is "O;amount" in hundredths. For example, "O;2000" records
                            // 20.00 taken out of the drawer.
                            currentParam = "O";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            tokens = linie.Split(spliter);
                            String s_amount = tokens[1];
                            double d_amount = 0;

                            bool test = true;
                            if (test)
                            {
                                test = double.TryParse(s_amount, out d_amount);
                                if (!test)
                                    LogError(currentParam, "Suma iesita din sertar in format incorect");
                                else
                                    d_amount = d_amount / 100;
                            }
                            if (test)
                            {
                                if (!_RAPO(curHandle, false, d_amount))
                                {
                                    LogError(currentParam, "Comanda suma iesita din sertar esuata - " + retorno);
                                    test = false;
                                }
                            }
                            if (!test)
                                LogError("O", linie + "- Erroare");
                        }
                        else if (linie.StartsWith("T;")) //PRINTM
                        {
                            // Format is "T;text;line". The text is cut to 32 characters.
                            // byte.TryParse sets index to 0 when the line field does not parse.
                            currentParam = "T";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            tokens = linie.Split(spliter);
                            string s_txt = tokens[1];
                            if (s_txt.Length > 32)
                                s_txt = s_txt.Substring(0, 32);

                            string s_index = tokens[2];

                            byte index = 1;
                            byte.TryParse(s_index, out index);
                            index = index--;


                            if (!_PrintMsg(curHandle, index--, s_txt))
                            {
                                LogError("T", "Comanda printare text esuata");
                                LogError("T", linie + "- Erroare");
                            }
                        }
                        else if (linie.StartsWith("TL;")) //PRINTT
                        {
                            // Format is "TL;text". Up to 32 characters are printed as free receipt
                            // text.
                            currentParam = "TL";
                            String[] tokens;
                            tokens = linie.Split(spliter);
                            tokens = linie.Split(spliter);

                            string s_txt = tokens[1];
                            if (s_txt.Length > 32)
                                s_txt = s_txt.Substring(0, 32);

                            if (!_PrintReceiptText(curHandle, s_txt))
                            {
                                LogError("TL", "Comanda printare text liber esuata");
                                LogError("TL", linie + "- Erroare");
                            }
                        }
                        else if (linie.StartsWith("CIN;")) //login casier
                        {
                            // Format is "CIN;clerkId;password". A clerk id that does not parse is
                            // sent as 0.
                            int id = 0;
                            string psw = "";

                            String[] tokens;
                            tokens = linie.Split(spliter);
                            tokens = linie.Split(spliter);
                            Int32.TryParse(tokens[1], out id);
                            psw = tokens[2];

                            if (!_Login(curHandle, id, psw))
                            {
                                LogError(currentParam, "Login casier esuat - " + retorno);
                                LogError("CIN", linie + "- Erroare");
                            }
                        }
                        else if (linie.StartsWith("COUT;")) //logout casier
                        {
                            // COUT takes no fields and logs out the current clerk.
                            if (!_Logout(curHandle))
                            {
                                LogError(currentParam, "Logout casier esuat - " + retorno);
                                LogError("COUT", linie + "- Erroare");
                            }
                        }
                        else if (linie.StartsWith("X;")) //printare raport X
                        {
                            if (!_PrintXReport(curHandle))
                            {
                                LogError(currentParam, "Raport X esuat - " + retorno);
                                LogError("X", linie + "- Erroare");
                            }
                        }
                        else if (linie.StartsWith("Z;")) //printare raport Z
                        {
                            if (!_PrintZReport(curHandle))
                            {
                                LogError(currentParam, "Raport Z esuat - " + retorno);
                                LogError("Z", linie + "- Erroare");
                            }
                        }
                    }
                }
                catch (Exception e) { LogError(currentParam, "Comanda in format incorect - " + e.Message); }
                finally
                {
                    // Runs after every processed file. It waits three seconds, deletes the queued
                    // file so the timer can move on, re-enables the "no device" log entry, and
                    // builds bonok.txt from the receipt file when one exists.
                    System.Threading.Thread.Sleep(3000);
                    if (System.IO.File.Exists(lastFile))
                        System.IO.File.Delete(lastFile);

                    nrAfisMesaj = 0;

                    try
                    {
                        if (System.IO.File.Exists(fReceiptfile))
                        {
                            string numar = "";
                            string ziua = "";
                            string luna = "";

                            //Aflare ziua si luna
                            ziua = DateTime.Now.Day.ToString();
                            if (ziua.Length == 1)
                                ziua = "0" + ziua;

                            luna = DateTime.Now.Month.ToString();
                            if (luna.Length == 1)
                                luna = "0" + luna;

                            //cautare semnatura
                            String toSearch = "S.N.";
                            // A line containing "S.N." makes the first four characters of the line
                            // before it the receipt number. Any line containing "* * *" marks the
                            // receipt as closed. An exception while reading the lines, such as a
                            // short previous line, is caught below and shown.
                            string[] linii = System.IO.File.ReadAllLines(fReceiptfile);
                            bool inchis = false;
                            int nr = 0;
                            foreach (string linie in linii)
                            {
                                if (linie.Contains(toSearch))
                                {
                                    numar = linii[nr - 1].Substring(0, 4);
                                }
                                if (linie.Contains("* * *"))
                                    inchis = true;
                                nr++;
                            }

                            // Without the closing mark the result is "bonok = 0" plus an error
                            // line. Otherwise it is "bonok = 1" plus the four characters found
                            // before "S.N.", or an empty second line when none was found.
                            if(!inchis)
                                numar = "bonok = 0" + System.Environment.NewLine + "eroare - bonul nu a fost inchis";
                            else                           
                                numar = "bonok = 1" + System.Environment.NewLine + numar;

                            

                            if (!System.IO.File.Exists(fisierNumarBon))
                            {
                                System.IO.FileStream fs =System.IO.File.Create(fisierNumarBon);
                                fs.Close();
                            }
                            // Write text to the created file.
                            System.IO.File.WriteAllText(fisierNumarBon, numar);
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message); }
                }
            }
        }

        private void button_Test_Click(object sender, EventArgs e)
        {
            _PLU(curHandle, 1, 1, 1, "Test", "", 1, 1, 3);
        }

        /// <summary>
        /// Appends one line, "date time - operation -&gt; error", to erori.log in the executable's
        /// folder. The worker calls it as well. A failure to write shows its message.
        /// </summary>
        public void LogError(string operatie, string eroare)
        {
            try
            {
                string fisierErori = System.IO.Path.Combine(Application.StartupPath, "erori.log");
                List<string> inregistrari = new List<string>();
                inregistrari.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + " - " + operatie + " -> " + eroare);
                System.IO.File.AppendAllLines(fisierErori, inregistrari.ToArray());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Creates Bonuri if needed (CreateDirectory does nothing when it already exists), points
        /// the watcher at it, and starts the watcher and the 500 ms timer. The menu items and
        /// report buttons are then set to the running state.
        /// </summary>
        private void StartServer()
        {
            _isRunning = true;

            if (directorBonuri != "")
                System.IO.Directory.CreateDirectory(directorBonuri);
            if (directorBonuri != "" && System.IO.Directory.Exists(directorBonuri))
            {
                fileSystemWatcher.Path = directorBonuri;
                fileSystemWatcher.EnableRaisingEvents = true;
                timer_ListareBonuri.Enabled = true;
            }

            startToolStripMenuItem.Enabled = false;
            stopToolStripMenuItem.Enabled = true;
            button_RaportX.Enabled = true;
            button_RaportZ.Enabled = true;
            
        }

        private void StopServer()
        {
            try
            {
                _isRunning = false;
                startToolStripMenuItem.Enabled = true;
                stopToolStripMenuItem.Enabled = false;
                button_RaportX.Enabled = false;
                button_RaportZ.Enabled = false;
                timer_ListareBonuri.Enabled = false;
                fileSystemWatcher.EnableRaisingEvents = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Decodes an activation code. The first character's code minus 48 gives cod, e.g. '3'
        /// gives 3. Each character at index 1 to 10 is then lowered by cod plus the offset for its
        /// position in the switch, e.g. the character at index 1 by 3 + 4. Characters past index 10
        /// are copied unchanged. Any exception is logged and "" is returned.
        /// </summary>
        internal string GetCod(string strAmestecat)
        {
            string strReturn = "";

            try
            {
                int aux = strAmestecat[0];
                
                aux -= 48;
                int cod = int.Parse(aux.ToString());

                StringBuilder sb = new StringBuilder();
                for (int i = 1; i < strAmestecat.Length; i++)
                {
                    int ascii = strAmestecat[i];
                    switch (i)
                    {
                        case 1: ascii = ascii - cod - 4; break;
                        case 2: ascii = ascii - cod - 6; break;
                        case 3: ascii = ascii - cod - 9; break;
                        case 4: ascii = ascii - cod - 4; break;
                        case 5: ascii = ascii - cod - 2; break;
                        case 6: ascii = ascii - cod - 1; break;
                        case 7: ascii = ascii - cod - 8; break;
                        case 8: ascii = ascii - cod - 7; break;
                        case 9: ascii = ascii - cod - 3; break;
                        case 10: ascii = ascii - cod - 5; break;
                    }
                    // ConvertFromUtf32 throws for values outside the Unicode range, such as a
                    // negative result. The catch below turns that into an empty return value.
                    string str = char.ConvertFromUtf32(ascii);
                    sb.Append(str);
                }

                strReturn = sb.ToString();
            }
            catch (Exception ex)
            {
                LogError("Eroare la verificare licenta", ex.Message);
            }
            
            return strReturn;
        }

        private static void RunBatFile(string batFile, string workingDir)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardError = true;
            startInfo.WorkingDirectory = workingDir; // set the working directory
            Process p = Process.Start(startInfo);

            System.IO.StreamReader fileReader = System.IO.File.OpenText(batFile);
            System.IO.StreamReader outputReader = p.StandardOutput;
            System.IO.StreamWriter inputWriter = p.StandardInput;

            while (fileReader.Peek() != -1)
            {
                inputWriter.WriteLine(fileReader.ReadLine());
            }

            fileReader.Close();
            string completed = "# {0} run successfully. Exiting";
            inputWriter.WriteLine(String.Format(completed, batFile));
            inputWriter.WriteLine("EXIT");
            p.WaitForExit();
            p.Close();
        }
    }
}
