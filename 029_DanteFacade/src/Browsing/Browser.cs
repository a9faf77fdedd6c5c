using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;

namespace DanteFacade.Browsing
{
    /// <summary>
    /// A node found by browsing (a device, channel or label), keyed by its native node handle.
    /// </summary>
    public abstract class NetworkNode
    {
        static int s_lastNetworkNodeId;

        protected NetworkNode(IntPtr id)
        {
            NodeId = id;
            NetworkNodeId = (uint)Interlocked.Increment(ref s_lastNetworkNodeId);
        }

        /// <summary>A node that keeps its own native handle (a label, a channel).</summary>
        protected NetworkNode() : this(IntPtr.Zero)
        {
        }

        internal IntPtr NodeId { get; }

        /// <summary>Identifies the node within this process, from its creation on.</summary>
        public uint NetworkNodeId { get; }

        /// <summary>True once the node has gone from the network (<see cref="Invalidate"/>).</summary>
        public bool IsInvalidated { get; private set; }

        public abstract string Name { get; }

        /// <summary>Reads the node's data again from the native node.</summary>
        internal virtual void Refresh()
        {
        }

        /// <summary>Drops the node's native handle: the node has gone from the network.</summary>
        internal virtual void Invalidate()
        {
            IsInvalidated = true;
        }

        /// <summary>Asks the network to confirm the node (and its children) again; NotSupported for a node that can't be.</summary>
        public virtual uint Reconfirm(bool includeChildren)
        {
            return (uint)Result.NotSupported;
        }
    }

    /// <summary>A Dante device found by browsing (db_browse_device).</summary>
    public class Device : NetworkNode
    {
        internal Device(IntPtr dapiResourceId) : base(dapiResourceId)
        {
        }

        public override unsafe string Name
        {
            get { return new string(NativeMethods.db_browse_device_get_name((db_browse_device*)NodeId.ToPointer())); }
        }

        /// <summary>
        /// db_browse_device_reconfirm: the meaning of its two native arguments is not known here;
        /// they are passed as (0, includeChildren).
        /// </summary>
        public override unsafe uint Reconfirm(bool includeChildren)
        {
            return NativeMethods.db_browse_device_reconfirm((db_browse_device*)NodeId.ToPointer(), 0, includeChildren ? 1u : 0u);
        }

        /// <summary>True while some browse type still finds the device on the network.</summary>
        public unsafe bool InContact
        {
            get { return !IsInvalidated && NativeMethods.db_browse_device_get_browse_types((db_browse_device*)NodeId.ToPointer()) != 0; }
        }

        /// <summary>True when the device is still known but no browse type finds it any more.</summary>
        public bool LostContact
        {
            get { return !IsInvalidated && !InContact; }
        }

        public unsafe InstanceId DanteInstanceId
        {
            get { return NodeId == IntPtr.Zero ? null : new InstanceId(NativeMethods.db_browse_device_get_instance_id((db_browse_device*)NodeId.ToPointer())); }
        }

        /// <summary>True when the device runs Dante (it has a Dante instance id).</summary>
        public unsafe bool IsDanteEnabled
        {
            get { return !IsInvalidated && NativeMethods.db_browse_device_get_instance_id((db_browse_device*)NodeId.ToPointer()) != null; }
        }

        /// <summary>When the browser first found the device.</summary>
        public DateTime InitialDiscoveryTime { get; } = DateTime.Now;

        /// <summary>When the device's data last changed.</summary>
        public DateTime LastRefreshTime { get; private set; } = DateTime.Now;

        public unsafe string DefaultName
        {
            get { return Text(NativeMethods.db_browse_device_get_default_name((db_browse_device*)NodeId.ToPointer())); }
        }

        public unsafe Id64 ModelId
        {
            get { return ToId64(NativeMethods.db_browse_device_get_model_id((db_browse_device*)NodeId.ToPointer())); }
        }

        public unsafe Id64 ConMonVendorId
        {
            get { return ToId64(NativeMethods.db_browse_device_get_vendor_id((db_browse_device*)NodeId.ToPointer())); }
        }

        public unsafe Id64 ManufacturerId
        {
            get { return ToId64(NativeMethods.db_browse_device_get_manufacturer_id((db_browse_device*)NodeId.ToPointer())); }
        }

