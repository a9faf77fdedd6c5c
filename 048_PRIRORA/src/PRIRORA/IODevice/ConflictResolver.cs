/*
 * Settles a conflict for one device index on a host, where the host keeps a hosted device and may
 * keep a conflicting device under the same index. Callers pick an action through ResolveConflict
 * or call the accept or reject method directly. Accepting moves the conflicting device into the
 * hosted collection in place of the current one; rejecting removes and disposes the conflicting
 * device. Each call reads the host's collections afresh, so the resolver holds no device state of
 * its own. After Dispose the host reference is dropped, and the action methods and ToString throw
 * ObjectDisposedException.
 */
namespace PRIRORA.IODevice
{
    using System;
    using System.Diagnostics;

    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.NetworkTypes.IODevice.Conflict;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    using Action = PRIRORA.NetworkTypes.IODevice.Conflict.Action;

    public class ConflictResolver : IDisposable
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource(
            "IODevice.ConflictResolver",
            SourceLevels.Information);

        /// <summary>
        /// Shared counter behind InstanceId: the first resolver gets 1, the next 2, and so on, so
        /// trace lines from different resolvers can be told apart.
        /// </summary>
        private static int globalId = 1;
        private IHostsDevices host;

        public int InstanceId { get; } = globalId++;

        private readonly int deviceIndex;
        private volatile bool isDisposed;

        public ConflictResolver(IHostsDevices devicesHost, int indexOnHost)
        {
            host = devicesHost;
            deviceIndex = indexOnHost;
        }

        /// <summary>
        /// Actions other than accept and reject return Status.Error without touching the host. The
        /// closing trace sits in the finally block, so it is written on return and on exception
        /// alike.
        /// </summary>
        public Status ResolveConflict(Action action)
        {
            EnsureObjectIsValid();
            Trace.TraceEvent(TraceEventType.Verbose, InstanceId, "{0} ResolveConflict({1})", this, action);
            try
            {
                switch (action)
                {
                    case Action.AcceptConflictingDevice:
                        return AcceptConflictingDevice();
                    case Action.RejectConflictingDevice:
                        return RejectConflictingDevice();
                    default:
                        return Status.Error;
                }
            }
            finally
            {
                Trace.TraceEvent(
                    TraceEventType.Verbose, InstanceId, "{0} ~ResolveConflict({1})", this, action);
            }
        }


        public Status AcceptConflictingDevice()
        {
            EnsureObjectIsValid();

            var conflictingDevice = this.host.ConflictingDevices.GetDevice(this.deviceIndex);
            if (null == conflictingDevice)
            {
                Trace.TraceEvent(
                    TraceEventType.Verbose, InstanceId,
                    "{0} AcceptConflictingDevice(): no conflict", this);
                return Status.NoConflict;
            }

            // The current hosted device is removed with the Try policy before the conflicting one
            // is taken out. If that removal is refused, the method returns Error while the
            // conflicting device is still in its collection.
            var existingDevice = this.host.HostedDevices.GetDevice(this.deviceIndex);
            if (null != existingDevice)
            {
                if (DeviceCollection.Result.Success != this.host.HostedDevices.Remove(
                    existingDevice, DeviceCollection.RemovalPolicy.Try))
                {
                    Trace.TraceEvent(
                        TraceEventType.Warning, InstanceId,
                        "{0} AcceptConflictingDevice(): could not remove hosted device \"{1}\" ",
                        this, existingDevice);
                    return Status.Error;
                }

                Trace.TraceEvent(
                    TraceEventType.Verbose, InstanceId,
                    "{0} AcceptConflictingDevice(): removed hosted device \"{1}\" ",
                    this, existingDevice);
                // Disposed only once its removal has succeeded, so a refused removal leaves it in
                // service.
                existingDevice.Dispose();
            }

            // ActionInhibited is treated as unexpected under the Force policy: it trips the assert
            // and then continues down the Success path.
            switch (this.host.ConflictingDevices.Remove(conflictingDevice, DeviceCollection.RemovalPolicy.Force))
            {
                case DeviceCollection.Result.NoDevice:
                    Trace.TraceEvent(
                        TraceEventType.Verbose, InstanceId,
                        "{0} AcceptConflictingDevice(): no conflict", this);
                    return Status.NoConflict;
                default:
                    throw new ArgumentOutOfRangeException();
                case DeviceCollection.Result.ActionInhibited:
                    PriroraAssert.Assert(false);
                    goto case DeviceCollection.Result.Success;
                case DeviceCollection.Result.Success:
                    // If the hosted collection refuses the device, it is disposed rather than put
                    // back among the conflicting devices. Any hosted device removed above also
                    // stays disposed.
                    if (!this.host.HostedDevices.Add(conflictingDevice, false))
                    {
                        Trace.TraceEvent(
                            TraceEventType.Error, InstanceId,
                            "{0} failed to accept conflicting device \"{1}\"", this, conflictingDevice);
                        conflictingDevice.Dispose();
                        return Status.Error;
                    }

                    Trace.TraceEvent(
                        TraceEventType.Information, InstanceId,
                        "{0} accepted conflicting device \"{1}\"", this, conflictingDevice);
                    return Status.Success;
            }
        }

        public Status RejectConflictingDevice()
        {
            EnsureObjectIsValid();
            // The out parameter carries the removed device. An ActionInhibited result is not
            // treated as a fault here: it is traced at Information level and reported as Error.
            switch (this.host.ConflictingDevices.RemoveAtIndex(
                this.deviceIndex, out var rejectedDevice, DeviceCollection.RemovalPolicy.Force))
            {
                case DeviceCollection.Result.NoDevice:
                    /* nothing to reject */
                    return Status.NoConflict;

                case DeviceCollection.Result.ActionInhibited:
                    /* someone blocked this action, we shall not panic */
                    Trace.TraceEvent(
                        TraceEventType.Information, InstanceId,
                        "{0} could not reject conflicting device \"{1}\": action inhibited",
                        this, rejectedDevice);
                    return Status.Error;

                default:
                    throw new ArgumentOutOfRangeException();

                case DeviceCollection.Result.Success:
                    Trace.TraceEvent(
                        TraceEventType.Information, InstanceId,
                        "{0} rejected conflicting device \"{1}\"", this, rejectedDevice);
                    // Only the Success result disposes the removed device; the other results
                    // return without disposing anything.
                    rejectedDevice.Dispose();
                    return Status.Success;
            }
        }

        public override string ToString()
        {
            // Guarded like the action methods, so formatting a disposed resolver throws. The text
            // holds the instance id, the host's own string and the device index.
            EnsureObjectIsValid();
            return $"ConflictResolver [{InstanceId}] @ {this.host}.{this.deviceIndex}";
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Repeat calls do nothing once the flag is set, and only the managed path clears the host
        /// reference. Because isDisposed is volatile, a disposal on one thread is seen by
        /// EnsureObjectIsValid on another.
        /// </summary>
        protected virtual void Dispose(bool canDisposeOfManagedResources)
        {
            if (!this.isDisposed)
            {
                if (canDisposeOfManagedResources)
                {
                    this.host = null;
                }

                this.isDisposed = true;
            }
        }

        [DebuggerStepThrough]
        private void EnsureObjectIsValid()
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(typeof(ConflictResolver).ToString());
            }
        }
    }
}
