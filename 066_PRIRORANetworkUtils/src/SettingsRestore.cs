/*
 * Restores an adapter's saved IPv4 configuration and keeps the saved copy up to date. TryRestore
 * must run first: it creates the SettingsRestoreUtils store for the adapter, snapshots the current
 * settings and subscribes to IpSettingsChanged. If the adapter is usable, IP-enabled and
 * connected, it then applies the saved memento, or saves the current settings when none exists. A
 * restore either switches between DHCP and static mode or, when both sides are static, pushes any
 * differing address, gateway or DNS list. Afterwards each change event saves the new settings only
 * if the hardware is enabled and connected, they differ from the memento and their addresses pass
 * the checks.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    ///     Settings restore class.
    /// </summary>
    public class SettingsRestore
    {
        /// <summary>
        ///     The amount of time in seconds to wait for an adapter to acquire an IP address.
        /// </summary>
        public const double AdapterRestoreWaitTimeSecs = 50.0;

        AdapterConfig adapterConfig;
        SettingsRestoreUtils adapterSettingsUtils;
        readonly object syncRoot = new object();
        /// <summary>
        /// Snapshot taken in TryRestore; the restore compares against it, and change events do not
        /// refresh it.
        /// </summary>
        IpSettings currentSettings;
        /// <summary>
        /// Last memento loaded or saved; while it is null, SettingsChangedFromSaved treats any new
        /// settings as changed.
        /// </summary>
        SettingsRestoreUtils.Memento saved;
        const string apipaPrefix = "169.254.";

        /// <summary>
        ///     The default constructor.
        /// </summary>
        public SettingsRestore()
        {
        }

        /// <summary>
        ///     Tries to restore the adapter's settings.
        /// </summary>
        /// <param name="ac">the adapter whose settings we wish to restore.</param>
        public void TryRestore(AdapterConfig ac)
        {
            // Replaced on every call, so the store always uses the Id and connection name of the
            // latest adapter passed in.
            adapterSettingsUtils = new SettingsRestoreUtils(ac.Id, ac.ConnectionName);

            lock (syncRoot)
            {
                RestoreAttempted = true;
                adapterConfig = ac;
                currentSettings = adapterConfig.CurrentIpSettings;
                // Subscribed before the restore, so any change event raised after this point is
                // handled; each further TryRestore call adds another subscription.
                adapterConfig.IpSettingsChanged += OnIpSettingsChanged;

                TryRestoreAdapterSettings();
            }
        }

        /// <summary>
        ///     Indicates whether a restore was attempted.
        /// </summary>
        public bool RestoreAttempted { get; private set; }

        /// <summary>
        ///     Indicates whether any settings were successfully restored.
        /// </summary>
        public bool SettingsWereRestored { get; private set; }

        static readonly SeverityTraceSource trace = new SeverityTraceSource("SettingsRestore",
                                                                             SourceLevels.Warning);

        void TryRestoreAdapterSettings()
        {
            //
            // don't restore settings for IP-disabled, disconnected, or unusable adapters
            //
            if (adapterConfig.AvailableForUse && adapterConfig.IpEnabled && adapterConfig.MediaConnected)
            {
                saved = adapterSettingsUtils.LoadIpSettings();

                if (saved != null)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "TryRestoreAdapterSettings called for {0}",
                                     adapterConfig.Id);
                    // The mismatch is only traced as a warning; the saved settings are still
                    // applied under the new name.
                    if (!Equals(saved.ConnectionName, adapterConfig.ConnectionName))
                    {
                        trace.TraceEvent(TraceEventType.Warning, 0,
                                         "TryRestoreAdapterSettings: the connection name for adapter \"{0}\" has changed since last settings save",
                                         adapterConfig.Id);
                    }

                    RestoreSettings(saved);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                                     "TryRestoreAdapterSettings: no saved settings for {0}", adapterConfig.Id);
                    // The current settings become the stored baseline, but saved is not assigned,
                    // so it stays null and the first change event counts as a change.
                    adapterSettingsUtils.SaveIpSettings(adapterConfig.CurrentIpSettings);
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                                 "TryRestoreAdapterSettings: not attempting restore for adapter \"{0}\" due to not having IP enabled",
                                 adapterConfig.Id);
            }
        }

        void RestoreSettings(SettingsRestoreUtils.Memento memento)
        {
            // A mode mismatch is handled on its own: once the mode is switched, the gateway and
            // DNS are not compared in this pass.
            if (currentSettings.DhcpMode != memento.DhcpMode)
            {
                RestoreDhcpFixedMode(memento);
                return;
            }

            // Fields are compared only when the modes match and StaticMode() holds; otherwise
            // nothing else is restored.
            if (currentSettings.StaticMode())
            {
                CheckForIpAddressChange(memento);
                CheckForGatewayChange(memento);
                CheckForDnsChange(memento);
            }
        }

        void RestoreDhcpFixedMode(SettingsRestoreUtils.Memento memento)
        {
            if (memento.DhcpMode)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "RestoreDhcpFixedMode setting DHCP for {0}",
                                 adapterConfig.Id);
                adapterConfig.SetDhcpMode();
                SettingsWereRestored = true;
            }
            else
            {
                trace.TraceEvent(TraceEventType.Warning, 0,
                                 "RestoreDhcpFixedMode setting static IP for {0} with \"{1} {2}\"",
                                 adapterConfig.Id, memento.IpAddress, memento.NetMask);

                // Switching to static needs a legal address and a valid mask; if either fails, the
                // mode is left as it is and SettingsWereRestored stays false, though the warning
                // above has already been traced.
                if (IpAddressUtils.IsLegalAdapterIpv4Address(memento.IpAddress) &&
                    IpAddressUtils.ValidIpv4String(memento.NetMask))
                {
                    adapterConfig.SetFixedMode(memento.IpAddress, memento.NetMask);
                    SettingsWereRestored = true;
                }
            }
        }

        void CheckForIpAddressChange(SettingsRestoreUtils.Memento memento)
        {
            // is the IP address different?
            if (!Equals(currentSettings.UnvalidatedIpAddress, memento.IpAddress))
            {
                if (IpAddressUtils.IsLegalAdapterIpv4Address(memento.IpAddress) &&
                    IpAddressUtils.ValidIpv4String(memento.NetMask))
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "CheckForIpAddressChange updating static IP for {0} with \"{1} {2}\"",
                                     adapterConfig.Id, memento.IpAddress, memento.NetMask);
                    adapterConfig.SetFixedMode(memento.IpAddress, memento.NetMask);
                    SettingsWereRestored = true;
                }
            }
        }

        void CheckForGatewayChange(SettingsRestoreUtils.Memento memento)
        {
            // check for a gateway change
            if (!Equals(memento.GatewayAddress, currentSettings.Gateway) &&
                !string.IsNullOrWhiteSpace(memento.GatewayAddress))
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "CheckForGatewayChange setting {0} GW {1}",
                                 adapterConfig.Id, memento.GatewayAddress);
                if (memento.GatewayAddress.Equals(IPAddress.Any.ToString()))
                    adapterConfig.ClearGateway();
                else
                    adapterConfig.SetFixedGateway(memento.GatewayAddress);
                SettingsWereRestored = true;
            }
        }

        void CheckForDnsChange(SettingsRestoreUtils.Memento memento)
        {
            // check for a DNS change
            if (!Equals(memento.DnsAddresses, currentSettings.DnsAddrs) && !string.IsNullOrWhiteSpace(memento.DnsAddresses))
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "CheckForDnsChange setting {0} DNS {1}",
                                 adapterConfig.Id, memento.DnsAddresses.AsString(false, true, " "));
                adapterConfig.SetFixedDns(memento.DnsAddresses.Split(' '));
                SettingsWereRestored = true;
            }
        }

        /// <summary>
        /// Runs under the same lock as TryRestore, so a save cannot interleave with a restore
        /// running on another thread.
        /// </summary>
        void OnIpSettingsChanged(object sender, IpSettingsChangeEventArgs e)
        {
            lock (syncRoot)
            {
                if (SaveIpSettingsNeeded(e))
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "OnIpSettingsChanged: saving new IP settings {0}",
                                     e.NewIpSettings);
                    // Keeping the returned memento makes it the baseline for the next
                    // SettingsChangedFromSaved comparison.
                    saved = adapterSettingsUtils.SaveIpSettings(e.NewIpSettings);
                }
            }
        }

        bool SaveIpSettingsNeeded(IpSettingsChangeEventArgs e)
        {
            // we're in a lock anyway, don't bother double checking.
            HwSettings hwSettings = adapterConfig.CurrentHwSettings;
            trace.TraceEvent(TraceEventType.Information, 0,
                "SaveIpSettingsNeeded called: hw settings {0}\n IP settings {1}", hwSettings, e.NewIpSettings);
            // The checks stop at the first false in this order, so while the hardware is disabled
            // or the media is disconnected, nothing is compared or saved.
            return (hwSettings.Enabled && hwSettings.BoolMediaConnectionStatus &&
                    SettingsChangedFromSaved(e.NewIpSettings) && ValidIpAddressInformation(e.NewIpSettings));
        }

        /// <summary>
        /// A null memento always counts as changed. When both sides use DHCP, the settings count as
        /// unchanged whatever their addresses, and any switch of mode counts as changed.
        /// </summary>
        bool SettingsChangedFromSaved(IpSettings settings)
        {
            var settingChanged = false;
            if (saved != null)
            {
                if (settings.DhcpMode)
                {
                    settingChanged = !saved.DhcpMode;
                }
                else if (saved.DhcpMode)
                {
                    settingChanged = true;
                }
                else
                {
                    // Static against static compares all four strings exactly, so a reordered DNS
                    // list or a changed gateway alone is enough to trigger a save.
                    settingChanged = settings.IpAddr != saved.IpAddress ||
                                     settings.NetMask != saved.NetMask ||
                                     settings.DnsAddrs != saved.DnsAddresses ||
                                     settings.Gateway != saved.GatewayAddress;
                }
            }
            else
            {
                settingChanged = true;
            }

            trace.TraceEvent(TraceEventType.Information, 0, "SettingsChangedFromSaved returns {0}",
                             settingChanged);
            return settingChanged;
        }

        bool ValidIpAddressInformation(IpSettings settings)
        {
            // Only static settings are checked; DHCP settings always pass, because a restore
            // applies only the DHCP flag and not their addresses.
            if (settings.StaticMode())
            {
                if (settings.HasAutomaticPrivateIpAddr || settings.HasMultipleIpAddresses)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                                     "ValidIpAddressInformation not saving data for {0} as APIPA or multiple address was detected.",
                                     adapterConfig.Id);
                    return false;
                }

                if (settings.IpAddr.StartsWith(apipaPrefix))
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                                     "ValidIpAddressInformation not saving data for {0} as APIPA address was detected.",
                                     adapterConfig.Id);
                    return false;
                }

                // The final check decides the result: a static address that
                // IsLegalAdapterIpv4Address rejects is traced and not saved.
                bool result = IpAddressUtils.IsLegalAdapterIpv4Address(settings.IpAddr);
                if (!result)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                                     "ValidIpAddressInformation not saving data for {0} as invalid address {1} was detected.",
                                     adapterConfig.Id, settings.IpAddr);
                }

                return result;
            }
            // not looking at static IP address/gateway/DNS addrs
            return true;
        }
    }
}
