/*
 * Manages the machine's host name: it checks candidate names, writes a chosen name into three
 * Windows registry locations, and keeps a copy in an XML file under the config directory. The
 * consoleName field caches the name held in that file. LoadConsoleNameFromFile fills the cache,
 * and TryUpdateHostNameFromDefault then prefers the cached name over a MAC-derived name when it
 * replaces the default install name. Registry and file errors are traced and swallowed, never
 * thrown to callers.
 */
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace PRIRORA.NetworkUtils
{
    public class HostNameUtils
    {
        /// <summary>
        /// Full path of the XML file that LoadMemento reads and SaveMemento writes.
        /// </summary>
        private readonly string filePath = System.IO.Path.Combine(SystemFilePaths.ConfigFileDir, "HostName.xml");
        private const string FileName = "HostName.xml";
        /// <summary>
        /// XML-serialized record stored in that file; Name holds the host name last written.
        /// </summary>
        public class Memento : FileSerializableObject<Memento>
        {
            public Memento()
            {
            }
            public string Name { get; set; }
        }
        /// <summary>
        /// Host name treated as not yet configured; TryUpdateHostNameFromDefault replaces it,
        /// comparing without regard to case.
        /// </summary>
        public const string DefaultInstallName = "L500";
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("HostNameUtils", SourceLevels.Information);
        private static readonly System.Text.RegularExpressions.Regex hostNameRegex = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9-]*$");
        public static bool StringIsValidWindowsHostName(string name)
        {
            // Accepts only non-blank names made of letters, digits and hyphens that start with a
            // letter or digit and have at most 15 characters. For example "LIVE-BBCC" passes,
            // while "-AB" and "A_B" fail. The blank check also rejects the empty string, which the
            // regex alone would match.
            return !string.IsNullOrWhiteSpace(name) && hostNameRegex.IsMatch(name) && char.IsLetterOrDigit(name, 0) && name.Length <= 15;
        }
        public void SetHostName(string name)
        {
            // Blank names are ignored, so neither the registry nor the file is touched.
            if (string.IsNullOrWhiteSpace(name)) return;
            StoreHostNameInRegistry(name);
            UpdateConsoleNameFile(name);
        }
        public void LoadConsoleNameFromFile()
        {
            // Cleared first so that a missing, unreadable or invalid file leaves no stale cached
            // name.
            consoleName = null;
            Memento m = LoadMemento();
            if (m != null && StringIsValidWindowsHostName(m.Name))
            {
                consoleName = m.Name;
            }
        }
        /// <summary>
        /// Acts only on a console. If currentHostName is the default install name, a new name is
        /// chosen (the cached file name, else a MAC-derived one), stored in the registry and handed
        /// back through the ref parameter. In every console case the file is then synced with the
        /// resulting name.
        /// </summary>
        public void TryUpdateHostNameFromDefault(ref string currentHostName, string macAddrStr)
        {
            if (!UtilsLib.ProcessUtil.IsOnAConsole) return;

            if (DefaultInstallName.Equals(currentHostName, StringComparison.InvariantCultureIgnoreCase))
            {
                var hostName = GetHostName(macAddrStr);
                if (string.IsNullOrWhiteSpace(hostName))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "TryUpdateHostName: could not create a host name for this machine");
                }
                StoreHostNameInRegistry(hostName);
                currentHostName = hostName;
            }
            UpdateConsoleNameFile(currentHostName);
        }
        private void UpdateConsoleNameFile(string name)
        {
            // Skips the write when the cache already holds this name, so repeated calls with an
            // unchanged name don't rewrite the file.
            if (!Equals(consoleName, name))
            {
                SaveMemento(new Memento { Name = name });
                consoleName = name;
            }
        }
        /// <summary>
        /// Name last loaded from or saved to the file, or null; shared by loading, saving and
        /// GetHostName.
        /// </summary>
        private string consoleName;
        private string GetHostName(string macAddrStr)
        {
            // Without an earlier LoadConsoleNameFromFile or file update, this is null and the
            // MAC-derived name is used.
            return consoleName ?? GetNameFromMacAddr(macAddrStr);
        }
        private string GetNameFromMacAddr(string macAddrStr)
        {
            // Needs more than four characters, and the last four become the suffix, so
            // "001122AABBCC" on a live-family system gives "LIVE-BBCC". Anything shorter returns
            // the fixed "UNKNOWN".
            if (!string.IsNullOrWhiteSpace(macAddrStr) && macAddrStr.Length > 4)
            {
                var prefix = GetNamePrefix();
                var suffix = macAddrStr.Substring(macAddrStr.Length - 4, 4);
                return prefix + suffix;
            }
            trace.TraceEvent(TraceEventType.Error, 0, "GetNameFromMacAddr: No valid MAC address, this normally means that the main LAN hardware is missing or faulty.");
            return "UNKNOWN";
        }
        private string GetNamePrefix()
        {
            // The live family is checked first, so it wins if both flags are set.
            if (Options.Options.IsLiveFamily) return "LIVE-";
            if (Options.Options.IsBroadcastFamily) return "SYST-";
            return "UNKNOWN-";
        }
        private void StoreHostNameInRegistry(string name)
        {
            try
            {
                // Per https://support.microsoft.com/en-us/kb/269950 there are three registry keys to
                // change in order to change a Windows machine name.

                var localMachineRegistryKey = Microsoft.Win32.Registry.LocalMachine;

                // CreateSubKey opens the key and creates it if absent. A null result is traced,
                // and the remaining keys are still written.
                var keyGeneralComputerNameActive =
                    localMachineRegistryKey.CreateSubKey(
                        @"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName");
                if (keyGeneralComputerNameActive != null)
                {
                    keyGeneralComputerNameActive.SetValue("ComputerName", name);
                    keyGeneralComputerNameActive.Close();
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName");
                }

                var keyGeneralComputerName =
                    localMachineRegistryKey.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName");
                if (keyGeneralComputerName != null)
                {
                    keyGeneralComputerName.SetValue("ComputerName", name);
                    keyGeneralComputerName.Close();
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName");
                }

                var keyHostName = localMachineRegistryKey.CreateSubKey(
                        @"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\");
                if (keyHostName != null)
                {
                    keyHostName.SetValue("Hostname", name);
                    keyHostName.SetValue("NV Hostname", name);
                    keyHostName.Close();
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\");
                }

                // Logged once all three attempts are made, including when some subkeys could not
                // be opened.
                trace.TraceEvent(TraceEventType.Information, 0, "The Windows machine name was updated in registry to \"{0}\"", name);
            }
            catch (Exception e)
            {
                // Any exception is traced and not rethrown, so callers get no signal that the name
                // wasn't stored.
                trace.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", e);
            }
        }
        private Memento LoadMemento()
        {
        Memento memento = null; 
            try
            {
                // A missing file yields null without an error, which LoadConsoleNameFromFile
                // treats the same as an invalid name.
                if (System.IO.File.Exists(filePath))
                {
                    memento = FileSerializableObject<Memento>.DeserializeViaXmlSerializer(filePath);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0,
                        string.Format(
                            "LoadMemento: the file path \"{0}\" was not found",
                            filePath));
                }
                return memento;
            }
            catch (Exception e)
            {
                // Deserialization failures also yield null rather than propagating.
                trace.TraceEvent(TraceEventType.Error, 0,
                    "LoadMemento: failed to load from file {0}", e);

                return null;
            }
        }
        private void SaveMemento(Memento memento)
        {
            try
            {
                // Overwrites the whole file; a failure is only traced.
                FileSerializableObject<Memento>.SerializeViaXmlSerializer(memento, filePath);
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "SaveMemento: failed to save {0}", e);
            }
        }
    }
}
