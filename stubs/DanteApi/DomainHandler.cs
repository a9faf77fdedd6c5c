// Stand-in for the domain handler of the native Dante API (dante_domain_handler_*, ddh_changes_*):
// the handler of a dapi is told the DDM's host and port (set manual DDM); connecting opens a real TCP
// connection to that host and port, and when the dapi's runtime processes its events the handler
// reports the outcome through the changes callback registered with it. The stand-in speaks no DDM
// login protocol: a connection that fails, or one that is answered but cannot log in, leaves the
// handler with no domain and the change carries the connection-failed error.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;

public abstract unsafe partial class NativeMethods
{
    /// <summary>aud_error_t for a DDM that could not be reached or logged in to. Stand-in value.</summary>
    public const uint ConnectionFailed = 26;

    /// <summary>What the API holds for one domain handler.</summary>
    sealed class DomainHandlerEntry
    {
        public IntPtr Runtime, Changes;
        public ddh_state State;
        public string Host;
        public ushort Port;
        public uint Error;
        /// <summary>The registered callback, held as a plain pointer (see Msclr.cs on Mono and function-pointer fields).</summary>
        public IntPtr Changed;
    }

    static readonly Dictionary<IntPtr, DomainHandlerEntry> s_domainHandlers = new Dictionary<IntPtr, DomainHandlerEntry>();

    static DomainHandlerEntry HandlerEntry(dante_domain_handler* handler)
    {
        lock (s_domainHandlers) return s_domainHandlers.TryGetValue((IntPtr)handler, out var entry) ? entry : null;
    }

    public static dante_domain_handler* dapi_get_domain_handler(dapi* p0)
    {
        var handler = (dante_domain_handler*)Child(p0, 2);
        lock (s_domainHandlers)
        {
            if (handler != null && !s_domainHandlers.ContainsKey((IntPtr)handler))
                s_domainHandlers[(IntPtr)handler] = new DomainHandlerEntry { Runtime = (IntPtr)dapi_get_runtime(p0), Changes = (IntPtr)Child(handler, 0) };
        }
        return handler;
    }

    public static void dante_domain_handler_set_changes_callback(dante_domain_handler* p0, delegate*<ddh_changes*, void> callback)
    {
        var entry = HandlerEntry(p0);
        if (entry != null) entry.Changed = (IntPtr)callback;
    }

    public static ddh_state dante_domain_handler_get_state(dante_domain_handler* p0) { var entry = HandlerEntry(p0); lock (s_domainHandlers) return entry == null ? ddh_state.DDH_STATE_NO_DOMAIN : entry.State; }

    public static uint dante_domain_handler_set_manual_ddm(dante_domain_handler* p0, sbyte* p1, ushort p2)
    {
        var entry = HandlerEntry(p0);
        if (entry == null) return NotFound;
        lock (s_domainHandlers) { entry.Host = p1 == null ? null : new string(p1); entry.Port = p2; }
        return Success;
    }

    public static uint dante_domain_handler_get_address(dante_domain_handler* p0, sbyte** p1, ushort* p2)
    {
        var entry = HandlerEntry(p0);
        if (entry == null || entry.Host == null) return NotFound;
        *p1 = (sbyte*)Marshal.StringToHGlobalAnsi(entry.Host);
        *p2 = entry.Port;
        return Success;
    }

    /// <summary>
    /// Connects to the manual DDM: the handler is connecting at once; when its runtime next processes
    /// events it reports that and opens a TCP connection to the DDM, and the failure is reported when
    /// the runtime processes events after the attempt ends.
    /// </summary>
    public static uint dante_domain_handler_connect(dante_domain_handler* p0, sbyte* p1, sbyte* p2)
    {
        var entry = HandlerEntry(p0);
        if (entry == null) return NotFound;
        lock (s_domainHandlers)
        {
            if (entry.Host == null || entry.State != ddh_state.DDH_STATE_NO_DOMAIN) return InvalidState;
            entry.State = ddh_state.DDH_STATE_CONNECTING;
            entry.Error = Success;
        }
        Changed(entry, () =>
        {
            var tcp = new TcpClient();
            tcp.BeginConnect(entry.Host, entry.Port, result =>
            {
                try { tcp.EndConnect(result); } catch (SocketException) { }
                tcp.Close();
                Changed(entry, null, ddh_state.DDH_STATE_NO_DOMAIN, ConnectionFailed);
            }, null);
        });
        return Success;
    }

    public static uint dante_domain_handler_disconnect(dante_domain_handler* p0)
    {
        var entry = HandlerEntry(p0);
        if (entry == null) return NotFound;
        lock (s_domainHandlers) { entry.State = ddh_state.DDH_STATE_NO_DOMAIN; entry.Error = Success; }
        Changed(entry, null);
        return Success;
    }

    /// <summary>
    /// When the handler's runtime processes events: moves a connecting handler to the given state and
    /// error, if any, hands the change to its callback and then carries on with the given work.
    /// </summary>
    static void Changed(DomainHandlerEntry entry, Action then, ddh_state? state = null, uint error = Success)
    {
        Post(entry.Runtime, () =>
        {
            if (state != null)
            {
                lock (s_domainHandlers)
                {
                    if (entry.State != ddh_state.DDH_STATE_CONNECTING) return;
                    entry.State = state.Value;
                    entry.Error = error;
                }
            }
            if (entry.Changed != IntPtr.Zero) ((delegate*<ddh_changes*, void>)(void*)entry.Changed)((ddh_changes*)entry.Changes);
            then?.Invoke();
        });
    }

    static DomainHandlerEntry ChangesEntry(ddh_changes* changes)
    {
        lock (s_domainHandlers)
            foreach (var pair in s_domainHandlers) if (pair.Value.Changes == (IntPtr)changes) return pair.Value;
        return null;
    }

    public static uint ddh_changes_get_error_code(ddh_changes* p0) { var entry = ChangesEntry(p0); lock (s_domainHandlers) return entry == null ? Success : entry.Error; }

    public static dante_domain_handler* ddh_changes_get_domain_handler(ddh_changes* p0)
    {
        lock (s_domainHandlers)
            foreach (var pair in s_domainHandlers) if (pair.Value.Changes == (IntPtr)p0) return (dante_domain_handler*)pair.Key;
        return null;
    }
}
