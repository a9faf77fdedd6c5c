using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DanteFacade.Domains
{
    /// <summary>The state of the Dante domain handler (the native ddh_state values).</summary>
    public enum DomainHandlerState
    {
        /// <summary>Not connected to a domain manager.</summary>
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        /// <summary>Connection to the domain manager was lost and is being re-established.</summary>
        Reconnecting = 3,
    }

    /// <summary>A capability a user's write permission is asked for (the native capability id).</summary>
    public enum DanteCapability : ushort
    {
    }

    /// <summary>The 16-byte id of a Dante domain; <see cref="AdHoc"/> (all zero) is the unmanaged network.</summary>
    public class DanteDomainUuid : ByteArrayId
    {
        public static readonly DanteDomainUuid AdHoc = new DanteDomainUuid(new byte[16]);

        public DanteDomainUuid(byte[] bytes) : base(bytes)
        {
            if (bytes.Length != 16) throw new ArgumentException("A domain uuid has 16 bytes", "bytes");
        }

        internal unsafe DanteDomainUuid(dante_domain_uuid uuid) : base(uuid.data, 16)
        {
        }

        internal unsafe dante_domain_uuid ToNative()
        {
            var uuid = new dante_domain_uuid();
            byte[] bytes = Bytes;
            for (int i = 0; i < 16; i++) uuid.data[i] = bytes[i];
            return uuid;
        }
    }

    /// <summary>A Dante domain: its id and name.</summary>
    public class DanteDomainInfo
    {
        public DanteDomainInfo(DanteDomainUuid uuid, string domainName)
        {
            Uuid = uuid;
            DomainName = domainName;
        }

        internal unsafe DanteDomainInfo(dante_domain_info info) : this(new DanteDomainUuid(info.id), new string(info.name))
        {
        }

        public DanteDomainUuid Uuid { get; }

        public string DomainName { get; }

        /// <summary>The domain's access control policy; the native domain info carries none, so null.</summary>
        public string AccessControlPolicySummary { get; internal set; }

        /// <summary>The domain's clock subdomain; the native domain info carries none, so null.</summary>
        public string ClockSubdomainName { get; internal set; }

        /// <summary>The user's role in the domain; the native domain info carries none, so null.</summary>
        public string Role { get; internal set; }

        /// <summary>True for the unmanaged (ad-hoc) network.</summary>
        public bool IsAdHocDomain
        {
            get { return Uuid == DanteDomainUuid.AdHoc; }
        }

        public override string ToString()
        {
            return DomainName + " (" + Uuid + ")";
        }
    }

    /// <summary>A domain handler request that carries nothing but its callback.</summary>
    public class DomainHandlerRequest : RequestWithCallback<DomainHandlerRequest>
    {
    }

    public class GetCurrentDomainInfoRequest : RequestWithCallback<GetCurrentDomainInfoRequest>
    {
        public DanteDomainInfo CurrentDomainInfo { get; internal set; }
    }

    public class GetDomainDataRequest : RequestWithCallback<GetDomainDataRequest>
    {
        public DanteDomainInfo CurrentDomainInfo { get; internal set; }

        public List<DanteDomainInfo> DomainData { get; internal set; }
    }

    /// <summary>Moves to a domain given by uuid or by name.</summary>
    public class SetCurrentDomainRequest : RequestWithCallback<SetCurrentDomainRequest>
    {
        public SetCurrentDomainRequest(DanteDomainUuid uuid)
        {
            if (uuid == null) throw new ArgumentNullException("uuid");
            Uuid = uuid;
        }

        public SetCurrentDomainRequest(string domainName)
        {
            if (domainName == null) throw new ArgumentNullException("domainName");
            DomainName = domainName;
        }

        public DanteDomainUuid Uuid { get; }

        public string DomainName { get; }
    }

    /// <summary>Names the domain manager to use instead of discovering one.</summary>
    public class SetManualDdmRequest : RequestWithCallback<SetManualDdmRequest>
    {
        public SetManualDdmRequest(string hostNameOrIpAddress, ushort port)
        {
            HostNameOrIpAddress = hostNameOrIpAddress;
            Port = port;
        }

        public string HostNameOrIpAddress { get; }

        public ushort Port { get; }
    }

    /// <summary>Logs in to the domain manager.</summary>
    public class InitiateConnectionRequest : RequestWithCallback<InitiateConnectionRequest>
    {
        public InitiateConnectionRequest(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }

        internal string Password { get; }
    }

    /// <summary>Asks for the address and port of the domain manager in use.</summary>
    public class GetAddressRequest : RequestWithCallback<GetAddressRequest>
    {
        public string HostnameOrIpAddress { get; internal set; }

        public ushort Port { get; internal set; }
    }

    /// <summary>Asks whether the logged-in user may use a capability on a device.</summary>
    public class QueryWritePermissionRequest : RequestWithCallback<QueryWritePermissionRequest>
    {
        public QueryWritePermissionRequest(DanteCapability capability, string deviceName)
        {
            Capability = capability;
            DeviceName = deviceName;
        }

        public DanteCapability Capability { get; }

        public string DeviceName { get; }

        public bool HasWritePermission { get; internal set; }
    }

    /// <summary>
    /// The Dante domain handler of a dapi environment: discovers and connects to a domain manager
    /// and moves the environment between domains. Requests are answered at once with the native
    /// result.
    /// </summary>
    public abstract unsafe class DomainHandler : IDisposable
    {
        internal static readonly Registry<DomainHandler> Instances = new Registry<DomainHandler>();

        dante_domain_handler* m_handler;
        readonly TraceSource m_trace;
        DomainHandlerState m_lastKnownState;

        protected DomainHandler(DapiEnvironment dapiEnvironment, TraceSource traceSource)
        {
            if (dapiEnvironment == null) throw new ArgumentNullException("dapiEnvironment");
            m_trace = traceSource ?? Trace2.CreateDefaultTrace(Trace2.ID.DomainHandler);
            m_handler = NativeMethods.dapi_get_domain_handler((dapi*)dapiEnvironment.Id.ToPointer());
            Instances.Register(new IntPtr(m_handler), this);
            NativeMethods.dante_domain_handler_set_changes_callback(m_handler, &Module1.OnDomainHandlerChanged);
            m_lastKnownState = (DomainHandlerState)NativeMethods.dante_domain_handler_get_state(m_handler);
        }

        /// <summary>The state last read from the native handler.</summary>
        protected DomainHandlerState LastKnownState
        {
            get { return m_lastKnownState; }
        }

        protected TraceSource Trace
        {
            get { return m_trace; }
        }

        protected void StartDiscovery(DomainHandlerRequest request)
        {
            uint interval;
            request.ProcessResponse(NativeMethods.dante_domain_handler_start_discovery(m_handler, &interval));
        }

        protected void StopDiscovery(DomainHandlerRequest request)
        {
            request.ProcessResponse(NativeMethods.dante_domain_handler_stop_discovery(m_handler));
        }

        protected void Disconnect(DomainHandlerRequest request)
        {
            request.ProcessResponse(NativeMethods.dante_domain_handler_disconnect(m_handler));
        }

        protected void SetManualDdm(SetManualDdmRequest request)
        {
            using (var context = new msclr.interop.marshal_context())
            {
                request.ProcessResponse(NativeMethods.dante_domain_handler_set_manual_ddm(m_handler, context.marshal_as(request.HostNameOrIpAddress), request.Port));
            }
        }

        protected void InitiateConnection(InitiateConnectionRequest request)
        {
            using (var context = new msclr.interop.marshal_context())
            {
                request.ProcessResponse(NativeMethods.dante_domain_handler_connect(m_handler, context.marshal_as(request.UserName), context.marshal_as(request.Password)));
            }
        }

        protected void GetAddress(GetAddressRequest request)
        {
            sbyte* address = null;
            ushort port = 0;
            uint result = NativeMethods.dante_domain_handler_get_address(m_handler, &address, &port);
            if (result == (uint)Result.Success)
            {
                request.HostnameOrIpAddress = address != null ? new string(address) : null;
                request.Port = port;
            }
            request.ProcessResponse(result);
        }

        protected void GetCurrentDomainInfo(GetCurrentDomainInfoRequest request)
        {
            request.CurrentDomainInfo = new DanteDomainInfo(NativeMethods.dante_domain_handler_get_current_domain(m_handler));
            request.ProcessResponse(Result.Success);
        }

        protected void GetDomainData(GetDomainDataRequest request)
        {
            request.CurrentDomainInfo = new DanteDomainInfo(NativeMethods.dante_domain_handler_get_current_domain(m_handler));
            uint count = NativeMethods.dante_domain_handler_num_available_domains(m_handler);
            request.DomainData = Enumerable.Range(0, (int)count)
                .Select(i => new DanteDomainInfo(NativeMethods.dante_domain_handler_available_domain_at_index(m_handler, (uint)i)))
                .ToList();
            request.ProcessResponse(Result.Success);
        }

        protected void SetCurrentDomain(SetCurrentDomainRequest request)
        {
            if (request.Uuid != null)
            {
                request.ProcessResponse(NativeMethods.dante_domain_handler_set_current_domain_by_uuid(m_handler, request.Uuid.ToNative()));
                return;
            }
            using (var context = new msclr.interop.marshal_context())
            {
                request.ProcessResponse(NativeMethods.dante_domain_handler_set_current_domain_by_name(m_handler, context.marshal_as(request.DomainName)));
            }
        }

        protected void QueryWritePermission(QueryWritePermissionRequest request)
        {
            using (var context = new msclr.interop.marshal_context())
            {
                request.HasWritePermission = NativeMethods.dante_domain_handler_has_write_permission(m_handler, (ushort)request.Capability, context.marshal_as(request.DeviceName)) != 0;
            }
            request.ProcessResponse(Result.Success);
        }

        /// <summary>Called from the native side when the handler's state or domain data changed.</summary>
        internal void ProcessEventCallback(ddh_changes* changes)
        {
            uint error = NativeMethods.ddh_changes_get_error_code(changes);
            if (error != (uint)Result.Success)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "Domain handler change reported {0}.", new string(NativeMethods.aud_error_message(error, null)));
            }
            var oldState = m_lastKnownState;
            m_lastKnownState = (DomainHandlerState)NativeMethods.dante_domain_handler_get_state(m_handler);
            if (oldState != m_lastKnownState)
            {
                HandleStateChanged(oldState, m_lastKnownState);
            }
            HandleDomainDataChanged();
        }

        protected virtual void HandleStateChanged(DomainHandlerState oldState, DomainHandlerState newState)
        {
            m_trace.TraceEvent(TraceEventType.Information, 0, "Domain handler state {0} -> {1}.", oldState, newState);
        }

        protected virtual void HandleDomainDataChanged()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (m_handler != null)
            {
                Instances.Deregister(new IntPtr(m_handler));
                m_handler = null;
            }
        }
    }
}
