/*
 * Stores one adapter's IP configuration in an XML file and reads it back. SaveIpSettings validates
 * an IpSettings value, turns it into a Memento holding either DHCP mode alone or the static
 * address, mask, DNS and gateway, and serializes that. LoadIpSettings deserializes the same file.
 * Both methods build the path from the adapter id, so a save and a load for one id use the same
 * file.
 */
using System.Diagnostics;
using System.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    public class SettingsRestoreUtils
    {
        /// <summary>
        /// A flat record of one adapter's IP setup, with every value held as a string or a bool.
        /// </summary>
        public class Memento : FileSerializableObject<Memento>
        {
            public string Identifier { get; set; }

            public string ConnectionName { get; set; }

            public bool DhcpMode { get; set; }

            public string IpAddress { get; set; }

            public string NetMask { get; set; }

            /// <summary>
            /// All DNS servers are held in one string, copied as is from IpSettings.DnsAddrs.
            /// </summary>
            public string DnsAddresses { get; set; }

            public string GatewayAddress { get; set; }

            /// <summary>
            /// Does not run the parameterless constructor, so IpAddress, NetMask, DnsAddresses,
            /// GatewayAddress and ConnectionName start null, and DhcpMode starts true.
            /// </summary>
            public Memento(string id)
            {
                Identifier = id;
                DhcpMode = true;
            }

            public Memento()
            {
                IpAddress = @"0.0.0.0";
                NetMask = @"0.0.0.0";
                DnsAddresses = @"";
                GatewayAddress = @"0.0.0.0";
                ConnectionName = @"";
            }
        }

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("SettingsRestoreUtils", SourceLevels.Warning);
        
        private readonly NetAdapterId _id;

        private readonly string _connName;

        public SettingsRestoreUtils(NetAdapterId id, string connName)
        {
            _id = id;
            _connName = connName;
        }

        /// <summary>
        /// Returns null both when the file is missing and when reading it fails, so a caller cannot
        /// tell the two apart except through the trace.
        /// </summary>
        public Memento LoadIpSettings()
        {
            Memento ipSettings = null;
            try
            {
                string saveFile = CreateSingleFilePath();
                // restore old setting from file
                if (File.Exists(saveFile))
                {
                    ipSettings = Memento.DeserializeViaXmlSerializer(saveFile);
                }
                else
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "LoadIpSettings: no IP settings file found for {0}", _id); 
                }
            }
            catch (System.Exception exception)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "LoadIpSettings: failed to load settings from file for {0}: {1}", _id, exception);
                ipSettings = null;
            }
            return ipSettings;
        }

        /// <summary>
        /// Returns the memento even if writing the file failed; null means the settings were
        /// rejected and no write was tried.
        /// </summary>
        public Memento SaveIpSettings(IpSettings settings)
        {
            // convert system network interface setting into traffic manager setting
            Memento ipSettings = ConvertSettingToSettingsMemento(settings);
            if (ipSettings != null)
            {
                try
                {
                    string saveFile = CreateSingleFilePath();
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "SaveIpSettings: {0} saving:\"{1}\"", _id, settings);
                    Memento.SerializeViaXmlSerializer(ipSettings, saveFile);
                }
                catch (System.Exception exception)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SaveIpSettings: failed to save {0}: {1}", _id, exception);
                }
            }
            else
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "SaveIpSettings: not saving {0} settings due to invalid IP data", _id); 
            }
            return ipSettings;
        }

        private Memento ConvertSettingToSettingsMemento(IpSettings settings)
        {
            // convert system network interface setting into traffic manager setting
            if (settings.DhcpMode || IpAddressUtils.IsLegalAdapterIpv4Address(settings.UnvalidatedIpAddress) && IpAddressUtils.ValidIpv4String(settings.NetMask))
            {
                var ipSetting = new Memento(_id.ToString())
                                  {
                                      ConnectionName = _connName,
                                      DhcpMode = settings.DhcpMode
                                  };
                // Static fields are copied only for non-DHCP settings, so a DHCP memento keeps
                // null in them. The stored address comes from IpAddr, while the check above read
                // UnvalidatedIpAddress.
                if (!ipSetting.DhcpMode)
                {
                    ipSetting.IpAddress = settings.IpAddr;
                    ipSetting.NetMask = settings.NetMask;
                    ipSetting.DnsAddresses = settings.DnsAddrs;
                    ipSetting.GatewayAddress = settings.Gateway;
                }
                return ipSetting;
            }
            return null;
        }

        private string CreateSingleFilePath()
        {
            // One file per adapter, named from _id's string form: an id that prints as A gives
            // AdapterIpSettings_A.xml inside SystemFilePaths.ConfigFileDir.
            return Path.Combine(SystemFilePaths.ConfigFileDir, "AdapterIpSettings_" + _id + ".xml");
        }
    }
}
