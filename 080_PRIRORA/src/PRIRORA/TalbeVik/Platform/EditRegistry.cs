/*
 * Writes a registry entry for one application under HKEY_CLASSES_ROOT\Applications\<process name>,
 * on Windows only. Every failure, including running on another platform, is caught and written to
 * the console, so callers never see an exception.
 */
using System;
using Microsoft.Win32;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.TalbeVik.Platform
{
    public static class EditRegistry
    {
        public static void DisableTaskbarContextOptionsExceptClose(string appProcessName)
        {
            try
            {
                if (ProcessUtil.HardwarePlatform == HardwarePlatform.Windows)
                {
                    using RegistryKey key = Registry.ClassesRoot.CreateSubKey($"Applications\\{appProcessName}");
                    if (key != null)
                    {
                        // The key is created if it does not exist yet, and the value named
                        // NoStartPage is stored with the text REG_NONE as string data.
                        key.SetValue("NoStartPage", "REG_NONE", RegistryValueKind.String);
                        key.Close();
                    }
                }
                else
                {
                    throw new NotSupportedException("Making registry changes is only supported on Windows PC.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($@"Failed to add ""NoStartPage"" subkey to registry for app {appProcessName}" +
                                  $" due to error: {ex}");
            }
        }
    }
}
