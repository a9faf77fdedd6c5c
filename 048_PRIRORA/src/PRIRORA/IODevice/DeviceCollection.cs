/*
 * Holds device drivers keyed by their integer index on the host, guarding the dictionary with a
 * reader-writer lock so that lookups, snapshot enumeration and filtered queries can run alongside
 * adds and removals. Add, Remove, RemoveAtIndex and RemoveAll change the dictionary through
 * CoreAdd and CoreRemove inside the lock, then raise AddedDevice, RemovedDevice and
 * CollectionChanged once the lock scope has ended. CoreAdd and CoreRemove also attach and detach
 * the collection from each driver's integration, settings and firmware events, which are re-raised
 * as collection-level events. The Try removal policy refuses drivers that are both online and
 * auto-detected, while Force removes them regardless.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice
{
    public sealed class DeviceCollection : IEnumerable<DeviceDriverBase>
    {
        /// <summary>
        /// One trace source is shared by every instance, and each entry is tagged with the
        /// collection's ToString so that output from several collections can be told apart.
        /// </summary>
        private static readonly SeverityTraceSource _traceSource = new SeverityTraceSource( "IODevice.DeviceCollection" );

        public static SeverityTraceSource Trace
        {
            get { return _traceSource; }
        }


        /// <summary>
        /// Filters by runtime type through OfType and then by the predicate, with the predicate
        /// running inside the Read scope. The result is a new set, so later changes to the
        /// collection do not affect it.
        /// </summary>
        public HashSet<TDeviceDriver> GetDeviceDrivers<TDeviceDriver>( Func<TDeviceDriver, bool> predicate ) where TDeviceDriver : DeviceDriverBase
        {
            using ( deviceLock.Read() )
                return new HashSet<TDeviceDriver>( devices.Values.OfType<TDeviceDriver>().Where( predicate ) );
        }


        public DeviceDriverBase GetDevice( int index )
        {
            using ( deviceLock.Read() )
                return devices.TryGetValueOrDefault( index );
        }


        /// <summary>
        /// A driver is detachable when it is offline or was added manually. For example, one that
        /// is online and auto-detected gives false, so Try removals return ActionInhibited for it,
        /// while Force ignores this check.
        /// </summary>
        public bool DeviceIsDetachable( DeviceDriverBase device )
        {
            return !device.IsOnline || !device.WasAutoDetected;
        }

        public enum RemovalPolicy
        {
            Try,
            Force
        }

        public enum Result
        {
            NoDevice,
            ActionInhibited,
            Success,
        }


        /// <summary>
        /// With replaceSimilar, a driver already at the same index is evicted only when its
        /// Classification differs. If the classification matches, the slot stays occupied and
        /// CoreAdd fails, so the method returns false.
        /// </summary>
        internal bool Add( DeviceDriverBase device, bool replaceSimilar = false )
        {
            _traceSource.TraceEvent( TraceEventType.Start, 0, "{0} Add(\"{1}\")", this, device );
            try
            {
                DeviceDriverBase removedDevice = null;
                using ( deviceLock.Write() )
                {
                    if ( replaceSimilar )
                    {
                        // remove a device of another classification in the same location
                        removedDevice = devices.TryGetValueOrDefault( (int)device.IndexOnHost );
                        // If we get past CoreAdd with removedDevice non-null, the old driver must
                        // have been evicted here, because otherwise its index would still be
                        // occupied and CoreAdd would have failed.
                        if ( (removedDevice != null) && !removedDevice.Classification.Equals( device.Classification ) )
                        {
                            if ( !CoreRemove( removedDevice ) )
                                _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} CoreAdd({1}): unable to replace device at {2}", this, device, device.IndexOnHost );
                        }
                    }

                    if ( !CoreAdd( device ) )
                    {
                        _traceSource.TraceEvent( TraceEventType.Warning, 0, "{0} Add(\"{1}\") failed to add to collection", this, device );
                        return false;
                    }
                }

                // Events are raised after the Write scope so that handlers do not run inside the
                // lock. With the default no-recursion policy of ReaderWriterLockSlim, a handler
                // calling back into GetDevice while the lock was held would throw.
                OnAddedDevice( new DeviceEventArgs( device ) );
                if ( removedDevice != null )
                {
                    OnRemovedDevice( new DeviceEventArgs( removedDevice ) );
                    // A driver evicted by replacement is disposed here, after its RemovedDevice
                    // handlers have run. Remove and RemoveAtIndex do not dispose the drivers they
                    // remove.
                    removedDevice.Dispose();
                }

                OnCollectionChanged();
                return true;
            }
            finally
            {
                _traceSource.TraceEvent( TraceEventType.Stop, 0, "{0} Add(\"{1}\")", this, device );
            }
        }


        public Result Remove( DeviceDriverBase device, RemovalPolicy removalPolicy )
        {
            _traceSource.TraceEvent( TraceEventType.Start, 0, "{0} Remove(\"{1}\")", this, device );
            try
            {
                // first check if the source is supposed to be removed
                deviceLock.EnterUpgradeableReadLock();
                try
                {
                    if ( (removalPolicy == RemovalPolicy.Try) && !DeviceIsDetachable( device ) )
                        return Result.ActionInhibited;

                    // remove source
                    using ( deviceLock.Write() )
                    {
                        // CoreRemove reports failure when the instance is not in the collection,
                        // and that is surfaced as NoDevice.
                        if ( !CoreRemove( device ) )
                            return Result.NoDevice;
                    }
                }
                finally
                {
                    deviceLock.ExitUpgradeableReadLock();
                }

                // device was removed..
                _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} Remove(\"{1}\"): removed device", this, device );

                // report device was removed
                OnRemovedDevice( new DeviceEventArgs( device ) );
                OnCollectionChanged();

                return Result.Success;
            }
            finally
            {
                _traceSource.TraceEvent( TraceEventType.Stop, 0, "{0} Remove(\"{1}\")", this, device );
            }
        }


        /// <summary>
        /// The removed driver is returned through device even when removal is inhibited, so callers
        /// can see what blocked it. It is null only when the index held nothing.
        /// </summary>
        public Result RemoveAtIndex( int index, out DeviceDriverBase device, RemovalPolicy removalPolicy )
        {
            _traceSource.TraceEvent( TraceEventType.Start, 0, "{0} RemoveAtIndex({1})", this, index );
            try
            {
                // find device and then
                // check if the source is supposed to be removed
                deviceLock.EnterUpgradeableReadLock();
                try
                {
                    device = devices.TryGetValueOrDefault( index );
                    // A missing index yields null here, and that is reported as NoDevice before
                    // the policy is checked.
                    if ( device == null )
                    {
                        _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} RemoveAtIndex({1}): no device at index", this, index );
                        return Result.NoDevice;
                    }
                    else if ( (removalPolicy == RemovalPolicy.Try) && !DeviceIsDetachable( device ) )
                    {
                        _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} RemoveAtIndex({1}): removal of \"{2}\" was prohibited", this, index, device );
                        return Result.ActionInhibited;
                    }

                    // remove source
                    using ( deviceLock.Write() )
                        CoreRemove( device );
                }
                finally
                {
                    deviceLock.ExitUpgradeableReadLock();
                }

                // device was removed..
                _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} RemoveAtIndex({1}): removed \"{2}\"", this, index, device );


                // report device was removed
                OnRemovedDevice( new DeviceEventArgs( device ) );
                OnCollectionChanged();

                return Result.Success;
            }
            finally
            {
                _traceSource.TraceEvent( TraceEventType.Stop, 0, "{0} RemoveAtIndex({1})", this, index );
            }
        }


        /// <summary>
        /// Returns the drivers chosen for removal, which is every driver under Force or only the
        /// detachable ones under Try. For example, with three drivers of which one is online and
        /// auto-detected, Try removes and returns the other two. Callers receive the drivers
        /// undisposed.
        /// </summary>
        internal DeviceDriverBase[] RemoveAll( RemovalPolicy removalPolicy )
        {
            _traceSource.TraceEvent( TraceEventType.Start, 0, "{0} RemoveAll({1})", this, removalPolicy );

            try
            {
                DeviceDriverBase[] removedDevices;
                using ( deviceLock.Write() )
                {
                    // The count is taken before removing, so the comparison after the loop can
                    // tell whether anything actually left the dictionary.
                    int count = devices.Count;
                    removedDevices = (removalPolicy == RemovalPolicy.Force) ? devices.Values.ToArray() : devices.Values.Where( DeviceIsDetachable ).ToArray();
                    // An empty selection returns at once without raising any events.
                    if ( removedDevices.Length == 0 )
                        return removedDevices;
                    else
                        _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} RemoveAll({1}): Attempting to remove {2} devices", this, removalPolicy, count );

                    foreach ( var device in removedDevices )
                    {
                        _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} RemoveAll({1}): removing \"{2}\"", this, removalPolicy, device );
                        CoreRemove( device );
                    }

                    // If the count did not change, nothing was removed, so no events are raised,
                    // but the selected array is still returned.
                    if ( devices.Count == count )
                    {
                        _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} RemoveAll({1}): no devices removed", this, removalPolicy );
                        return removedDevices;
                    }
                }

                // report devices were removed
                foreach ( var device in removedDevices )
                    OnRemovedDevice( new DeviceEventArgs( device ) );
                OnCollectionChanged();

                return removedDevices;
            }
            finally
            {
                _traceSource.TraceEvent( TraceEventType.Stop, 0, "{0} RemoveAll({1})", this, removalPolicy );
            }
        }


        /// <summary>
        /// Callers must be inside the Write scope. A driver is rejected if its index is already
        /// taken, or if the same instance is already stored under another key; the second check
        /// scans all values.
        /// </summary>
        private bool CoreAdd( DeviceDriverBase device )
        {
            if ( devices.ContainsKey( (int)device.IndexOnHost ) )
            {
                _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} CoreAdd({1}): already has a device at {2}", this, device, device.IndexOnHost );

                return false;
            }
            if ( devices.ContainsValue( device ) )
            {
                _traceSource.TraceEvent( TraceEventType.Error, 0, "{0} CoreAdd({1}): already in collection", this, device );
                return false;
            }

            devices.Add( (int)device.IndexOnHost, device );

            // These subscriptions are what let the collection re-raise per-driver events, and
            // CoreRemove detaches the same three handlers.
            device.IntegratedIntoEnvironment += OnHostedDeviceIntegrated;
            device.SettingsChanged += OnDevice_SettingsChanged;
            device.FirmwareVersionsChanged += OnFirmwareVersionsChanged;

            return true;
        }


        /// <summary>
        /// The instance is checked against the stored values first, and then the entry is removed
        /// by the driver's current IndexOnHost key.
        /// </summary>
        private bool CoreRemove( DeviceDriverBase device )
        {
            if ( !devices.ContainsValue( device ) )
            {
                _traceSource.TraceEvent( TraceEventType.Verbose, 0, "{0} CoreRemove({1}): device not in collection", this, device );
                return false;
            }

            if ( !devices.Remove( (int)device.IndexOnHost ) )
            {
                _traceSource.TraceEvent( TraceEventType.Error, 0, "{0} CoreRemove({1}): failed to remove device at {2}", this, device, device.IndexOnHost );
                return false;
            }

            device.IntegratedIntoEnvironment -= OnHostedDeviceIntegrated;
            device.SettingsChanged -= OnDevice_SettingsChanged;
            device.FirmwareVersionsChanged -= OnFirmwareVersionsChanged;

            return true;
        }


        private void OnHostedDeviceIntegrated( object sender, DeviceEventArgs e )
        {
            OnHostedDeviceIntegrated( e );
        }


        private void OnDevice_SettingsChanged( object sender, SettingsEventArgs e )
        {
            OnSettingsChanged( e );
        }


        /// <summary>
        /// The version arguments are dropped and only the sender is forwarded. A sender that is not
        /// a DeviceDriverBase arrives as a null device.
        /// </summary>
        private void OnFirmwareVersionsChanged( object sender, VersionListValueEventArgs e )
        {
            OnFirmwareVersionsChanged( new DeviceEventArgs( sender as DeviceDriverBase ) );
        }


        public event EventHandler<DeviceEventArgs> AddedDevice;

        private void OnAddedDevice( DeviceEventArgs e )
        {
            // The delegate is copied to a local so that an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation; the other raisers below
            // follow the same pattern.
            EventHandler<DeviceEventArgs> handler = AddedDevice;
            if ( handler != null )
                handler( this, e );
        }


        public event EventHandler<DeviceEventArgs> RemovedDevice;

        private void OnRemovedDevice( DeviceEventArgs e )
        {
            EventHandler<DeviceEventArgs> handler = RemovedDevice;
            if ( handler != null )
                handler( this, e );
        }


        public event EventHandler CollectionChanged;

        private void OnCollectionChanged()
        {
            EventHandler handler = CollectionChanged;
            if ( handler != null )
                handler( this, EventArgs.Empty );
        }


        public event EventHandler<DeviceEventArgs> HostedDeviceIntegrated;

        private void OnHostedDeviceIntegrated( DeviceEventArgs e )
        {
            EventHandler<DeviceEventArgs> handler = HostedDeviceIntegrated;
            if ( handler != null )
                handler( this, e );
        }


        public event EventHandler<SettingsEventArgs> SettingsChanged;

        /// <summary>
        /// The driver's SettingsEventArgs is passed on unchanged, but the sender becomes the
        /// collection.
        /// </summary>
        private void OnSettingsChanged( SettingsEventArgs e )
        {
            EventHandler<SettingsEventArgs> handler = SettingsChanged;
            if ( handler != null )
                handler( this, e );
        }


        public event EventHandler<DeviceEventArgs> FirmwareVersionsChanged;

        private void OnFirmwareVersionsChanged( DeviceEventArgs e )
        {
            EventHandler<DeviceEventArgs> handler = FirmwareVersionsChanged;
            if ( handler != null )
                handler( this, e );
        }


        /// <summary>
        /// Enumerates a list copied inside the Read scope, so callers can add or remove drivers
        /// while iterating without invalidating the enumerator. Changes made during iteration are
        /// not seen.
        /// </summary>
        public IEnumerator<DeviceDriverBase> GetEnumerator()
        {
            using ( deviceLock.Read() )
                return devices.Values.ToList().GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        /// <summary>
        /// Keys are each driver's IndexOnHost cast to int, so at most one driver can occupy a host
        /// index at a time.
        /// </summary>
        private readonly Dictionary<int, DeviceDriverBase> devices = new Dictionary<int, DeviceDriverBase>();
        /// <summary>
        /// Guards every access to devices. Remove and RemoveAtIndex enter it upgradeable and take
        /// the Write scope inside that.
        /// </summary>
        private readonly ReaderWriterLockSlim deviceLock = new ReaderWriterLockSlim();
    }
}