        /// <summary>The manufacturer id as text (its bytes as characters, trailing zeros dropped).</summary>
        public unsafe string ManufacturerIdCharsAsString
        {
            get
            {
                dante_id64* id = NativeMethods.db_browse_device_get_manufacturer_id((db_browse_device*)NodeId.ToPointer());
                return id == null ? null : new string((sbyte*)id->data, 0, 8).TrimEnd('\0');
            }
        }

        public unsafe string RouterInfo
        {
            get { return Text(NativeMethods.db_browse_device_get_router_info((db_browse_device*)NodeId.ToPointer())); }
        }

        public unsafe Version RouterVersion
        {
            get
            {
                dante_version* version = NativeMethods.db_browse_device_get_router_version((db_browse_device*)NodeId.ToPointer());
                return version == null ? Version.Null : new Version(*version);
            }
        }

        internal override void Refresh()
        {
            LastRefreshTime = DateTime.Now;
        }

        static unsafe string Text(sbyte* text)
        {
            return text == null ? null : new string(text);
        }

        static unsafe Id64 ToId64(dante_id64* id)
        {
            return id == null ? null : new Id64(id->data);
        }

        /// <summary>All devices on the networks of the running browsers.</summary>
        public static IEnumerable<Device> GetAllValidDevices()
        {
            return Browser.Instances.All.SelectMany(browser => browser.Devices).ToList();
        }

        /// <summary>The devices the running browsers have seen go from the network.</summary>
        public static IEnumerable<Device> GetAllInvalidatedDevices()
        {
            return Browser.Instances.All.SelectMany(browser => browser.InvalidatedDevices).ToList();
        }
    }

    /// <summary>An SDP session description found by browsing (db_browse_sdp).</summary>
    public class Sdp : NetworkNode
    {
        internal Sdp(IntPtr dapiResourceId) : base(dapiResourceId)
        {
        }

        public override unsafe string Name
        {
            get
            {
                dante_sdp_descriptor* descriptor = null;
                NativeMethods.db_browse_sdp_get_descriptor((db_browse_sdp*)NodeId.ToPointer(), &descriptor);
                return descriptor == null ? null : new string(NativeMethods.dante_sdp_get_session_name(descriptor));
            }
        }

        /// <summary>The session part of the descriptor; all empty when it has none.</summary>
        public unsafe SessionData Session
        {
            get { return new SessionData(Descriptor); }
        }

        /// <summary>
        /// The globally unique id of the session: the origin's user name, session id and address
        /// (the SDP o= fields that together name a session uniquely).
        /// </summary>
        public string Guid
        {
            get
            {
                var session = Session;
                return session.OriginatorUserName + " " + session.Id + " IN IP4 " + session.OriginatorIpAddress;
            }
        }

        /// <summary>The media descriptions of the descriptor's group.</summary>
        public unsafe IList<MediaData> Medias
        {
            get
            {
                dante_sdp_descriptor* descriptor = Descriptor;
                int count = descriptor == null ? 0 : NativeMethods.dante_sdp_get_group_mdesc_count(descriptor);
                return Enumerable.Range(0, count).Select(index => new MediaData(descriptor, (byte)index)).ToList();
            }
        }

        unsafe dante_sdp_descriptor* Descriptor
        {
            get
            {
                dante_sdp_descriptor* descriptor = null;
                if (NodeId != IntPtr.Zero) NativeMethods.db_browse_sdp_get_descriptor((db_browse_sdp*)NodeId.ToPointer(), &descriptor);
                return descriptor;
            }
        }

        static unsafe string Text(sbyte* text)
        {
            return text == null ? null : new string(text);
        }

        /// <summary>An IPv4 address in network byte order as the native side gives it.</summary>
        static IPAddress ToAddress(uint address)
        {
            return new IPAddress(address);
        }

        /// <summary>The valid SDP descriptors the running browsers hold.</summary>
        public static IEnumerable<Sdp> GetAllValidSdpDescriptors()
        {
            return Browser.Instances.All.SelectMany(browser => browser.Sdps).ToList();
        }

        /// <summary>The SDP descriptors the running browsers have seen go from the network.</summary>
        public static IEnumerable<Sdp> GetAllInvalidSdpDescriptors()
        {
            return Browser.Instances.All.SelectMany(browser => browser.InvalidatedSdps).ToList();
        }

