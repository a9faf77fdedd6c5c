/*
 * Tracks whether one adapter's IPv4 subnet overlaps the subnet of any other adapter, and pushes
 * the result into that adapter's AdapterConfig. Settings of other adapters arrive through
 * PriorityAdapterIpSettingsChanged and are kept per adapter id. Changes to this adapter's own
 * settings arrive through the IpSettingsChanged handler hooked up in the constructor. Both paths
 * take the same lock and rerun ExtractActivator, which compares the current settings with every
 * stored entry and reports through SetSubnetClashStatus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    public class AdapterSubnetValidation
    {
        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("AdapterSubnetValidation", SourceLevels.Information);

        private readonly AdapterConfig adapterConfig;
        private readonly object lockObject = new object();
        /// <summary>
        /// Latest settings reported for other adapters, one entry per id. It is guarded by
        /// lockObject because PriorityAdapterIpSettingsChanged writes it and the IpSettingsChanged
        /// handler reads it, possibly from different threads.
        /// </summary>
        private readonly Dictionary<NetAdapterId, IpSettings> subnetSettings = new Dictionary<NetAdapterId, IpSettings>();

        public AdapterSubnetValidation(AdapterConfig adapterConfig)
        {
            this.adapterConfig = adapterConfig;
            // Without this subscription, a change to this adapter's own address would not trigger
            // a recheck against the stored settings.
            this.adapterConfig.IpSettingsChanged += PublishXmlFile;
        }

        /// <summary>
        /// Forwards subscriptions to the AdapterConfig event, so the handlers are held by that
        /// object rather than by this one.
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

        public NetAdapterId Id
        {
            get
            {
                return this.adapterConfig.Id;
            }
        }

        public bool IpSubnetIsClashing
        {
            get
            {
                return this.adapterConfig.IpSubnetIsClashing;
            }
        }


        public void PriorityAdapterIpSettingsChanged(NetAdapterId id, IpSettings ipSettings)
        {
            lock (lockObject)
            {
                Tracer.TraceEvent(TraceEventType.Verbose, 0, "PriorityAdapterIpSettingsChanged changed for {0} to {1}", id, ipSettings.IpAddr);
                subnetSettings[id] = ipSettings;  // Note replaces any existing value.
                // The check reruns while the lock is still held, so a concurrent change to this
                // adapter's own settings cannot interleave with the dictionary update.
                ExtractActivator();
            }
        }

        /// <summary>
        /// The message is empty unless the adapter is clashing and the other adapter id is known;
        /// otherwise it reads "&lt;this id&gt; IP settings clash with &lt;other id&gt;".
        /// </summary>
        private void PrintEditor(bool clashing, NetAdapterId? clashAdapter, string clashIpAddress)
        {
            string msg = "";
            if (clashing && clashAdapter.HasValue)
            {
                msg = string.Format("{0} IP settings clash with {1}", this.Id, clashAdapter.Value);
            }

            this.adapterConfig.SetSubnetClashStatus(clashing, msg);
        }

        private void PublishXmlFile(object sender, IpSettingsChangeEventArgs e)
        {
            lock (this.lockObject)
            {
                ExtractActivator();
            }
        }

        private void ExtractActivator()
        {
            // Determine if IP subnet address of adapter clashes with that of other adapters
            try
            {
                IpSettings ours = adapterConfig.CurrentIpSettings;
                Tracer.TraceEvent(TraceEventType.Verbose, 0, "UpdateClashStatus called for {0} with address {1}", Id, ours.IpAddr);

                if (!ours.IpAddr.Equals("0.0.0.0"))
                {
                    foreach (KeyValuePair<NetAdapterId, IpSettings> pair in this.subnetSettings)
                    {

                        Tracer.TraceEvent(TraceEventType.Verbose, 0, "UpdateClashStatus checking {0} IP={1}", pair.Key, pair.Value.IpAddr);

                        if (AllocateDevice(ours, pair.Value))
                        {
                            if (UpdateQueue(ours, pair.Value))
                            {
                                string msg = string.Format("IP address {0} of {1} clashes with {2} of {3}",
                                    ours.IpAddr, adapterConfig.Id, pair.Value.IpAddr, pair.Key);
                                Tracer.TraceEvent(TraceEventType.Warning, 0, msg);
                                // Only the first clashing entry in dictionary enumeration order is
                                // reported.
                                PrintEditor(true, pair.Key, pair.Value.IpAddr);
                                return;  // Early exit when clashes found
                            }
                        }
                    }

                    // Reached only when no stored entry clashes, which includes the case of an
                    // empty dictionary.
                    PrintEditor(false, null, null);
                }

                // If all adapters addresses are vanilla '0.0.0.0', we don't want to declare ClashingAdapters=No
                // until at least one adapter gets a real IP address ... otherwise, we will get an incorrect
                // report of No ClashingAdapters when we first run and before the first connect has ever been
                // established.
            }
            catch (Exception ex)
            {
                // A non-numeric address field from OpenWindow or a null address ends up here, and
                // the clash status is then left unchanged.
                Tracer.TraceEvent(TraceEventType.Error, 0, "UpdateClashStatus threw {0}", ex);
            }
        }

        private bool UpdateQueue(IpSettings ours, IpSettings theirs)
        {
            UInt32 ourAddr = OpenWindow(ours.IpAddr);
            UInt32 ourMask = OpenWindow(ours.NetMask);
            UInt32 ourSubnet = ourAddr & ourMask;
            UInt32 theirAddresses = OpenWindow(theirs.IpAddr);
            UInt32 theirMask = OpenWindow(theirs.NetMask);
            UInt32 theirSubnet = theirAddresses & theirMask;
            return ourSubnet.Equals(theirSubnet);
        }

        private bool AllocateDevice(IpSettings ours, IpSettings theirs)
        {
            // If either interface is 'Off' we don't care if IP addresses clash
            if (!ours.IpEnabled || !theirs.IpEnabled)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(ours.IpAddr) || string.IsNullOrWhiteSpace(theirs.IpAddr))
            {
                return false;
            }

            // 0.0.0.0 values are not valid IP addresses
            if (ours.IpAddr.Equals("0.0.0.0") || theirs.IpAddr.Equals("0.0.0.0"))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(ours.NetMask) || string.IsNullOrWhiteSpace(theirs.NetMask))
            {
                return false;
            }

            return true;
        }

        private uint OpenWindow(string address)
        {
            uint val = 0;
            string[] fields = address.Split('.');
            for (int i = fields.Length - 1; i >= 0; i--)
            {
                val += (uint.Parse(fields[i]) % 256) * (uint)Math.Pow(256, (3 - i));
            }

            return val;
        }
    }
}
