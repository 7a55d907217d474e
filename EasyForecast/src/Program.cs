/*
 * Handles self-update before running the app. A copy running as EasyForecast_new.exe overwrites
 * EasyForecast.exe, starts it and exits. A normal run removes any leftover new file and checks for
 * a newer version. If none is found, it shows the StartUp dialog, runs the main form and saves
 * settings when that form closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace EasyForecast
{
    static class Program
    {
        /// <summary>
        /// Der Haputeinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Second stage of an update: wait two seconds, overwrite the main exe with this copy,
            // start it and return without showing any form.
            if (Application.ExecutablePath.ToLower().IndexOf("easyforecast_new.exe") > -1)
            {
                System.Threading.Thread.Sleep(2000);
                File.Copy(Path.Combine(Application.StartupPath, "EasyForecast_new.exe"), Path.Combine(Application.StartupPath, "EasyForecast.exe"), true);
                Process.Start(Path.Combine(Application.StartupPath, "EasyForecast.exe"));
                return;
            }
            else
            {
                // File.Delete does not throw when the file is absent, so this runs on every normal
                // start.
                File.Delete(Path.Combine(Application.StartupPath, "EasyForecast_new.exe"));
            }
            Functionality func = new Functionality();

            if (func.checkVersion())
            {
                func.UpdateProgram();
                Process.Start(Path.Combine(Application.StartupPath, "EasyForecast_new.exe"));
            }
            else
            {
                Settings glob = null;
                StartUp start = new StartUp(func);

                if (start.ShowDialog() == DialogResult.OK)
                {
                    func = start.func;
                    glob = start.glob;
                    Application.Run(new Form1(glob, func));

                    // Settings are saved only after the main form's message loop ends; if
                    // glob.reboot is set, a fresh instance is started afterwards.
                    func.Save(Path.Combine(Application.StartupPath, "app.settings"), glob, false);

                    if (glob.reboot)
                        Process.Start(Application.ExecutablePath);

                }
            }
        }
    }
}