        /// <summary>The session-level fields of an SDP descriptor, read when created.</summary>
        public class SessionData
        {
            internal unsafe SessionData(dante_sdp_descriptor* d)
            {
                if (d == null) return;
                OriginatorUserName = Text(NativeMethods.dante_sdp_get_origin_username(d));
                Id = NativeMethods.dante_sdp_get_session_id(d);
                OriginatorIpAddress = ToAddress(NativeMethods.dante_sdp_get_origin_addr(d));
                Name = Text(NativeMethods.dante_sdp_get_session_name(d));
                Information = Text(NativeMethods.dante_sdp_get_session_information(d));
                ConnectionAddress = ToAddress(NativeMethods.dante_sdp_get_session_conn_addr(d));
                dante_clock_grandmaster_uuid_t* reference = NativeMethods.dante_sdp_get_network_clock_ref(d);
                NetworkClockReference = reference == null ? null : new Id64((byte*)reference).ToString();
                NetworkClockSubdomain = Text((sbyte*)NativeMethods.dante_sdp_get_network_clock_ref_domain(d));
                StreamNumChannels = NativeMethods.dante_sdp_get_stream_num_chans(d);
                StreamEncoding = NativeMethods.dante_sdp_get_stream_encoding(d);
                StreamSampleRate = NativeMethods.dante_sdp_get_stream_sample_rate(d);
                StreamPort = NativeMethods.dante_sdp_stream_get_port(d);
                StreamPayloadType = NativeMethods.dante_sdp_get_stream_payload_type(d);
            }

            public string OriginatorUserName { get; }
            public ulong Id { get; }
            public IPAddress OriginatorIpAddress { get; }
            public string Name { get; }
            public string Information { get; }
            public IPAddress ConnectionAddress { get; }
            public string NetworkClockReference { get; }
            public string NetworkClockSubdomain { get; }
            public ushort StreamNumChannels { get; }
            public ushort StreamEncoding { get; }
            public uint StreamSampleRate { get; }
            public ushort StreamPort { get; }
            public byte StreamPayloadType { get; }
        }

        /// <summary>One media description of an SDP descriptor, read when created.</summary>
        public class MediaData
        {
            internal unsafe MediaData(dante_sdp_descriptor* d, byte index)
            {
                Id = Text(NativeMethods.dante_sdp_get_mdesc_id(d, index));
                ClockOffset = NativeMethods.dante_sdp_get_mdesc_clock_offset(d, index);
                Title = Text(NativeMethods.dante_sdp_get_mdesc_title(d, index));
                ConnectionAddress = ToAddress(NativeMethods.dante_sdp_get_mdesc_conn_addr(d, index));
                Port = NativeMethods.dante_sdp_get_mdesc_stream_port(d, index);
            }

            public string Id { get; }
            public uint ClockOffset { get; }
            public string Title { get; }
            public IPAddress ConnectionAddress { get; }
            public ushort Port { get; }
        }
    }

    /// <summary>A request to reconfirm a device: it resends its full DNS records.</summary>
    public class ReconfirmRequest : RequestWithCallback<ReconfirmRequest>
    {
        public ReconfirmRequest(Device device)
        {
            Device = device;
        }

        public Device Device { get; }
    }

    /// <summary>A request to rediscover the network.</summary>
    public class RediscoverRequest : RequestWithCallback<RediscoverRequest>
    {
    }

    /// <summary>A request to restart browsing.</summary>
    public class RestartRequest : RequestWithCallback<RestartRequest>
    {
    }

    /// <summary>
    /// Browses the network for Dante devices (db_browse). Native changes reach it through
    /// Module1's callbacks, which find it by its native handle in <see cref="Instances"/>.
    /// </summary>
    public abstract class Browser : IDisposable
    {
        /// <summary>The running browsers by native browse handle.</summary>
        internal static readonly Registry<Browser> Instances = new Registry<Browser>();

        IntPtr m_id;
        readonly TraceSource m_trace;
        readonly Dictionary<IntPtr, Device> m_devices = new Dictionary<IntPtr, Device>();
        readonly List<Device> m_invalidatedDevices = new List<Device>();
        readonly Dictionary<IntPtr, Sdp> m_sdps = new Dictionary<IntPtr, Sdp>();
        readonly List<Sdp> m_invalidatedSdps = new List<Sdp>();

