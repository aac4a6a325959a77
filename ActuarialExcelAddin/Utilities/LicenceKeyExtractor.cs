using Microsoft.Win32;
using System.Security.Principal;

namespace Utilities
{
    /// <summary>
    /// Reads and writes the product's values in the registry: hive 0 is the current user (the data folder),
    /// hive 1 the local machine (the licence key, hence the administrator rights to register).
    /// </summary>
    public static class LicenceKeyExtractor
    {
        const string PRODUCTKEY = @"Software\ActuarialExcelAddin";

        private static RegistryKey Hive(int hive)
        {
            // Any value other than 0 selects the local machine.
            return hive == 0 ? Registry.CurrentUser : Registry.LocalMachine;
        }

        public static object GetRegistryValue(int hive, string name)
        {
            using (RegistryKey key = Hive(hive).OpenSubKey(PRODUCTKEY))
            {
                // A missing key and a missing value both give an empty string, never null.
                return key?.GetValue(name) ?? "";
            }
        }

        public static void SetRegistryValue(int hive, string name, object value)
        {
            // Opens the key for writing, creating it when absent.
            using (RegistryKey key = Hive(hive).CreateSubKey(PRODUCTKEY))
            {
                key.SetValue(name, value);
            }
        }

        public static bool hasAdminRights()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
