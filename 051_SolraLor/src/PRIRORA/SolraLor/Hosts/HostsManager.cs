using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Hosts
{
    /// <summary>
    /// Manages the <see cref="Domains.Host"/>s on the network.
    /// </summary>
    /// <remarks>
    /// The hosts themselves are held by the owning <see cref="NetTable"/>. This manager allocates
    /// a free <see cref="HostID"/> to each host being registered and announces the de-allocation
    /// of a <see cref="HostID"/> when a host is de-registered.
    /// </remarks>
    public sealed class HostsManager
    {
        /// <summary>
        /// The <see cref="NetTable"/> which this manager belongs to.
        /// </summary>
        private readonly NetTable m_netTable;

        /// <summary>
        /// Called when a host is de-registered from this manager, passing the <see cref="HostID"/> 
        /// which should be de-allocated.
        /// </summary>
        private EventHandler<HostIdAllocationEventArgs> m_hostIdDeallocated;

        /// <summary>
        /// Initialises a new instance of <see cref="HostsManager"/> 
        /// that is associated with the given <see cref="NetTable"/>.
        /// </summary>
        /// <param name="netTable">The <see cref="NetTable"/> which owns this manager.</param>
        public HostsManager(NetTable netTable)
        {
            // The table is stored as given, with no null check, so every later member dereferences
            // it and would fail only at first use.
            m_netTable = netTable;
        }

        #region Tracing

        /// <summary>
        /// The <see cref="SeverityTraceSource"/> used for all instances of this type.
        /// </summary>
        internal static readonly SeverityTraceSource Tracer = NetManager.s_traceSource;

        /// <summary>
        /// Gets the classification of the <see cref="Domains.Host"/> with the given
        /// <paramref name="hostId"/>.
        /// </summary>
        /// <param name="hostId">The <see cref="HostID"/> to check.</param>
        /// <returns>
        /// The classification of the host, or none if there is no such host.
        /// </returns>
        internal PRIRORA.NetworkTypes.IODevice.Classification GetClassification(HostID hostId)
        {
            // Pattern matching is safe against null values:
            // ReSharper disable once PatternAlwaysMatches

            return m_netTable.GetDomain(new Address(hostId)) is Domains.Host host ? host.Classification : PRIRORA.NetworkTypes.IODevice.Classification.None;
        }

        /// <summary>
        /// Checks whether or not there is a <see cref="Domains.Host"/> already registered with the given <paramref name="deviceId"/>.
        /// </summary>
        /// <param name="deviceId">The <see cref="DeviceID"/> to check.</param>
        internal bool IsDeviceRegistered(DeviceID deviceId)
            => m_netTable.Hosts.Any(host => host.DeviceID == deviceId);

        /// <summary>
        /// Registers the given <paramref name="host"/>.
        /// </summary>
        /// <param name="host">The <see cref="Domains.Host"/> to register.</param>
        /// <returns>
        /// <c>true</c> If the given <see cref="Domains.Host"/> was successfully registered.
        /// <c>false</c> If the given <see cref="Domains.Host"/> is already registered or could not
        /// be registered. There may have been an accompanying warning trace.
        /// </returns>
        internal bool Register(Domains.Host host)
        {
            // A null host would fail at the DeviceID read just below, so the assertion marks the
            // precondition rather than guarding it.
            PriroraAssert.Assert(host != null);

            // Duplicates are detected by DeviceID, not by reference or address, so a second host
            // object for the same device is refused.
            if (IsDeviceRegistered(host.DeviceID))
            {
                // Returning false here leaves the existing registration and its HostID untouched.
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Not registering \"{0}\"; already registered", host);
                return false;
            }

            // Check that the name is valid
            if (host.Name == Domains.Host.LocalHostName)
            {
                // This name is reserved and compared by exact string equality, so a case or
                // spacing variant passes the check.
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Not registering \"{0}\"; name is invalid", host);
                return false;
            }

            // A host that already carries a non-default HostID keeps it only when no domain yet
            // sits at that address; if the address is occupied, a fresh ID is allocated instead.
            if (host.Address.HostID != HostID.Default && m_netTable.GetDomain(host.Address) == null)
            {
                // Host ID already assigned
                return true;
            }

            // Try to allocate a default HostID
            if (TryAllocateHostId(out var hostId))
            {
                // The chosen ID is applied to the host only after a free one was found, so a
                // failed allocation leaves the host's address unchanged.
                Tracer.TraceEvent(TraceEventType.Information, 0, "Allocating ID {0} to \"{1}\"", hostId, host);
                host.DisableToolboxAndAddCommand(hostId.Value);
                return true;
            }

            // At this point, we failed to allocate a HostID.
            Tracer.TraceEvent(TraceEventType.Warning, 0, "Not registering \"{0}\"; could not allocate an ID", host, host.Name);
            // The trace passes the name as an extra argument that the format string never uses, so
            // only the host is shown.
            return false;
        }

        /// <summary>
        /// Attempts to find a free <see cref="HostID"/>.
        /// </summary>
        /// <param name="hostId">The <see cref="HostID"/> found.</param>
        /// <returns>
        /// <c>true</c> If a <see cref="HostID"/> was found.
        /// <c>false</c> If a <see cref="HostID"/> could not be allocated.
        /// </returns>
        private bool TryAllocateHostId(out HostID hostId)
        {
            // Find the IDs that are being used.
            var usedIds = m_netTable.Hosts.Select(networkHost => networkHost.Address.HostID)
                        .ToArray();

            // Find the lowest unallocated HostID.
            for (ushort i = 1; i != ushort.MaxValue; ++i)
            {
                // Candidates run from 1 to 65534; 0 is never tried and ushort.MaxValue is never
                // reached because the loop stops when i equals it.
                var candidateHostId = new HostID(i);
                // usedIds is a snapshot taken before the loop, so two concurrent allocations can
                // pick the same ID; callers must serialise registration.
                if (usedIds.Contains(candidateHostId))
                {
                    // The search is linear against a linear Contains, so cost grows with the
                    // square of the host count in the worst case.
                    continue;
                }

                // From now on, candidateHostId is considered used.
                Tracer.TraceEvent(TraceEventType.Information, 0, "Found free Host ID {0}", candidateHostId);
                // Nothing is reserved here; the ID only becomes used once the caller applies it to
                // a host that the table then holds.
                hostId = candidateHostId;
                return true;
            }

            // Reached only when IDs 1 to 65534 are all in use.
            Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to find a free Host ID to allocate");
            // HostID.Default is the out value on failure, and callers must check the return value
            // before using it.
            hostId = HostID.Default;
            return false;
        }

        /// <summary>
        /// De-registers the given <paramref name="host"/>.
        /// </summary>
        /// <param name="host">The <see cref="Domains.Host"/> to de-register.</param>
        internal void Deregister(Domains.Host host)
        {
            // Only the event is raised here; removing the host from the table is left to whatever
            // handles the event or calls this method.
            PriroraAssert.Assert(host != null);

            // Subscribers run synchronously on this thread, so an exception in a handler
            // propagates to the caller of Deregister.
            OnHostIdDeallocated(new HostIdAllocationEventArgs(host.Address.HostID));
        }
        #endregion
        /// <summary>
        /// Gets all the <see cref="Domains.Host"/>s managed by this instance.
        /// </summary>
        public Domains.Host[] AllHosts => m_netTable.Hosts.ToArray();

        /// <summary>
        /// Gets the <see cref="Domains.Host"/> with the given <paramref name="hostId"/>.
        /// </summary>
        /// <param name="hostId">The <see cref="HostID"/>.</param>
        /// <returns>
        /// A <see cref="Domains.Host"/>.
        /// </returns>
        public Domains.Host GetHostById(HostID hostId)
        {
            // The default HostID is rejected because it never identifies a registered host.
            PriroraAssert.Assert(hostId != HostID.Default);

            // Returns null when the address is empty or holds a domain that is not a Host.
            return m_netTable.GetDomain(new Address(hostId)) as Domains.Host;
        }

        /// <summary>
        /// Gets the ID of the host with the given <paramref name="deviceId"/>.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <returns>
        /// The <see cref="HostID"/> of the corresponding <see cref="Domains.Host"/>.
        /// </returns>
        public HostID GetHostId(DeviceID deviceId)
        {
            // Delegates entirely to the table, so the result for an unknown device is whatever the
            // table returns.
            return m_netTable.GetHostId(deviceId);
        }

        /// <summary>
        /// Updates the <see cref="HostsManager"/> such that the given <paramref name="hostDomain"/> has
        /// the given new <see cref="DeviceID"/> and vice versa.
        /// </summary>
        /// <param name="hostDomain">The <see cref="Domains.Host"/> to update.</param>
        /// <param name="newDeviceId">The new <see cref="DeviceID"/> for the <see cref="Domains.Host"/>.</param>
        /// <returns>
        /// <c>true</c> If the given <paramref name="hostDomain"/> is in the <see cref="NetTable"/> and has
        /// been updated accordingly.
        /// <c>false</c> If the given <paramref name="hostDomain"/> is not part of the NetTable.
        /// </returns>
        public bool UpdateDeviceId(
            Domains.Host hostDomain,
            DeviceID newDeviceId)
        {
            // A null argument would throw at the Address read below.
            PriroraAssert.Assert(hostDomain != null);

            // Pattern matching is safe against null values:
            // ReSharper disable once PatternAlwaysMatches
            if (!(m_netTable.GetDomain(hostDomain.Address) is Domains.Host host))
            {
                return false;
            }

            // Another Host object at the same address must not have its DeviceID changed through
            // this instance, so only the exact object held by the table is updated.
            if (!ReferenceEquals(host, hostDomain))
            {
                return false;
            }

            // No duplicate check is made, so two hosts can end up with the same DeviceID, which
            // IsDeviceRegistered then reports as registered.
            hostDomain.DeviceID = newDeviceId;
            return true;
        }
        /// <summary>
        /// Called when a host is de-registered from this manager, passing the <see cref="HostID"/> 
        /// which should be de-allocated.
        /// </summary>
        /// <remarks>
        /// Any registered handlers will run on the same thread that triggered the event.
        /// That is, the thread that de-registered the host.
        /// </remarks>
        public event EventHandler<HostIdAllocationEventArgs> HostIDDeallocated
        {
            // A lock-free compare-and-swap loop: delegates are immutable, so the combined delegate
            // replaces the field only if no other thread changed it since it was read; otherwise
            // the loop retries with the newer value.
            add
            {
                var threadSafeEnsemble = m_hostIdDeallocated;
                EventHandler<HostIdAllocationEventArgs> assumed;
                do
                {
                    assumed = threadSafeEnsemble;
                    var value1 = (EventHandler<HostIdAllocationEventArgs>) Delegate.Combine(assumed, value);
                    threadSafeEnsemble = Interlocked.CompareExchange(ref m_hostIdDeallocated, value1, assumed);
                } while (!ReferenceEquals(threadSafeEnsemble, assumed));
            }
            // Same retry loop as add; removing a handler that was never added leaves the delegate
            // unchanged and still succeeds.
            remove
            {
                var raiseSafe = m_hostIdDeallocated;
                EventHandler<HostIdAllocationEventArgs> assumption;
                do
                {
                    assumption = raiseSafe;
                    var value1 = (EventHandler<HostIdAllocationEventArgs>) Delegate.Remove(assumption, value);
                    raiseSafe = Interlocked.CompareExchange(ref m_hostIdDeallocated, value1, assumption);
                } while (!ReferenceEquals(raiseSafe, assumption));
            }
        }

        /// <summary>
        /// Raises the <see cref="HostIDDeallocated"/> event if there are subscribers.
        /// </summary>
        /// <param name="args">The information about the ID being de-registered.</param>
        private void OnHostIdDeallocated(HostIdAllocationEventArgs args)
        {
            // The null-conditional reads the field once, so a concurrent unsubscribe cannot cause
            // a null call between the check and the invoke.
            m_hostIdDeallocated?.Invoke(this, args);
        }
    }
}
