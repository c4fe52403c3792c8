using System;
using System.Windows.Forms;

namespace PartnerServer
{
    static class Program
    {
        /// <summary>
        /// Starts one copy of the server. A second start brings the running copy forward and ends.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (ServerInstance instance = new ServerInstance("PartnerServerInstance", "Server casa de marcat Partner 200/600 - versiunea 1.6"))
            {
                if (instance.IsRunning)
                {
                    instance.Activate();
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new PartnerSrv());
            }
        }
    }
}