        protected unsafe Browser(DapiEnvironment dapiEnvironment, bool browseForSdps, TraceSource traceSource)
        {
            if (dapiEnvironment == null) throw new ArgumentNullException("dapiEnvironment");
            m_trace = traceSource;
            // Device browsing always; SDP descriptors only when asked for.
            uint types = browseForSdps ? BrowseTypes | SdpBrowseType : BrowseTypes;
            db_browse* browse = null;
            uint result = NativeMethods.db_browse_new_dapi((dapi*)dapiEnvironment.Id.ToPointer(), types, &browse);
            if (result != 0)
            {
                throw new InvalidOperationException("db_browse_new_dapi failed: " + new string(NativeMethods.aud_error_message(result, null)));
            }
            m_id = new IntPtr(browse);
            Instances.Register(m_id, this);
            NativeMethods.db_browse_set_network_changed_callback(browse, &Module1.OnBrowseNetworkChanged);
            NativeMethods.db_browse_set_node_changed_callback(browse, &Module1.OnBrowseNodeChanged);
        }

        const uint BrowseTypes = 0x1f;
        const uint SdpBrowseType = 0x20;

        protected TraceSource Trace
        {
            get { return m_trace; }
        }

        /// <summary>The devices the browse network holds now.</summary>
        public unsafe IList<Device> Devices
        {
            get
            {
                lock (m_devices)
                {
                    return m_devices.Values.ToList();
                }
            }
        }

        /// <summary>The devices that have gone from the browse network.</summary>
        public IList<Device> InvalidatedDevices
        {
            get { lock (m_devices) return m_invalidatedDevices.ToList(); }
        }

        /// <summary>The SDP descriptors the browse network holds now.</summary>
        public IList<Sdp> Sdps
        {
            get { lock (m_devices) return m_sdps.Values.ToList(); }
        }

        /// <summary>The SDP descriptors that have gone from the browse network.</summary>
        public IList<Sdp> InvalidatedSdps
        {
            get { lock (m_devices) return m_invalidatedSdps.ToList(); }
        }

        /// <summary>The number of devices on the browse network, as the native side counts them.</summary>
        public unsafe uint NumDevices
        {
            get { return m_id == IntPtr.Zero ? 0 : NativeMethods.db_browse_network_get_num_devices(NativeMethods.db_browse_get_network((db_browse*)m_id.ToPointer())); }
        }

        public virtual unsafe bool Start(int[] networkInterfaceIndices)
        {
            uint result = NativeMethods.db_browse_start((db_browse*)m_id.ToPointer());
            if (result != 0)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "db_browse_start failed: {0}", new string(NativeMethods.aud_error_message(result, null)));
            }
            return result == 0;
        }

        public virtual unsafe bool Stop()
        {
            NativeMethods.db_browse_stop((db_browse*)m_id.ToPointer());
            return true;
        }

        protected unsafe void Rediscover(RediscoverRequest request)
        {
            request.ProcessResponse(NativeMethods.db_browse_rediscover((db_browse*)m_id.ToPointer(), 0));
        }

        protected unsafe void Restart(RestartRequest request)
        {
            request.ProcessResponse(NativeMethods.db_browse_restart((db_browse*)m_id.ToPointer()));
        }

        protected void Reconfirm(ReconfirmRequest request)
        {
            request.ProcessResponse(request.Device.Reconfirm(false));
        }

        protected virtual void OnNetworkChanged()
        {
        }

        protected virtual void OnNodeAdded(NetworkNode node)
        {
        }

        protected virtual void OnNodeModified(NetworkNode node)
        {
        }

        protected virtual void OnNodeRemoved(NetworkNode node)
        {
        }

        internal void HandleNetworkChanged()
        {
            OnNetworkChanged();
        }

        internal unsafe void HandleNodeChanged(db_node_t* nodeId, db_node_change_t change)
        {
            var id = new IntPtr(nodeId);
            Device device;
            lock (m_devices)
            {
                if (!m_devices.TryGetValue(id, out device))
                {
                    device = new Device(id);
                }
                if (change == db_node_change_t.DB_NODE_CHANGE_REMOVED)
                {
                    m_devices.Remove(id);
                    device.Invalidate();
                    m_invalidatedDevices.Add(device);
                }
                else
                {
                    if (change == db_node_change_t.DB_NODE_CHANGE_MODIFIED) device.Refresh();
                    m_devices[id] = device;
                }
            }
            switch (change)
            {
                case db_node_change_t.DB_NODE_CHANGE_ADDED: OnNodeAdded(device); break;
                case db_node_change_t.DB_NODE_CHANGE_MODIFIED: OnNodeModified(device); break;
                case db_node_change_t.DB_NODE_CHANGE_REMOVED: OnNodeRemoved(device); break;
            }
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            if (m_id != IntPtr.Zero)
            {
                Instances.Deregister(m_id);
                NativeMethods.db_browse_delete((db_browse*)m_id.ToPointer());
                m_id = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
