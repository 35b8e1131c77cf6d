/*
 * Thin wrappers over values in HKEY_CURRENT_USER. Some overloads take an explicit subkey path and
 * others default to RegKey. Every call opens the key with CreateSubKey, so a read also creates the
 * key if it is missing. The key handle is disposed before each method returns.
 */
using Microsoft.Win32;

namespace Obberen.Util
{
    class RegistryManager
    {
        internal const string RegKey = @"Software\Obberen";

        public static object Read(string subkey, string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(subkey))
            {
                return key.GetValue(name);
            }
        }

        public static object Read(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                return key.GetValue(name);
            }
        }

        /// <summary>
        /// Casts the raw value to T, so T must match the stored registry type: a string value read
        /// as int throws. A missing value comes back as null, and that cast fails when T is a value
        /// type.
        /// </summary>
        public static T ReadT<T>(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                return (T)key.GetValue(name);
            }
        }

        public static void Write(string subkey, string name, object value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(subkey))
            {
                key.SetValue(name, value);
            }
        }

        public static void Write(string name, object value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// DeleteValue throws when name is absent, so this overload and the one below only succeed
        /// for values that exist.
        /// </summary>
        public static void Delete(string subkey, string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(subkey))
            {
                key.DeleteValue(name);
            }
        }

        public static void Delete(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                key.DeleteValue(name);
            }
        }
    }
}
