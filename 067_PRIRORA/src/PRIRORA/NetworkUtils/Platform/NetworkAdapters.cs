/*
 * Holds the process-wide adapter hardware object and forwards adapter queries and detection events
 * to it. DetectAdapters must be called once before anything else, because it creates the hardware
 * object. Until then, GetAdapterConfig throws, and AdapterDetectionScope and the event accessors
 * dereference null. Only the PC platform is supported here. It is backed by SolsaHardware over a
 * SolsaAdapterUtils, which is also exposed as SolsaAdapters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;

using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    public class NetworkAdapters : Singleton<NetworkAdapters>
    {
        /// <summary>Can be zero (which causes null return value for GetAdapterConfig) or non-zero.<remarks>For SOLSA, there will be exactly one. May be null if no adapter detected.</remarks></summary>
        public SolsaAdapterUtils SolsaAdapters
        {
            get { return adapters; }
            private set { adapters = value; }
        }
        public DetectionScope AdapterDetectionScope => networkAdapter.AdapterDetectionScope;

        /// <summary>
        /// Subscribing here attaches the handler to the hardware object directly, so it has to
        /// happen after DetectAdapters has created that object.
        /// </summary>
        public event EventHandler DetectionFinished
        {
            add
            {
                networkAdapter.AllAdaptersDetectionFinishedChanged += value;
            }
            remove
            {
                networkAdapter.AllAdaptersDetectionFinishedChanged -= value;
            }
        }
        public event EventHandler DetectionIsSlowWarning
        {
            add
            {
                networkAdapter.AdapterDetectionIsSlowWarning += value;
            }
            remove
            {
                networkAdapter.AdapterDetectionIsSlowWarning -= value;
            }
        }

        public AdapterConfig GetAdapterConfig(NetAdapterId id)
        {
            if (networkAdapter == null)
                throw new InvalidOperationException("Cannot get adapter information before detection has started.");
            return networkAdapter.GetAdapterConfig(id);
        }

        /// <summary>
        /// This may run only once; a second call throws with an empty message. The order after
        /// construction matters: the hardware detects the adapters first, then host network info is
        /// initialised from the Lan adapter's config, and then RootCmds is constructed.
        /// </summary>
        public void DetectAdapters(DetectionScope scope, bool tryFixAdapterErrorStatus = false, System.Collections.Generic.IEnumerable<NetAdapterId> restorableAdapterIds = null)
        {
            if (networkAdapter == null)
            {
                if (TalbeVik.ProcessUtil.HardwarePlatform == HardwarePlatform.PC)
                {
                    SolsaAdapters = new SolsaAdapterUtils();
                    networkAdapter = new SolsaHardware(SolsaAdapters);
                }
                else if (TalbeVik.ProcessUtil.HardwarePlatform.IsEmbedded())
                    throw new InvalidOperationException("Embedded adapter hardware (EmbeddedHardware) is not in this build: its model table names platforms and detectors no part declares.");
                else
                    throw new InvalidOperationException(string.Format("Cannot determine adapter hardware from hardware platform ({0})", TalbeVik.ProcessUtil.HardwarePlatform));
                networkAdapter.DetectAdapters(scope);
                HostNetworkInfo.Instance.InitialiseFromHostProvider(GetAdapterConfig(NetAdapterId.Lan));
                new RootCmds();
            }
            else
                throw new InvalidOperationException("");
        }

        private AdapterHardware networkAdapter;
        private SolsaAdapterUtils adapters;
    }
}
