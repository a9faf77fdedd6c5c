/*
 * Represents a device announced by an SDP record as a Host in the network model, either building
 * it from SDP data or adopting a Host that already exists. The SDP constructor finds or creates
 * the host through NetManager. It then builds one audio sub-host holding one device slot, with one
 * output Io per stream channel and one component per Io. The sub-host and everything under it are
 * registered only when the sub-host was not found already. Both constructors assign the host to
 * the default group. UpdateFromSdp later re-keys, renames, and refreshes the sample rate and
 * network status from a newer SDP record.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using TempestDante.IODevice;

namespace PRIRORA.TempestDante.IODevice
{
    public class SdpDevice
    {
        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("SdpDevice", SourceLevels.All);

        public static readonly Classification Classification = new Classification("RTP SDP", false);

        /// <summary>
        /// Backing field for Host. It is set once by either constructor, and every other member
        /// works through it.
        /// </summary>
        private readonly Host host;

        /// <summary>
        /// Builds or reuses the host for the SDP's GUID and marks it Open. If the stream rate
        /// cannot be converted, the host keeps whatever sample rate it already had and a warning is
        /// traced.
        /// </summary>
        public SdpDevice(DanteFacade.Browsing.Sdp sdp)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, "Integrating from SDP {0}", sdp);
            // CreateHost looks the device id up first, so integrating the same SDP GUID twice
            // reuses the registered host instead of creating a second one.
            host = CreateHost(sdp.Session.Name,
                                  new DeviceID(sdp.Guid), sdp.Session.StreamNumChannels);
            Host.NetStatus = NetworkStatus.Open;

            var sampleRateMaybe = SampleRateHelper.ConvertToSampleRate(sdp.Session.StreamSampleRate);
            if (sampleRateMaybe.HasValue)
                Host.AudioSampleRate = sampleRateMaybe.Value;
            else
                TraceSource.TraceEvent(TraceEventType.Warning,
                    "{0} has unsupported sample rate: {1}", sdp, sdp.Session.StreamSampleRate);
            AssignToDefaultGroup();
        }

        /// <summary>
        /// Adopts a host that already exists and marks it Bypassed. Unlike the SDP constructor,
        /// this one builds no sub-host, slot or Io.
        /// </summary>
        public SdpDevice(Host host)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, "Integrating from host {0}", host);
            this.host = host;
            Host.NetStatus = NetworkStatus.Bypassed;
            AssignToDefaultGroup();
        }

        public string Guid => Host.DeviceID.Value;

        public Host Host => host;

        public string Name => Host.Name;

        public void UpdateFromSdp(DanteFacade.Browsing.Sdp sdp,
            NodeNetworkStatus nodeNetworkStatus)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, "Updating from SDP {0}", sdp);
            // If the SDP now carries a different GUID, the host registry is re-keyed before the
            // name and rate change, so later lookups by the new id find this host.
            var sdpDeviceId = new DeviceID(sdp.Guid);
            if (!sdpDeviceId.Equals(Host.DeviceID))
                NetManager.Instance.Hosts.UpdateDeviceId(
                    Host, sdpDeviceId);

            Host.Name = sdp.Session.Name;

            var sampleRateMaybe = SampleRateHelper.ConvertToSampleRate(sdp.Session.StreamSampleRate);
            // Assigns only a converted rate that differs from the current one. An unsupported rate
            // leaves AudioSampleRate unchanged, without the warning the constructor traces.
            if (sampleRateMaybe.HasValue && sampleRateMaybe != Host.AudioSampleRate)
                Host.AudioSampleRate = sampleRateMaybe.Value;
            // The network status is derived from the node's status through
            // RegistryScope.RemoveMenuItem on every update, overriding the Open or Bypassed set at
            // construction.
            Host.NetStatus = RegistryScope.RemoveMenuItem(nodeNetworkStatus);
        }

        private Host CreateHost(string name, DeviceID deviceId, int numChannels)
        {
            var netManager = NetManager.Instance;
            Host result = null;
            var hostId = netManager.Hosts.GetHostId(deviceId);
            // HostID.Default means no host is known for this device id, so a new Host is created
            // below.
            if (hostId != HostID.Default)
                result = netManager.Hosts.GetHostById(hostId);

            if (result is null)
            {
                result = new Host(name, deviceId, Classification);
                // Register returns a collection, and any entry in it counts as failure. The
                // failure is only traced, and the unregistered host is still returned and used.
                if (netManager.Domains.Register(result).Any())
                    TraceSource.TraceEvent(TraceEventType.Error,
                        "Failed to register SDP device's I/O Net Host \"{0}\"", result);
            }

            // Runs for both found and newly created hosts, so a reused host gets its audio
            // sub-host looked up or built as well.
            CreateAudioSubHost(result, numChannels);
            return result;
        }

        private static void CreateAudioSubHost(Host host, int numChannels)
        {
            const ushort subHostIndex = 1;
            var subHostName = SubHostId.Audio.ToDescription();
            // The sub-host always sits at index 1 with input style under the host address; this
            // address is used to look for an existing one.
            var address = host.Address.CreateNested(subHostIndex, IoStyle.Input);
            var subHost = NetManager.Instance.Domains.GetDomain(address) as SubHost;
            var isNewSubHost = subHost is null;
            if (isNewSubHost)
            {
                subHost = new SubHost(host, subHostIndex, subHostName);
            }

            // Collects the slot, Ios and components built below so they can be registered
            // parent-first once the whole tree exists.
            var newDomains = new NewDomains();
            CreateDeviceSlot(subHost, numChannels, newDomains);

            if (isNewSubHost)
            {
                // Registration order is sub-host, then slots, then Ios, then components, so each
                // domain is registered after its parent.
                NetManager.Instance.Domains.Register(subHost);
                foreach (var slot in newDomains.Slots)
                    NetManager.Instance.Domains.Register(slot);
                foreach (var io in newDomains.Ios)
                    NetManager.Instance.Domains.Register(io);
                foreach (var component in newDomains.Components)
                    NetManager.Instance.Domains.Register(component);
            }
        }

        private static void CreateDeviceSlot(SubHost subHost, int numChannels,
            NewDomains newDomains)
        {
            const ushort slotIndex = 1;
            var slotName = DeviceIOCollection.IoSlotId.Device.ToString();
            var address = subHost.Address.CreateNested(slotIndex, IoStyle.Input);
            // Reuses the slot at index 1 when the sub-host already holds one, otherwise creates a
            // vertical slot.
            if (!(subHost.Get(address) is Slot slot))
            {
                slot = new Slot(subHost, slotIndex, slotName, Arrangement.Vertical);
            }

            newDomains.Slots.Add(slot);
            CreateIos(slot, numChannels, newDomains);
        }

        private static void CreateIos(Slot slot, int numChannels,
            NewDomains newDomains)
        {
            // Io indexes and names start at 1. For example, numChannels 2 yields Ios 1 and 2 named
            // "1" and "2", and 0 yields none. A negative count makes Enumerable.Range throw
            // ArgumentOutOfRangeException.
            var ios = Enumerable.Range(1, numChannels)
                .Select(index => new Io(slot, (ushort)index, IoStyle.Output,
                    index.ToString(CultureInfo.InvariantCulture), Signals.Audio, 1u))
                .ToArray();

            newDomains.Ios.AddRange(ios);

            foreach (var io in ios)
                AddComponent(io, newDomains);
        }

        private static void AddComponent(Io io, NewDomains newDomains)
        {
            // Each Io gets exactly one audio component, with index 1 and name "1".
            newDomains.Components.Add(
                new Component(io, 1, "1", Signals.Audio, 1u));
        }

        private void AssignToDefaultGroup()
        {
            NetManager.Instance.Domains.AssignToGroup(
                Host.Address, DefaultDeviceGroupingIdsProvider.DefaultGroupingId);
        }

        private class NewDomains
        {
            private readonly System.Collections.Generic.List<Slot> slots = new System.Collections.Generic.List<Slot>();
            private readonly System.Collections.Generic.List<Io> ios = new System.Collections.Generic.List<Io>();
            private readonly System.Collections.Generic.List<Component> components = new System.Collections.Generic.List<Component>();

            public System.Collections.Generic.List<Slot> Slots => slots;

            public System.Collections.Generic.List<Io> Ios => ios;

            public System.Collections.Generic.List<Component> Components => components;
        }
    }
}
