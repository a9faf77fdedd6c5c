/*
 * Holds what discovery has learnt about one component on one machine, plus helpers that map
 * component-type enum values to start-sequencer identifiers and short names. ComponentInformation
 * records the discovery pass that last refreshed it, the services it advertised and the timing of
 * its last information query. It also keeps an online flag whose transitions are logged with a
 * reason. Service lookups try the exact service type name first, then fall back to the last
 * dot-separated segment, merging all matches into one result. Show prints a one-line summary
 * followed by each advertised service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;


namespace PRIRORA.NetworkDatabaseLib
{
    public static class NetworkComponentTypeHelper
    {
        static readonly PRIRORA.Severity.SeverityTraceSource SeverityTraceSource =
            new PRIRORA.Severity.SeverityTraceSource("NetworkComponentTypeHelper");
        /// <summary>
        /// Fixed map from the eleven component types that have a start-sequencer identifier to that
        /// identifier; the meter-bridge types listed further down are not in it.
        /// </summary>
        static readonly Dictionary<NetworkComponentType,string> systemStartSequencerIds =
            new Dictionary<NetworkComponentType, string>()
            {
                { NetworkComponentType.BroadcastChannelView1, "TempestBroadcast.BroadcastChannelView1" },
                { NetworkComponentType.BroadcastChannelView2, "TempestBroadcast.BroadcastChannelView2" },
                { NetworkComponentType.BroadcastOverviewScreen, "TempestBroadcast.BroadcastOverviewScreen" },
                { NetworkComponentType.BroadcastAutomationMenu, "TempestBroadcast.BroadcastAutomationMenu" },
                { NetworkComponentType.BroadcastEffectsMenu, "TempestBroadcast.BroadcastEffectsMenu" },
                { NetworkComponentType.BroadcastSetupMenu, "TempestBroadcast.BroadcastSetupMenu" },
                { NetworkComponentType.BroadcastControlSurface, "TempestBroadcast.BroadcastControlSurface" },
                { NetworkComponentType.BroacastMeterDataManager, "TempestBroadcast.BroadcastMeterDataManager" },
                { NetworkComponentType.BroadcastAudioServer, "TempestBroadcast.BroadcastAudioServer" },
                { NetworkComponentType.BroadcastAppManager, "TempestBroadcast.BroadcastAppManager" },
                { NetworkComponentType.BroadcastFrontPanel, "TempestBroadcast.BroadcastFrontPanel" }
            };


        /// <summary>
        /// Reverse lookup by value: ContainsValue scans every entry, and matching is exact and
        /// case-sensitive.
        /// </summary>
        public static bool CheckSystemStartSequencerIdExists(string appId) =>
            systemStartSequencerIds.ContainsValue(appId);

        public static bool CheckSystemStartSequencerIdExists(NetworkComponentType appNetworkComponentType) =>
            systemStartSequencerIds.ContainsKey(appNetworkComponentType);

        /// <summary>
        /// For a type missing from the map, it logs an error and returns the descriptive message
        /// itself, so the result is never null. Use CheckSystemStartSequencerIdExists to tell a
        /// miss apart.
        /// </summary>
        public static string GetSystemStartSequencerId(this NetworkComponentType networkComponentType)
        {
            if (systemStartSequencerIds.TryGetValue(networkComponentType, out string sssId))
                return sssId;
            
            var message = $"No valid SSS ID was found for network component type {networkComponentType}";
            SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, $"GetSystemStartSequencerId: {message}");
            return message;
        }

        /// <summary>
        /// Strips every lowercase ASCII letter and keeps capitals, digits and anything else:
        /// BroadcastChannelView1 becomes "BCV1" and BroadcastMeterBridge3 becomes "BMB3".
        /// </summary>
        public static string ShortEnumName(this NetworkComponentType networkComponentType) =>
            System.Text.RegularExpressions.Regex.Replace(networkComponentType.ToString(), "[a-z]", string.Empty);


        public static IEnumerable<NetworkComponentType> GetMeterBridgeScreenNetworkComponentTypes()
        {
            yield return NetworkComponentType.BroadcastMeterBridge1;
            yield return NetworkComponentType.BroadcastMeterBridge2;
            yield return NetworkComponentType.BroadcastMeterBridge3;
            yield return NetworkComponentType.BroadcastMeterBridge4;
            yield return NetworkComponentType.BroadcastMeterBridge5;
        }        
    }

    
    /// <summary>
    /// Mutable record for one component on one machine, keyed by its component type string. The
    /// owning MachineInformation is used only to put its IP address into the online and offline log
    /// lines.
    /// </summary>
    public class ComponentInformation
    {
        readonly MachineInformation machineInformation;
        static readonly PRIRORA.Severity.SeverityTraceSource SeverityTraceSource =
            new PRIRORA.Severity.SeverityTraceSource("ComponentInformation");

        /// <summary>
        /// Starts false, so a new entry reads as offline until SetOnline is first called.
        /// </summary>
        bool online;
        int discoveryVersion;
        string componentType;
        /// <summary>
        /// Environment.TickCount value in milliseconds at the last successful contact; Show
        /// subtracts it from the current tick count.
        /// </summary>
        int lastContactTicks;
        List<ServiceInformation> availableServices;
        /// <summary>
        /// Stamp of the network discovery pass that last refreshed this entry; compared with the
        /// database's pass counter to decide when the component has gone unseen.
        /// </summary>
        int discoveredOnPass;
        string lastUpdatedBy;
        string onlineOfflineReason;
        bool discoveredLocally;
        /// <summary>
        /// Stamp of the last local pass that refreshed this entry; it only matters once
        /// discoveredLocally is true.
        /// </summary>
        int discoveredOnLocalPass;
        string softwareVersion;
        int timeTakenToGetInformation;
        int maxTimeTakenToGetInformation;
        /// <summary>
        /// The peer's tri-state answer about whether it knows us. Null means it has not been asked
        /// yet, or SetOffline cleared it.
        /// </summary>
        bool? knowsAboutUs;


        public ComponentInformation(string componentType, MachineInformation machineInformation)
        {
            ComponentType = componentType;
            this.machineInformation = machineInformation;
        }


        public int DiscoveryVersion
        {
            get => discoveryVersion;
            set => discoveryVersion = value;
        }


        public string ComponentType
        {
            get => componentType;
            private set => componentType = value;
        }


        public int LastContactTicks
        {
            get => lastContactTicks;
            set => lastContactTicks = value;
        }


        public List<ServiceInformation> AvailableServices
        {
            get => availableServices;
            internal set => availableServices = value;
        }


        public int DiscoveredOnPass
        {
            get => discoveredOnPass;
            set => discoveredOnPass = value;
        }


        public string LastUpdatedBy
        {
            get => lastUpdatedBy;
            set => lastUpdatedBy = value;
        }


        public bool Online => online;

        public string OnlineOfflineReason
        {
            get => onlineOfflineReason;
            private set => onlineOfflineReason = value;
        }


        public bool DiscoveredLocally
        {
            get => discoveredLocally;
            set => discoveredLocally = value;
        }


        public int DiscoveredOnLocalPass
        {
            get => discoveredOnLocalPass;
            set => discoveredOnLocalPass = value;
        }


        public string SoftwareVersion
        {
            get => softwareVersion;
            set => softwareVersion = value;
        }


        public int TimeTakenToGetInformation
        {
            get => timeTakenToGetInformation;
            set => timeTakenToGetInformation = value;
        }


        public int MaxTimeTakenToGetInformation
        {
            get => maxTimeTakenToGetInformation;
            set => maxTimeTakenToGetInformation = value;
        }

        public bool? KnowsAboutUs
        {
            get => knowsAboutUs;
            set => knowsAboutUs = value;
        }


        /// <summary>
        /// Collects every advertised service whose type name equals serviceType exactly. The first
        /// match goes through Clone and the rest are merged into it with Combine, so several
        /// entries of one type come back as a single result.
        /// </summary>
        public ServiceInformation GetServiceInformationForServiceType(string serviceType)
        {
            var foundServices = AvailableServices.FindAll(s => s.ServiceTypeName == serviceType);
            if (foundServices.Any())
            {
                ServiceInformation retVal = null;
                foreach (var service in foundServices)
                {
                    if (retVal == null)
                        retVal = (ServiceInformation)service.Clone();
                    else
                        retVal.Combine(service);
                }
                return retVal;
            }

            // Fallback that compares only the text after the last dot, so "Some.Namespace.IFoo"
            // matches "IFoo". It runs only when no exact match exists, and null is returned when
            // neither pass finds anything.
            foundServices = AvailableServices.FindAll(s =>
                s.ServiceTypeName.Split('.').Last() == serviceType.Split('.').Last());
            if (foundServices.Any())
            {
                ServiceInformation retVal = null;
                foreach (var service in foundServices)
                {
                    if (retVal == null)
                        retVal = (ServiceInformation) service.Clone();
                    else
                        retVal.Combine(service);
                }
                return retVal;
            }

            return null;
        }


        /// <summary>
        /// The reason and log line are recorded only on an offline-to-online transition; repeated
        /// calls while online keep the first reason.
        /// </summary>
        public void SetOnline(string reason)
        {
            if (!online)
            {
                OnlineOfflineReason = reason;
                SeverityTraceSource.TraceEvent(TraceEventType.Information, 0,
                    $"Component {ComponentType} on machine {machineInformation.IpAddress} set ONLINE " +
                    $"because \"{reason}\"");
            }
            online = true;
        }


        /// <summary>
        /// Mirrors SetOnline, and also clears KnowsAboutUs on every call, so the answer stays
        /// unknown until the next successful query sets it again.
        /// </summary>
        public void SetOffline(string reason)
        {
            if (online)
            {
                OnlineOfflineReason = reason;
                SeverityTraceSource.TraceEvent(TraceEventType.Information, 0,
                    $"Component {ComponentType} on machine {machineInformation.IpAddress} set OFFLINE " +
                    $"because \"{reason}\"");
            }
            
            online = false;
            KnowsAboutUs = null;
        }

        public void Show(string preamble, bool longform = true, bool justBasicInfo = false)
        {
            // Last-contact age uses integer division: a tick difference of 15500 ms prints as 15s.
            Console.WriteLine($"{preamble}{ComponentType} Last Contact " +
                              $"{(Environment.TickCount - LastContactTicks) / 1000}s ago. " +
                              $"Ver:{DiscoveryVersion} Online:{Online}({OnlineOfflineReason}," +
                              $" {(KnowsAboutUs.HasValue? (KnowsAboutUs.Value? "KnowsAboutUs":"DoesNotKnowAboutUs") : "MaybeKnowsAboutUs")})" +
                              $" Local:{DiscoveredLocally} S/WVer:[{SoftwareVersion}] Took:{TimeTakenToGetInformation}ms (Max:{MaxTimeTakenToGetInformation}ms)");
            // justBasicInfo suppresses the service list; otherwise each service is printed two
            // spaces deeper than the component line.
            if (!justBasicInfo)
            {
                foreach (var serviceInfo in AvailableServices)
                    serviceInfo.Show(preamble + "  ", longform);
            }
            
        }
    }
}
