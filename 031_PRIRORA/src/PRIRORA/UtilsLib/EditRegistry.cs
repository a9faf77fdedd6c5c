/*
 * Writes a string value named NoStartPage under HKEY_CLASSES_ROOT\Applications\<process name>,
 * unless ProcessUtil.IsOnAConsole is true. Any registry failure is caught and printed to the
 * console, so callers never see an exception.
 */
using System;
using Microsoft.Win32;


namespace PRIRORA.UtilsLib
{
    public static class EditRegistry
    {
        public static void DisableTaskbarContextOptionsExceptClose(string appProcessName)
        {
            try
            {
                if (!ProcessUtil.IsOnAConsole)
                {
                    // CreateSubKey opens the key if it already exists, so repeated calls just
                    // rewrite the same value.
                    RegistryKey myKey = Registry.ClassesRoot.CreateSubKey(@"Applications\" + appProcessName);
                    if (myKey != null)  // for almost compile time certainty
                    {
                        myKey.SetValue("NoStartPage", "REG_NONE", RegistryValueKind.String);
                        myKey.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to add \"NoStartPage\" subkey to registry for app {0} due to error: {1}", appProcessName, e);
            }
        }
    }
}
