/*
 * Holds fixed names, file filters and paths used across the program; every path sits under a
 * folder named after Name inside the user's Documents folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Obberen.Util;

namespace Obberen
{
    static class Constants
    {
        internal static class SocialMedia
        {
            public const string Twitter = "https://twitter.com/ExampleVendor";
            public const string YouTube = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID";
            public const string Facebook = "https://www.facebook.com/ExampleVendor";
        }

        public const int SSM_NORMALIZE = 0x1150;
        public const string Name = "Obberen Research Software";
        public const string Extension = ".sshk";
        /// <summary>
        /// Label and pattern are joined by a pipe, the form that FileDialog.Filter expects.
        /// </summary>
        public const string ExtensionFilter = "Obberen Hotkey (.sshk)|*.sshk";
        public const string RegistrySubKey = @"Software\Obberen";
        /// <summary>
        /// The Windows Run key path, whose values start programs at logon.
        /// </summary>
        public const string RegistryStartupSubKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// Static initializers run in declaration order, so each path built from ConfigLocation or
        /// ProfileLocation must stay below them; moved above, Path.Combine would get null and type
        /// initialization would throw.
        /// </summary>
        public static readonly string ConfigLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Constants.Name);
        public static readonly string ProfileLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Constants.Name, "Profiles");
        public static readonly string DefaultProfileLocation = System.IO.Path.Combine(ProfileLocation, "Default.sshk");
        public static readonly string LogLocation = System.IO.Path.Combine(ConfigLocation, "error.log");
        public static readonly string FileHistoryLocation = System.IO.Path.Combine(ConfigLocation, "history");
        public static readonly string CustomSearchFile = System.IO.Path.Combine(ConfigLocation, "custom.search");
    }
}
