using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

using Microsoft.Win32;

using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Helper class that keeps the host name of the workstation up to date.
    /// the implementation is Windows specific
    /// </summary>
    public class HostNameUtils : Singleton<HostNameUtils>
    {
        /// <summary>
        /// Factory default host name; it is compared ignoring case when deciding whether to rename.
        /// </summary>
        public const string DefaultInstallName = "L500";
        public class Memento : FileSerializableObject<Memento>
        {
            public string Name { get; set; }
        }
        private const string MementoFileName = "HostName.xml";
        /// <summary>
        /// Traces at Information level and above, so the Verbose message for a missing file is not
        /// emitted by default.
        /// </summary>
        private static readonly SeverityTraceSource NetworkFeedback = new SeverityTraceSource("HostNameUtils", SourceLevels.Information);
        /// <summary>
        /// Allows the empty string, so the emptiness and length checks in
        /// StringIsValidWindowsHostName are still needed.
        /// </summary>
        private static readonly Regex HostNameMatcher = new Regex("^[a-zA-Z0-9-]*$");

        private string currentName;
        private readonly string mementoFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, MementoFileName);

        public HostNameUtils()
        {
        }

        /// <summary>
        /// This function is to update the registry with the new name
        /// and to store the name in the HostName.xml so that it can be loaded next time when the workstation first boots up
        /// </summary>
        /// <param name="newName">the new name to assign to the host PC</param>
        ///<returns>returns true if running on a console and the name was valid and stored, else returns false</returns>
        public bool SetNewMachineName(string newName)
        {
            // Off a console this returns false without touching the registry or the settings file.
            if (!UtilsLib.ProcessUtil.IsOnAConsole)
            {
                NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                    "Cannot set the console name unless on an embedded Windows OS");
                return false;
            }
            bool ok = false;
            // The default name is still accepted here after the warning; only the character and
            // length rules reject a name.
            if (newName.Equals(DefaultInstallName))
                NetworkFeedback.TraceEvent(TraceEventType.Warning, 0, 
                    "SetNewMachineName called with default install name \"{0}\"", DefaultInstallName);
            // The registry and the settings file are only touched once the name passes the host
            // name rules.
            if (StringIsValidWindowsHostName(newName))
            {
                StoreHostNameInRegistry(newName);
                SaveNameIfChanged(newName);
                ok = true;
            }
            else
                NetworkFeedback.TraceEvent(TraceEventType.Error, 0, 
                    "SetNewMachineName: name \"{0}\" contains invalid characters", newName);
            return ok;
        }
        /// <summary>
        /// Run code to check that the host name is correct when first boot up.
        /// pre-condition: must only run once
        /// </summary>
        public void CheckForCorrectHostName()
        {
            // The file is read before subscribing, so the first availability event can reuse a
            // stored name instead of building one from the address.
            LoadConsoleNameFromFile();
            var lan = NetworkAdapters.Instance.GetAdapterConfig(NetAdapterId.Lan);
            if (lan != null)
                lan.AvailabilityChanged += OnLanAvailabilityChanged;
            else
                NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                    "CheckForCorrectHostName: no Connectivity LAN adapter found!");
        }

        /// <summary>
        /// open the HostName.xml and retrieve the machine name  
        /// </summary>
        public void LoadConsoleNameFromFile()
        {
            // Clears the cache first so a missing or unreadable file never leaves an earlier name
            // in place.
            currentName = null;
            var memento = LoadMemento();
            // A stored name that fails the host name rules is ignored, leaving the cache null so a
            // fresh name is built from the address.
            if (memento != null && StringIsValidWindowsHostName(memento.Name))
                currentName = memento.Name;
        }

        /// <summary>
        /// check if using a default host name: remake its name, update the machine name
        /// </summary>
        public void TryUpdateHostNameFromDefault(string macAddressStr)
        {
            if (!UtilsLib.ProcessUtil.IsOnAConsole)
                return;
            var machineName = UtilsLib.ProcessUtil.MachineName;
            // Only a machine still carrying the factory default name, in any letter case, is
            // renamed; any other name is kept and only recorded in the settings file.
            if (DefaultInstallName.Equals(machineName, StringComparison.InvariantCultureIgnoreCase))
            {
                var newMachineName = GetNewHostName(macAddressStr);

                if (String.IsNullOrWhiteSpace(newMachineName))
                    NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                        "TryUpdateHostName: could not create a host name for this machine");

                StoreHostNameInRegistry(newMachineName);
                machineName = newMachineName;
            }
            // Runs for both branches, so the settings file always ends up holding the name the
            // machine now has or will have after reboot.
            SaveNameIfChanged(machineName);
        }

        private void OnLanAvailabilityChanged(object sender, AdapterAvailabilityEventArgs e)
        {
            // Only the transition to available is acted on, since the hardware address is needed
            // to build a name.
            if (!e.AdapterAvailable) 
                return;
            var lan = NetworkAdapters.Instance.GetAdapterConfig(NetAdapterId.Lan);
            TryUpdateHostNameFromDefault(lan.MacAddress);
        }


        private void SaveNameIfChanged(string name)
        {
            // Writes the file only when the name differs from the cached one, so repeated
            // availability events with the same name cause no disk writes.
            if (!Equals(currentName, name))
            {
                SaveMemento(new Memento() { Name = name });
                // The cache is updated even if the save failed, because SaveMemento catches and
                // logs its own exceptions.
                currentName = name;
            }
        }
        private string GetNewHostName(string macAddress)
        {
            // A name already loaded from the settings file takes priority, so a machine reset to
            // the default name gets its earlier name back rather than a new one built from the
            // hardware address.
            return currentName ?? GetNameFromMacAddr(macAddress);
        }
        //creates a new host name for this workstation
        private string GetNameFromMacAddr(string macAddress)
        {
            // An address of four characters or fewer is treated as missing, so the name falls back
            // to "UNKNOWN".
            if (!string.IsNullOrWhiteSpace(macAddress) && macAddress.Length > 4)
                return GetConsoleNamePrefix() + macAddress.Substring(macAddress.Length - 4, 4);

            NetworkFeedback.TraceEvent(TraceEventType.Error, 0, 
                "GetNameFromMacAddr: No valid MAC address, this normally means that the main LAN hardware is missing or faulty.");
            return "UNKNOWN";
        }

        private string GetConsoleNamePrefix()
        {
            // Live is tested before broadcast, so a product reporting both families gets "LIVE-".
            if (Options.Options.IsLiveFamily)
                return "LIVE-";
            if (Options.Options.IsBroadcastFamily)
                return "SYST-";
            NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                "GetConsoleNamePrefix: Cannot determine the product type!");
            return "UNKNOWN-";
        }

        private void StoreHostNameInRegistry(string name)
        {
            try
            {
                // The active name, the name used after reboot and both Tcpip host name values are
                // each written on their own, so one missing key is logged without stopping the
                // others.
                var localMachine = Registry.LocalMachine;

                // open registry location containing host name (if this exists the host name is stored here when active
                var systemLdmSubKey = localMachine.CreateSubKey(
                    @"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName");

                if (systemLdmSubKey != null)
                {
                    // change the current hostname so windows can see it
                    systemLdmSubKey.SetValue("ComputerName", name);
                    systemLdmSubKey.Close();
                }
                else
                    NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                        "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName");

                // open registry location containing host name (if this exists the host name is stored here on reboot)
                var systemSubKey = localMachine.CreateSubKey(
                    @"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName");

                if (systemSubKey != null)
                {
                    // change the hostname used after reboot
                    systemSubKey.SetValue("ComputerName", name);
                    systemSubKey.Close();
                }
                else
                    NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                        "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName");

                // now we also need to update the hostname in the Tcpip parameters
                var tcpSubKey = localMachine.CreateSubKey(
                    @"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\");

                if (tcpSubKey != null)
                {
                    tcpSubKey.SetValue("Hostname", name);
                    tcpSubKey.SetValue("NV Hostname", name);
                    tcpSubKey.Close();
                }
                else
                    NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                        "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\");

                NetworkFeedback.TraceEvent(TraceEventType.Information, 0,
                    @"The Windows machine name was updated in registry to ""{0}""", name);
            }
            catch (Exception ex)
            {
                // Any registry failure, such as missing rights, is logged and swallowed, so
                // callers cannot tell that the name was not written.
                NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                    "Unhandled exception: {0}", ex);
            }
        }

        private HostNameUtils.Memento LoadMemento()
        {
            try
            {
                Memento memento = null;
                // A missing file is normal on first boot and is only traced at Verbose level;
                // callers get null.
                if (File.Exists(mementoFilePath))
                    memento = FileSerializableObject<Memento>.DeserializeViaXmlSerializer(mementoFilePath);
                else
                    NetworkFeedback.TraceEvent(TraceEventType.Verbose, 0,
                        @"LoadMemento: the file path """ + mementoFilePath + @""" was not found");
                return memento;
            }
            catch (Exception ex)
            {
                NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                    "LoadMemento: failed to load from file {0}", ex);
                // A corrupt file also yields null, so it is handled the same way as a missing one.
                return null;
            }
        }

        private void SaveMemento(Memento memento)
        {
            try
            {
                FileSerializableObject<Memento>.SerializeViaXmlSerializer(memento, mementoFilePath);
            }
            catch (Exception ex)
            {
                NetworkFeedback.TraceEvent(TraceEventType.Error, 0,
                    "SaveMemento: failed to save {0}", ex);
            }
        }

        public static bool StringIsValidWindowsHostName(string name)
        {
            // Here are the conditions for host names
            // * Not NullOrWhiteSpace
            // * Only letters, digits and '-'
            // * Must start with a letter or digit
            // * Cannot be more than 15 chars long!

            return !string.IsNullOrWhiteSpace(name) && HostNameMatcher.IsMatch(name) &&
                   char.IsLetterOrDigit(name, 0) && (name.Length <= 15);
        }       
    }
}
