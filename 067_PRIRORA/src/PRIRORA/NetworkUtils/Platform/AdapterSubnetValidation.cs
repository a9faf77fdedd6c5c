/*
 * Detects whether this adapter's current IPv4 address falls in the same subnet as any recorded
 * priority adapter, and writes the result onto the adapter configuration. Priority adapters report
 * their settings through PriorityAdapterIpSettingsChanged, which records them by id. Changes to
 * this adapter arrive through the IpSettingsChanged event. Both paths take the same lock and rerun
 * UpdateClashStatus, which filters each pair with ShouldCheckForClash, compares networks with
 * IsSameSubnet and stops at the first clash. The clash flag and its change event live on the
 * AdapterConfig; this class only reads and sets them through it.
 */
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    public class AdapterSubnetValidation
    {
        /// <summary>
        /// Static, so every instance shares this one trace source.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AdapterSubnetValidation", SourceLevels.Information);
        private readonly AdapterConfig adapterConfig;
        private readonly object syncLock = new object();
        /// <summary>
        /// Latest settings reported for each priority adapter, one entry per id; it is only read or
        /// written while syncLock is held.
        /// </summary>
        private readonly Dictionary<NetAdapterId, IpSettings> priorityAdapterSettings = new Dictionary<NetAdapterId, IpSettings>();

        public AdapterSubnetValidation(AdapterConfig adapterConfig)
        {
            this.adapterConfig = adapterConfig;
            // Subscribing here means a change on this adapter is checked again against the
            // priority adapters already recorded.
            this.adapterConfig.IpSettingsChanged += OnIpSettingsChanged;
        }

        /// <summary>
        /// Forwards subscriptions straight to the AdapterConfig, so handlers are raised by that
        /// object rather than by this class.
        /// </summary>
        public event EventHandler IpSubnetIsClashingChange
        {
            add
            {
                adapterConfig.IpSubnetIsClashingChange += value;
            }
            remove
            {
                adapterConfig.IpSubnetIsClashingChange -= value;
            }
        }

        public NetAdapterId Id => adapterConfig.Id;

        public bool IpSubnetIsClashing => adapterConfig.IpSubnetIsClashing;

        public void PriorityAdapterIpSettingsChanged(NetAdapterId id, IpSettings ipSettings)
        {
            lock (syncLock)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("PriorityAdapterIpSettingsChanged changed for {0} to {1}",
                    id, ipSettings.IpAddr));
                // A later report for the same id replaces the earlier one instead of adding a
                // second entry.
                priorityAdapterSettings[id] = ipSettings;
                UpdateClashStatus();
            }
        }

        /// <summary>
        /// Combines and sets the IP subnet clash status on the network adapter configuration object (could be null).
        /// </summary>
        private void SetClashStatus(bool isClashing, NetAdapterId? clashingAdapterId, string clashingAddress)
        {
            string reason = "";
            // The reason stays empty when the status is being cleared or no adapter id is
            // supplied.
            if (isClashing && clashingAdapterId.HasValue)
            {
                reason = Id.ToDescription() + " IP settings clash with " + clashingAdapterId.Value.ToDescription();
            }

            adapterConfig.SetSubnetClashStatus(isClashing, reason);
        }

        /// <summary>
        /// Event handler for settings changed on adapter(s) of interest.
        /// </summary>
        private void OnIpSettingsChanged(object sender, IpSettingsChangeEventArgs e)
        {
            lock (syncLock)
            {
                UpdateClashStatus();
            }
        }

        private void UpdateClashStatus()
        {
            try
            {
                IpSettings current = adapterConfig.CurrentIpSettings;
                trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("UpdateClashStatus called for {0} with address {1}",
                    Id, current.IpAddr));

                // An unassigned or loopback address skips the check entirely and leaves whatever
                // clash status was set before.
                if (current.IpAddr.Equals("0.0.0.0") || current.IpAddr.Equals(IPAddress.Loopback.ToString()))
                {
                    return;
                }

                // The first priority adapter found to share the subnet decides the status, and
                // later entries are not examined.
                foreach (var item in priorityAdapterSettings)
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("UpdateClashStatus checking {0} IP={1}", item.Key, item.Value.IpAddr));

                    if (ShouldCheckForClash(current, item.Value))
                    {
                        if (IsSameSubnet(current, item.Value))
                        {
                            var reason = $"IP address {current.IpAddr} of {adapterConfig.Id} clashes with {item.Value.IpAddr} of {item.Key}";
                            trace.TraceEvent(TraceEventType.Warning, 0,
                                reason);
                            SetClashStatus(true, item.Key, item.Value.IpAddr);
                            return;
                        }
                    }
                }
                // Reached only when no recorded priority adapter clashes, so any earlier clash is
                // cleared here.
                SetClashStatus(false, null, null);
            }
            catch (Exception ex)
            {
                // Any exception, for example from a null address on the current settings, is
                // logged and swallowed, and the clash status is left unchanged.
                trace.TraceEvent(TraceEventType.Error, 0, String.Format("UpdateClashStatus threw {0}", ex));
            }
        }

        private Boolean IsSameSubnet(IpSettings first, IpSettings second)
        {
            uint addr1 = StrToHexWord(first.IpAddr);
            uint mask1 = StrToHexWord(first.NetMask);
            uint addr2 = StrToHexWord(second.IpAddr);
            uint mask2 = StrToHexWord(second.NetMask);
            uint mask = Math.Min(mask1, mask2);
            uint nw = addr1 & mask;
            uint net = addr2 & mask;
            return Object.Equals(nw, net);
        }

        private Boolean ShouldCheckForClash
            (IpSettings first, IpSettings second)
        {
            // Only check for clash if both property pages are populated
            if (!(first.IpEnabled && second.IpEnabled))
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(first.IpAddr) ||
                String.IsNullOrWhiteSpace(second.IpAddr))
            {
                return false;
            }

            if (first.IpAddr.Equals("0.0.0.0") ||
                second.IpAddr.Equals("0.0.0.0"))
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(first.NetMask) ||
                String.IsNullOrWhiteSpace(second.NetMask))
            {
                return false;
            }

            return true;
        }

        private UInt32 StrToHexWord(String address)
        {
            UInt32 ret = 0;

            try
            {
                string[] addrs = address.Split(".".ToCharArray());
                for (int i = addrs.Length - 1; i >= 0; i--)
                {
                    // Each part is reduced modulo 256 and then weighted by 256 to the power (3 −
                    // index).
                    ret += (uint.Parse(addrs[i]) % 256) * (uint)Math.Pow(256, (3 - i));
                }
            }
            catch (Exception ex)
            {
                ret = 0;
                trace.TraceEvent(TraceEventType.Error, 0, String.Format("StrToHexWord threw {0}", ex));
            }

            return ret;
        }
    }
}
