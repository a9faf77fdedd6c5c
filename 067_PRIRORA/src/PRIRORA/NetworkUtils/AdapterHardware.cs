/*
 * Serves as the base for network-adapter hardware, keeping one AdapterConfig per NetAdapterId.
 * CreateAdapters builds these configs from the ids reported by the DetectionInfo object, so a
 * subclass must set DetectionInfo before calling it. CreateAdapters also routes DetectionInfo's
 * NetAdapterDetected event to the subclass's OnAdapterDetected. Subclasses implement
 * DetectAdapters and AllAdaptersDetectionFinished, and call OnAllAdaptersDetectionFinishedChanged
 * when detection ends. A handler that subscribes to the finished event after completion runs at
 * once; one that subscribes earlier is queued until the event fires. The slow-warning event
 * updates its delegate with a lock-free compare-and-swap loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using PRIRORA.Severity;
using PRIRORA.NetworkUtils.Platform;
using NetworkUtils;
using NetworkUtils.Platform;

namespace PRIRORA.NetworkUtils
{

    public abstract class AdapterHardware
    {
        /// <summary>
        /// Backing delegate for AdapterDetectionIsSlowWarning; it is changed only through the
        /// compare-and-swap loops below.
        /// </summary>
        private EventHandler adapterDetectionIsSlowWarning;

        private DetectionScope adapterDetectionScope;
        private static readonly SeverityTraceSource s_traced = new SeverityTraceSource("AdapterHardware", SourceLevels.Information);

        private AdapterDetection _detectionInfo;
        private readonly Dictionary<NetAdapterId, AdapterConfig> _networkAdapters = new Dictionary<NetAdapterId, AdapterConfig>();

        protected readonly object m_lock = new object();
        /// <summary>
        /// May be null, since the constructor argument defaults to null, so readers must check
        /// before using it.
        /// </summary>
        private readonly IEnumerable<NetAdapterId> _restorableAdapterIds;

        protected AdapterHardware(IEnumerable<NetAdapterId> restorableAdapterIds = null)
        {
            _restorableAdapterIds = restorableAdapterIds;
        }

        protected static SeverityTraceSource Trace
        {
            get { return s_traced; }
        }

        #region Base class virtual functions
        public event EventHandler AllAdaptersDetectionFinishedChanged
        {
            add
            {
                lock (m_lock)
                {
                    // The flag is checked and the handler is queued under one lock, so a
                    // subscriber cannot miss a completion that happens in between. The late
                    // handler runs synchronously on the subscribing thread while m_lock is held;
                    // Monitor locks are re-entrant, so a subclass getter that also takes m_lock
                    // does not deadlock.
                    if (AllAdaptersDetectionFinished)
                    {
                        value.Invoke(sender: this, e: EventArgs.Empty);
                    }
                    else
                    {
                        _idInitialized += value;
                    }
                }
            }
            remove
            {
                // Handlers can never be unsubscribed; every remove attempt throws.
                throw new InvalidOperationException();
            }
        }
        /// <summary>
        /// Holds the handlers registered before detection finished;
        /// OnAllAdaptersDetectionFinishedChanged invokes them.
        /// </summary>
        private event EventHandler _idInitialized;

        public event EventHandler AdapterDetectionIsSlowWarning
        {
            add 
            {
                EventHandler copy = adapterDetectionIsSlowWarning;
                EventHandler oldValue;
                // Takes a snapshot, combines it with the new handler, and stores the result only
                // if the field still equals the snapshot; otherwise it retries with the value
                // another thread wrote. Delegates are immutable, so the snapshot itself is never
                // altered.
                do
                {
                    oldValue = copy;
                    EventHandler newValue = (EventHandler) Delegate.Combine(oldValue, value);
                    copy = Interlocked.CompareExchange(ref adapterDetectionIsSlowWarning, newValue, oldValue);
                }
                while (copy != oldValue);
            }

            remove 
            {
                EventHandler copy = adapterDetectionIsSlowWarning;
                EventHandler oldValue;
                // Same retry loop as add, but removes the handler; removing one that is not
                // subscribed leaves the delegate unchanged.
                do
                {
                    oldValue = copy;
                    EventHandler newValue = (EventHandler) Delegate.Remove(oldValue, value);
                    copy = Interlocked.CompareExchange(ref adapterDetectionIsSlowWarning, newValue, oldValue);
                }
                while (copy != oldValue);
            }
        }

        /// <summary>
        /// This defines what the instance will do when Detect is called
        /// </summary>
        public DetectionScope AdapterDetectionScope
        {
            get { return adapterDetectionScope; }
            protected set { adapterDetectionScope = value; }
        }

        /// <summary>
        /// This determines whether or not all adapters have been detected
        /// </summary>
        public abstract bool AllAdaptersDetectionFinished { get; }

        public abstract void DetectAdapters(DetectionScope scope);

        #endregion
        /// <summary>
        /// Get an adapter by Id
        /// </summary>
        /// <param name="id"> The network adapter Id - see NetAdapterId </param>
        /// <returns> The adapter </returns>
        public AdapterConfig GetAdapterConfig(NetAdapterId id)
        {
            lock (m_lock)
            {
                // Returns null for any id that CreateAdapters did not create.
                return _networkAdapters.ContainsKey(id) ? _networkAdapters[id] : null;
            }
        }

        protected IEnumerable<AdapterConfig> GetAllAdapters()
        {
            lock (m_lock)
            {
                // This returns a WriteProtected colletion. It only allows an explicit upcast from Values into an IEnumerable
                // i.e. (IEnumerable) GetAllAdapter().Values   
                return _networkAdapters.Values;
            }
        }

        protected AdapterDetection DetectionInfo
        {
            get { return _detectionInfo; }
            set { _detectionInfo = value; }
        }

        protected IEnumerable<NetAdapterId> RestorableAdapterIds
        {
            get { return _restorableAdapterIds; }
        }

        /// <summary>
        /// Populates the hardware collection with unique network adapters
        /// </summary>
        protected void CreateAdapters()
        {
            // Must run only once per instance: a second call subscribes the handler again, and the
            // Add below throws on the ids that already exist.
            DetectionInfo.NetAdapterDetected += OnAdapterDetected;

            foreach (var adapterId in DetectionInfo.DetectableAdapterIds())
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0,
                    "CreateAdapters: creating adapter instance {0}", new object[] {adapterId});

                // add the network adapter to the local store
                _networkAdapters.Add(adapterId, new AdapterConfig(adapterId));
            }
        }

        protected void OnAllAdaptersDetectionFinishedChanged()
        {
            try
            {
                // Copying the delegate to a local keeps a concurrent unsubscribe from turning it
                // null between the check and the call.
                var copy = _idInitialized;
                if (copy != null)
                {
                    copy(sender: this, e: EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                // A handler exception is traced and swallowed, so it does not propagate into the
                // detection code that raised the event.
                Trace.TraceEvent(TraceEventType.Error, 0, String.Format("OnAllAdaptersDetectionFinishedChanged threw: {0}", e));
            }
        }

        /// <summary>
        /// Passes the sender and args through unchanged, so subscribers see the original raiser,
        /// such as a detection manager.
        /// </summary>
        protected void OnAdapterDetectionIsSlowWarning(object sender, EventArgs eventArgs)
        {
            try
            {
                var copy = adapterDetectionIsSlowWarning;
                if (copy != null)
                {
                    copy(sender, eventArgs);
                }
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, String.Format("OnAdapterDetectionIsSlowWarning threw: {0}", e));
            }
        }

        /// <summary>
        /// This is assumed to be on the initialisation of the implementing class
        /// </summary>
        protected abstract void OnAdapterDetected(object o, NetAdapterHwDetectionDataEventArgs e);

    }
}
