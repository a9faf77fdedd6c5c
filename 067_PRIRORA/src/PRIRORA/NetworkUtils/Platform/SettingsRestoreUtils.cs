/*
 * Saves one adapter's IP settings as a Memento in an XML file in the configuration directory and
 * loads them back, with the adapter id in the file name. SaveIpSettings validates the settings
 * through CreateMemento before writing. LoadIpSettings returns null whenever no usable file can be
 * read.
 */
using System;
using System.IO;

using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    public class SettingsRestoreUtils
    {
        private readonly NetAdapterId adId;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SettingsRestoreUtils", System.Diagnostics.SourceLevels.Warning);
        private readonly string connectionName;

        public SettingsRestoreUtils(NetAdapterId id, string connName)
        {
            this.adId = id;
            connectionName = connName;
        }

        public SettingsRestoreUtils.Memento LoadIpSettings()
        {
            SettingsRestoreUtils.Memento memento = null;

            try
            {
                string path = GetSettingsFilePath();
                // A missing file and any read or deserialize failure both give null, so callers
                // can tell them apart only through the trace.
                if (File.Exists(path))
                    memento = FileSerializableObject<SettingsRestoreUtils.Memento>.DeserializeViaXmlSerializer(path);
                else
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "LoadIpSettings: no IP settings file found for {0}", this.adId);
            }
            catch (Exception e)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "LoadIpSettings: failed to load settings from file for {0}: {1}", this.adId, e);
                memento = null;
            }
            return memento;
        }

        public SettingsRestoreUtils.Memento SaveIpSettings(IpSettings settings)
        {
            SettingsRestoreUtils.Memento memento = CreateMemento(settings);
            // The memento is returned even when writing the file fails; null comes back only when
            // CreateMemento rejected the settings.
            if (memento != null)
            {
                try
                {
                    string path = GetSettingsFilePath();
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "SaveIpSettings: {0} saving:\"{1}\"", this.adId, settings);
                    FileSerializableObject<SettingsRestoreUtils.Memento>.SerializeViaXmlSerializer(memento, path);
                }
                catch (Exception e)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SaveIpSettings: failed to save {0}: {1}", this.adId, e);
                }
            }
            else
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "SaveIpSettings: not saving {0} settings due to invalid IP data", this.adId);
            }

            return memento;
        }

        private SettingsRestoreUtils.Memento CreateMemento(IpSettings settings)
        {
            
            // DHCP settings are always accepted; static ones need a legal adapter IPv4 address and
            // a valid mask string. The check reads UnvalidatedIpAddress, while the stored address
            // comes from IpAddr.
            if (settings.DhcpMode || (IpAddressUtils.IsLegalAdapterIpv4Address(settings.UnvalidatedIpAddress) && IpAddressUtils.ValidIpv4String(settings.NetMask)))
            {
                Memento memento = new Memento(this.adId.ToString())
                {
                    ConnectionName = this.connectionName,
                    DhcpMode = settings.DhcpMode
                };

                // A DHCP memento stores only the id, connection name and flag; because the id
                // constructor does not chain to the parameterless one, its address fields stay
                // null.
                if (!memento.DhcpMode)
                {
                    memento.IpAddress = settings.IpAddr;
                    memento.NetMask = settings.NetMask;
                    memento.DnsAddresses = settings.DnsAddrs;
                    memento.GatewayAddress = settings.Gateway;
                }
                return memento;
            }

            return null;
        }

        private string GetSettingsFilePath()
        {
            // For an id that prints as A1, the file is AdapterIpSettings_A1.xml in
            // SystemFilePaths.ConfigFileDir, giving one file per adapter.
            return System.IO.Path.Combine(SystemFilePaths.ConfigFileDir, $"AdapterIpSettings_{this.adId}.xml");
        }

        public class Memento : FileSerializableObject<SettingsRestoreUtils.Memento>
        {
            public Memento(string id)
            {
                this.Identifier = id;
                this.DhcpMode = true;
            }

            /// <summary>
            /// Used for deserialization, which then replaces these defaults with values from the
            /// file; DhcpMode starts false here, unlike in the id constructor.
            /// </summary>
            public Memento()
            {
                this.IpAddress = "0.0.0.0";
                this.NetMask = "0.0.0.0";
                this.DnsAddresses = "";
                this.GatewayAddress = "0.0.0.0";
                this.ConnectionName = "";
            }

            public string Identifier { get; set; }
            public string ConnectionName { get; set; }
            public bool DhcpMode { get; set; }
            public string IpAddress { get; set; }
            public string NetMask { get; set; }
            public string DnsAddresses { get; set; }
            public string GatewayAddress { get; set; }
        }
    }
}
