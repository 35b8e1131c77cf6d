/*
 * Manages the launch-at-login and start-minimised settings through RegistryManager. Launch at
 * login is a value in the current user's Run key whose command line adds /startup, and
 * IsStartupLaunched looks for that flag in the process arguments. Start-minimised is a StartMin
 * value under RegKey. Each setting counts as on whenever its value exists, whatever it holds.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Obberen.Util
{
    class StartupManager
    {
        const string run = @"Software\Microsoft\Windows\CurrentVersion\Run";
        const string appName = "Obberen Research Software";

        public static bool IsStartupEnabled()
        {
            return RegistryManager.Read(run, appName) != null;
        }

        public static bool IsStartMinimizedEnabled()
        {
            return RegistryManager.Read(RegistryManager.RegKey, "StartMin") != null;
        }

        public static bool IsStartupLaunched()
        {
            string[] args = Environment.GetCommandLineArgs();
            // GetCommandLineArgs includes the program path as its first element. Every element,
            // including that one, is compared exactly and case-sensitively.
            if (args.Length > 0)
            {
                foreach(string s in args)
                {
                    if(s == "/startup")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static void SetStartup(bool enabled)
        {
            if (enabled)
            {
                // The path is wrapped in quotes so that an install folder containing spaces still
                // parses as a single argument.
                string startCmd = '"' + Application.ExecutablePath + '"' + " /startup";
                RegistryManager.Write(run, appName, startCmd);
            }
            else
            {
                // Deleting when no entry exists throws, because RegistryManager.Delete calls
                // DeleteValue.
                RegistryManager.Delete(run, appName);
            }
        }

        public static void SetStartMinimzed(bool enabled)
        {
            if (enabled)
            {
                // Only the presence of StartMin is checked, so "1" is just a marker.
                RegistryManager.Write(RegistryManager.RegKey, "StartMin", "1");
            }
            else
            {
                RegistryManager.Delete(RegistryManager.RegKey, "StartMin");
            }
        }
    }
}
