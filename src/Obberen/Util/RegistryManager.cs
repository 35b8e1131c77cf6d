using Microsoft.Win32;

namespace Obberen.Util
{
    /// <summary>
    /// All access is under HKEY_CURRENT_USER, so settings are per user and need no admin rights.
    /// </summary>
    class RegistryManager
    {
        internal const string RegKey = @"Software\Obberen";

        /// <summary>
        /// CreateSubKey opens the key or makes it, so a missing key reads as a null value rather
        /// than an error.
        /// </summary>
        public static object Read(string subkey, string name)
        {
            return Registry.CurrentUser.CreateSubKey(subkey).GetValue(name);
        }

        public static object Read(string name)
        {
            return Registry.CurrentUser.CreateSubKey(RegKey).GetValue(name);
        }

        /// <summary>
        /// A missing value is null, which throws when T is a value type.
        /// </summary>
        public static T ReadT<T>(string name)
        {
            return (T)Registry.CurrentUser.CreateSubKey(RegKey).GetValue(name);
        }

        public static void Write(string subkey, string name, object value)
        {
            Registry.CurrentUser.CreateSubKey(subkey).SetValue(name, value);
        }

        public static void Write(string name, object value)
        {
            Registry.CurrentUser.CreateSubKey(RegKey).SetValue(name, value);
        }

        /// <summary>
        /// DeleteValue throws when the value does not exist.
        /// </summary>
        public static void Delete(string subkey, string name)
        {
            Registry.CurrentUser.CreateSubKey(subkey).DeleteValue(name);
        }

        public static void Delete(string name)
        {
            Registry.CurrentUser.CreateSubKey(RegKey).DeleteValue(name);
        }
    }
}
