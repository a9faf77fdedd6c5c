/*
 * Detects the LAN adapter on Solsa platforms synchronously. It queries WMI for physical network
 * adapters and for all adapter configurations, lets SolsaAdapterUtils pick the LAN adapter from
 * both lists, and hands that adapter to the detection object. Reports raised by that object's
 * FinishedOnePartOk event reach OnAdapterDetected, which initialises the config and checks
 * availability. A warning is logged when the LAN adapter is not usable, and a settings-change
 * check is forced either way.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils
{
    public class SolsaHardware : AdapterHardware
    {
        private const string AdapterQuery = "SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=\"True\"";
        private const string AdapterConfigurationQuery = "SELECT * FROM Win32_NetworkAdapterConfiguration";

        public SolsaHardware() : base(ProductHardwarePlatform.Solsa, null)
        {
        }

        public override void DetectAdapters(DetectionScope scope)
        {
            // The scope is stored, but detection here covers only the LAN adapter.
            AdapterDetectionScope = scope;
            DetectLanAdapter();

            if (!GetAdapterConfig(NetAdapterId.Lan).AvailableForUse)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "DetectAdapters: No configurable LAN adapter was found!");
            }

            Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
        }

        private void DetectLanAdapter()
        {
            using (WmiQuery adapterQuery = new WmiQuery(AdapterQuery, Trace))
            {
                using (WmiQuery configurationQuery = new WmiQuery(AdapterConfigurationQuery, Trace))
                {
                    adapterQuery.Run();
                    configurationQuery.Run();

                    // Both queries must return results; otherwise no adapter is added in this
                    // call.
                    if (adapterQuery.NumResults != 0 && configurationQuery.NumResults != 0)
                    {
                        List<ManagementObject> adapterObjects = adapterQuery.Objects.Cast<ManagementObject>().ToList();
                        List<ManagementObject> configurationObjects = configurationQuery.Objects.Cast<ManagementObject>().ToList();
                        ManagementObject lanAdapter = SolsaAdapters.GetDetectedSolsaLanAdapter(adapterObjects, configurationObjects);
                        DetectionInfo.AddAdapter(NetAdapterId.Lan, lanAdapter);
                    }
                }
            }
        }

        protected override void OnAdapterDetected(object o, NetAdapterHwDetectionDataEventArgs e)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Found Network Hardware {0}", e);

            AdapterConfig config = GetAdapterConfig(e.Id);
            if (config != null)
            {
                // Unlike the embedded version, every report reinitialises the config, and
                // availability is checked with false as the fix-bad-status flag.
                config.InitialiseFromDetectedGuid(e.GuidStr, e.WmiManagementObject);
                config.CheckAvailabilityStatus(false);
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "OnAdapterDetected: called with data for invalid adapter {0}", e.Id);
            }
        }
    }
}
