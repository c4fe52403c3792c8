// STAND-IN for the electronic cash register that Evsafen drives over its USB serial line; the
// register itself cannot be had here. It opens a pseudo-terminal, links it as COMn (name from the
// command line) in the working folder and answers the register's text protocol line by line:
// "CMD<TAB>REQ[<TAB>data]" in, "CMD<TAB>RSP<TAB>code[<TAB>data]" out, one LF-ended line each way.
// Its tables are held in memory, starting from register.cfg beside it; reports, clearing and
// receipt commands are acknowledged and shown on the console. Evsafen opens the port with
// libptymodem.so preloaded (ptymodem.c beside this file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace RegisterStandIn
{
    internal static class Program
    {
        // Reply codes of the register (decimal; errors have bit 31 set and are sent negative).
        private const string c_Ok = "0";
        private static readonly string s_RecordIndexOutOfRange = Code(0x80010002);
        private static readonly string s_MissingData = Code(0x80020005);
        private static readonly string s_MakeFinalPayment = Code(0x8004000B);
        private static readonly string s_NoSaleYet = Code(0x80040022);
        private static readonly string s_NotSupportedTable = Code(0x80060009);
        private static readonly string s_UnknownRecordAttribute = Code(0x8006000A);
        private static readonly string s_InvalidValue = Code(0x8006000B);
        private static readonly string s_NoGraphicsLogo = Code(0x8006001A);
        private static readonly string s_UnknownCommand = Code(0x80070007);

        private static readonly Encoding s_Encoding = Encoding.GetEncoding("Windows-1250");
        private static readonly Dictionary<string, Table> s_Tables = new Dictionary<string, Table>();
        private static string s_DeviceInfo = "E50TE\tSK\t1.02\t1.0\tF\tSK00000001";
        private static bool s_ReceiptOpen;
        private static decimal s_ReceiptTotal, s_ReceiptPaid, s_LastTotal, s_GrandTotal;
        private static int s_ReceiptNumber;

        private static string Code(uint f_Code)
        {
            return ((int)f_Code).ToString();
        }

        private static int Main(string[] args)
        {
            string portName = args.Length > 0 ? args[0] : "COM1";
            LoadSettings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "register.cfg"));

            int master = posix_openpt(2 /* O_RDWR */ | 0x100 /* O_NOCTTY */);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                Console.Error.WriteLine("no pseudo-terminal");
                return 1;
            }
            string slaveName = Marshal.PtrToStringAnsi(ptsname(master));
            // The stand-in keeps the terminal open itself, raw, so that it stays usable while
            // Evsafen connects and disconnects.
            int slave = open(slaveName, 2 | 0x100);
            IntPtr termios = Marshal.AllocHGlobal(256);
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            unlink(portName);
            if (symlink(slaveName, portName) != 0)
            {
                Console.Error.WriteLine("cannot link " + portName);
                return 1;
            }
            Console.WriteLine(portName + " -> " + slaveName + " ready");

            List<byte> line = new List<byte>();
            byte[] buffer = new byte[4096];
            while (true)
            {
                int read = (int)ReadMaster(master, buffer);
                if (read <= 0)
                    continue;
                for (int i = 0; i < read; i++)
                {
                    if (buffer[i] != '\n')
                    {
                        line.Add(buffer[i]);
                        continue;
                    }
                    string reply = Answer(s_Encoding.GetString(line.ToArray()).TrimEnd('\r')) + "\n";
                    line.Clear();
                    byte[] replyBytes = s_Encoding.GetBytes(reply);
                    write(master, replyBytes, (IntPtr)replyBytes.Length);
                }
            }
        }

        private static long ReadMaster(int f_Master, byte[] f_Buffer)
        {
            long read = (long)ReadFd(f_Master, f_Buffer, (IntPtr)f_Buffer.Length);
            if (read < 0)
                System.Threading.Thread.Sleep(10);
            return read;
        }

        /// <summary>
        /// One request line, one reply line.
        /// </summary>
        internal static string Answer(string f_Request)
        {
            string[] parts = f_Request.Split('\t');
            string cmd = parts[0];
            if (parts.Length < 2 || parts[1] != "REQ")
                return cmd + "\tRSP\t" + s_UnknownCommand;
            string[] data = parts.Skip(2).ToArray();
            Console.WriteLine(string.Join(" ", new[] { cmd }.Concat(data)));
            string result = Execute(cmd, data);
            return cmd + "\tRSP\t" + result;
        }

        private static string Execute(string f_Cmd, string[] f_Data)
        {
            Table table = null;
            if (f_Data.Length > 0)
                s_Tables.TryGetValue(f_Data[0], out table);
            switch (f_Cmd)
            {
                case "CONNECT":
                case "DISCONNECT":
                case "MAKEREPORT":
                case "MODE":
                    return c_Ok;
                case "GETDEVINFO":
                    return c_Ok + "\t" + s_DeviceInfo;
                case "CLEAR":
                    if (table == null)
                        return s_NotSupportedTable;
                    table.Records.Clear();
                    return c_Ok;
                case "GETHEAD":
                    if (table == null)
                        return s_NotSupportedTable;
                    if (table.Columns.Length == 0)
                        return s_NoGraphicsLogo;
                    return c_Ok + "\t" + string.Join("\t", table.Columns);
                case "SETHEAD":
                    return table == null ? s_NotSupportedTable : table.SetHeader(f_Data.Skip(1).ToArray());
                case "GETCOUNT":
                    return table == null ? s_NotSupportedTable : c_Ok + "\t" + table.Count;
                case "GETREC":
                    return table == null ? s_NotSupportedTable : table.Get(Index(f_Data, 1));
                case "SETREC":
                    return table == null ? s_NotSupportedTable : table.Set(Index(f_Data, 1), f_Data.Skip(2).ToArray());
                case "RESETREC":
                    return table == null ? s_NotSupportedTable : table.Reset(Index(f_Data, 1), Index(f_Data, 2));
                case "RECEIPT":
                    if (s_ReceiptOpen)
                        return s_MakeFinalPayment;
                    s_ReceiptOpen = true;
                    s_ReceiptTotal = s_ReceiptPaid = 0;
                    return c_Ok;
                case "SALE":
                    // name, quantity, price[, vat]
                    if (!s_ReceiptOpen)
                        return s_NoSaleYet;
                    if (f_Data.Length < 3 || !TryAmount(f_Data[1], out decimal qty) || !TryAmount(f_Data[2], out decimal price))
                        return s_InvalidValue;
                    s_ReceiptTotal += qty * price;
                    return c_Ok;
                case "TEXT":
                    return s_ReceiptOpen ? c_Ok : s_NoSaleYet;
                case "PAY":
                    // amount[, type]; paid in full closes the receipt
                    if (!s_ReceiptOpen || s_ReceiptTotal == 0)
                        return s_NoSaleYet;
                    if (f_Data.Length < 1 || !TryAmount(f_Data[0], out decimal amount))
                        return s_MissingData;
                    s_ReceiptPaid += amount;
                    if (s_ReceiptPaid >= s_ReceiptTotal)
                    {
                        s_ReceiptOpen = false;
                        s_ReceiptNumber++;
                        s_LastTotal = s_ReceiptTotal;
                        s_GrandTotal += s_ReceiptTotal;
                        Console.WriteLine("receipt " + s_ReceiptNumber + " closed, total " + Amount(s_ReceiptTotal));
                    }
                    return c_Ok;
                case "FISCINFO":
                    return c_Ok + "\t" + s_ReceiptNumber + "\t" + Amount(s_LastTotal) + "\t" + Amount(s_GrandTotal);
                default:
                    return s_UnknownCommand;
            }
        }

        private static int Index(string[] f_Data, int f_Pos)
        {
            return (f_Data.Length > f_Pos && int.TryParse(f_Data[f_Pos], out int value)) ? value : -1;
        }

        private static bool TryAmount(string f_Text, out decimal f_Value)
        {
            return decimal.TryParse(f_Text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out f_Value);
        }

        private static string Amount(decimal f_Value)
        {
            return f_Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Lines "devinfo=...", "table=NAME&lt;TAB&gt;capacity[&lt;TAB&gt;column...]" and
        /// "record=NAME&lt;TAB&gt;index&lt;TAB&gt;value...". A table without columns takes the header it is
        /// sent (the logo); capacity 0 lets a table grow.
        /// </summary>
        private static void LoadSettings(string f_File)
        {
            foreach (string line in File.ReadAllLines(f_File, s_Encoding))
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq < 0)
                    continue;
                string[] value = line.Substring(eq + 1).Split('\t');
                switch (line.Substring(0, eq))
                {
                    case "devinfo":
                        s_DeviceInfo = line.Substring(eq + 1);
                        break;
                    case "table":
                        s_Tables[value[0]] = new Table(int.Parse(value[1]), value.Skip(2).ToArray());
                        break;
                    case "record":
                        Table table = s_Tables[value[0]];
                        table.SetHeader(table.Columns);
                        table.Set(int.Parse(value[1]), value.Skip(2).ToArray());
                        break;
                }
            }
        }

        private sealed class Table
        {
            public string[] Columns;
            private readonly bool m_FixedColumns;
            private readonly int m_Capacity;
            private int[] m_Active = new int[0];
            public readonly SortedDictionary<int, string[]> Records = new SortedDictionary<int, string[]>();

            public Table(int f_Capacity, string[] f_Columns)
            {
                m_Capacity = f_Capacity;
                Columns = f_Columns;
                m_FixedColumns = f_Columns.Length > 0;
            }

            public int Count
            {
                get { return m_Capacity > 0 ? m_Capacity : (Records.Count == 0 ? 0 : Records.Keys.Max()); }
            }

            /// <summary>
            /// Selects the columns that GETREC and SETREC carry; a table without its own columns
            /// takes the header as its content and starts empty.
            /// </summary>
            public string SetHeader(string[] f_Names)
            {
                if (!m_FixedColumns)
                {
                    Columns = f_Names;
                    Records.Clear();
                    m_Active = Enumerable.Range(0, f_Names.Length).ToArray();
                    return c_Ok;
                }
                int[] active = f_Names.Select(n => Array.IndexOf(Columns, n)).ToArray();
                if (active.Length == 0 || active.Contains(-1))
                    return s_UnknownRecordAttribute;
                m_Active = active;
                return c_Ok;
            }

            public string Get(int f_Index)
            {
                if (f_Index < 1 || f_Index > Count)
                    return s_RecordIndexOutOfRange;
                Records.TryGetValue(f_Index, out string[] record);
                return c_Ok + "\t" + string.Join("\t", m_Active.Select(c => record == null ? "" : record[c]));
            }

            public string Set(int f_Index, string[] f_Values)
            {
                if (f_Index < 1 || (m_Capacity > 0 && f_Index > m_Capacity))
                    return s_RecordIndexOutOfRange;
                if (f_Values.Length != m_Active.Length)
                    return s_MissingData;
                if (!Records.TryGetValue(f_Index, out string[] record))
                    Records[f_Index] = record = Enumerable.Repeat("", Columns.Length).ToArray();
                for (int i = 0; i < m_Active.Length; i++)
                    record[m_Active[i]] = f_Values[i];
                return c_Ok;
            }

            public string Reset(int f_Start, int f_Count)
            {
                if (f_Start < 1 || f_Count < 1)
                    return s_RecordIndexOutOfRange;
                for (int i = f_Start; i < f_Start + f_Count; i++)
                    Records.Remove(i);
                return c_Ok;
            }
        }

        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int tcgetattr(int fd, IntPtr termios);
        [DllImport("libc")] private static extern void cfmakeraw(IntPtr termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int actions, IntPtr termios);
        [DllImport("libc")] private static extern int symlink(string target, string link);
        [DllImport("libc")] private static extern int unlink(string path);
        [DllImport("libc", EntryPoint = "read")] private static extern IntPtr ReadFd(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
    }
}
