using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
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

        /// <summary>All devices on the networks of the running browsers.</summary>
        public static IEnumerable<Device> GetAllValidDevices()
        {
            return Browser.Instances.All.SelectMany(browser => browser.Devices).ToList();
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
                }
                else m_devices[id] = device;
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
