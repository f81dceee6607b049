/*
 * Opens the updater window from the command line: app name, version number and process name, then
 * an optional fourth argument read with Convert.ToBoolean into UpdateByWebClient, which is false
 * when that argument is missing.
 */
using System;
using System.Windows.Forms;

namespace MELVITIA.Update
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FrmMain frm = new FrmMain();
            // Fewer than three arguments throw IndexOutOfRangeException here.
            frm.AppName = args[0];
            frm.VersionNo = args[1];
            frm.ProcessName = args[2];
            if (args.Length < 4)
            {
                frm.UpdateByWebClient = false;
            }
            else
            {
              if (Convert.IsDBNull(args[3]))
                frm.UpdateByWebClient = false;
              else
                frm.UpdateByWebClient = Convert.ToBoolean(args[3]);
            }
            Application.Run(frm);
        }
    }
}
