/*
 * Handles the WPF application's startup and shutdown. When another instance holds the lock, it
 * asks that instance's windows to restore themselves and then exits. Otherwise it writes registry
 * defaults on first run, creates the config and profile folders, copies in a sample profile, and
 * starts crash logging only after those folders exist. Exceptions from both the AppDomain and the
 * dispatcher go through one handler, which logs the error, shows its message, opens the config
 * folder and exits with code 1.
 */
using Microsoft.Win32;
using MoreLinq;
using Obberen;
using Obberen.Util;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace TelnoVel
{
    public partial class App : Application
    {
        public static System.Windows.Forms.NotifyIcon TrayIcon { get; set; }
        public static event EventHandler HotKeyStateChanged;
        /// <summary>
        /// Raises the event with null sender and args; the null check skips raising when nothing is
        /// subscribed.
        /// </summary>
        internal static void OnHotKeyStateChanged() {
            if (HotKeyStateChanged != null)
                HotKeyStateChanged(null, null);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            //Single Instance Application implementation
            if (!InstanceControl.Lock()) {
                // Sends SSM_NORMALIZE to every window whose title contains "Obberen", then beeps
                // and exits with -1 before any setup runs.
                var hWnds = User32.Functions.GetWindowContainsTitle("Obberen");
                foreach (var hWnd in hWnds) {
                    User32.SendMessage(hWnd, Constants.SSM_NORMALIZE, 0, 0);
                }
                System.Media.SystemSounds.Beep.Play();
                System.Environment.Exit(-1);
            }

            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            //Check for first run
            try
            {
                // A missing value for either key counts as first run; throwing sends it into the
                // same catch that handles a failing Read, so both cases write the defaults.
                if ((RegistryManager.Read("LastSaved") == null) || (RegistryManager.Read("AutoCopy") == null))
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                StartupManager.SetStartup(true);
                RegistryManager.Write("AutoCopy", "1");
                RegistryManager.Write("LastSaved", Constants.DefaultProfileLocation);
            }


            //Initialize Config Files
            if (!Directory.Exists(Constants.ConfigLocation))
            {
                Directory.CreateDirectory(Constants.ConfigLocation);
            }
            if (!Directory.Exists(Constants.ProfileLocation))
            {
                Directory.CreateDirectory(Constants.ProfileLocation);
            }
            // The copy runs only when no default profile exists, so an existing profile is not
            // overwritten.
            if (!File.Exists(Constants.DefaultProfileLocation))
            {
                //create sample profile
                File.Copy(System.Windows.Forms.Application.StartupPath + @"\Default.sshk", Constants.DefaultProfileLocation);
            }

            //Initiate error logging system, once its folder exists
            CrashLog.Init();

            base.OnStartup(e);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            handleUnhandledException((Exception)e.ExceptionObject);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            CrashLog.Close();
            base.OnExit(e);
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            handleUnhandledException(e.Exception);
            // Marking it handled keeps WPF from treating it as fatal, but the handler already ends
            // the process.
            e.Handled = true;
        }

        private void handleUnhandledException(Exception ex)
        {
            CrashLog.WriteLog(ex);
            MessageBox.Show(String.Format("UNHANDLED EXCEPTION CAUGHT!\nMESSAGE: {0}\nPlease contact support with the error log located in:\n" + Constants.LogLocation, ex.Message), "UNHANDLED EXCEPTION", MessageBoxButton.OK, MessageBoxImage.Error);
            Process.Start(Constants.ConfigLocation);
            System.Environment.Exit(1);
        }
    }
}
