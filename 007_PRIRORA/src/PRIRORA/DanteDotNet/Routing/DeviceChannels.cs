using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.DanteDotNet.Routing
{
    // Base class for container classes which encapsulate device channel collections
    public abstract class DeviceChannels<TChannel>
                where TChannel : DanteFacade.Routing.Channel
    {
        #region Construction

        // A closure provided by RoutingDevice that knows how to retrieve channel
        // handles from the corresponding device service
        private readonly Func<IntPtr[]> m_channelHandleProvider;

        /// <summary>
        /// The provider is called under m_sync on every refresh, so it must not take locks that
        /// client threads hold while reading this collection.
        /// </summary>
        protected DeviceChannels(Func<IntPtr[]> getChannelHandles)
        {
            m_channelHandleProvider = getChannelHandles;
        }

        #endregion

        #region EventHandler implementation

        // Indicates whether we have obtained any channels since our last transition
        // to disconnected state
        public bool HasObtainedChannels { get; private set; }

        // Backing delegate for the HasObtainedChannelsChanged event
        private EventHandler m_HasObtainedChannelsChanged;

        // Subscribe receive notifications for occurences when HasObtainedChannels
        // changes.  Attempt to make this event thread-safe.
        public event EventHandler HasObtainedChannelsChanged
        {
            add
            {
                // Lock-free subscribe: retry the combine until no other thread has swapped the
                // delegate between our read and CompareExchange.
                EventHandler callback;
                EventHandler srcCallback = m_HasObtainedChannelsChanged;
                do
                {
                    callback = srcCallback;
                    EventHandler newCallback = (EventHandler)System.Delegate.Combine(callback, value);
                    srcCallback = Interlocked.CompareExchange(ref m_HasObtainedChannelsChanged,
                                                              newCallback, callback);
                }
                while (srcCallback != callback);
            }
            
            remove
            {
                EventHandler callback;
                EventHandler srcCallback = m_HasObtainedChannelsChanged;
                do
                {
                    // Same compare-and-swap retry as add; removing a handler that is not
                    // subscribed leaves the list unchanged.
                    callback = srcCallback;
                    EventHandler newCallback =
                                (EventHandler)System.Delegate.Remove(callback, value);
                    srcCallback = Interlocked.CompareExchange(ref m_HasObtainedChannelsChanged,
                                                              newCallback, callback);
                }
                while (srcCallback != callback);
            }
        }

        // Notifies subscribers that a HasObtainedChannelsChanged event has occurred.
        private void OnHasObtainedChannelsChanged()
        {
            // Copy to a local first so a concurrent unsubscribe cannot null the field between the
            // check and the invoke.
            EventHandler ohcc = m_HasObtainedChannelsChanged;
            ohcc?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Channels collection

        // Channel objects are added and replaced as appropriate during a RefreshChannels
        // operation. All such modifications to the collection contents take place
        // synchronously while the containing RoutingDevice has its ChannelOperation
        // Mutex held.
        // Client access to the collection contents may be occurring asynchronously on
        // a different thread. Therefore, client access should lock on the m_sync member.

        // All access to m_channels should be be synchronized
        private Dictionary<int, TChannel> m_channels = new Dictionary<int, TChannel>();

        // Collection of Channel objects which this Device contains.
        public TChannel[] AllChannels
        {
            get
            {
                lock (m_sync)
                {
                    // Returns a snapshot copy so callers can iterate without holding m_sync while
                    // refreshes replace the dictionary.
                    return m_channels.Values.ToArray();
                }
            }
        }

        // Returns a channel object identified by given name
        public TChannel GetChannelByName(string name)
        {
            lock (m_sync)
            {
                // Linear scan; with duplicate names the first value in dictionary order wins, and
                // a null name matches a channel whose Name is null.
                return m_channels.Values.FirstOrDefault(channel => channel.Name == name);
            }
        }

        // Returns a channel object identified by given Dante "Index"
        public TChannel GetChannelByIndex(UInt32 index)
        {
            TChannel channel;
            lock (m_sync)
            {
                // Index is stored as int, so a uint above int.MaxValue wraps to a negative key and
                // simply finds nothing.
                return m_channels.TryGetValue((int)index, out channel) ? channel : default(TChannel);
            }
        }

        // Retrieves a channel selected by given predicate
        protected TChannel GetChannel(Func<TChannel, bool> predicate)
        {
            lock (m_sync)
            {
                return m_channels.Values.FirstOrDefault(predicate);
            }
        }

        // Apply the supplied callback at every channel in the collection.  Because
        // this function iterates over the collection under a lock, be sure you know
        // what you are doing if the callback does things like re-acquiring locks,
        // changing collection contents, or anything which could block for extended
        // periods of time.
        protected void ForAllChannels(Action<TChannel> callback)
        {
            lock (m_sync)
            {
                foreach (var channel in m_channels.Values)
                {
                    callback(channel);
                }
            }
        }
        #endregion

        #region Internal

        // Called in the aftermath of a DeviceRefreshChannels operation, updates the
        // internal collection of channel objects with the latest channel info.
        internal void OnRefreshChannelsComplete()
        {
            bool isObtainedChannels;
            lock (m_sync)
            {
                // A null handle array means no channel info; the collection is emptied and
                // HasObtainedChannels is left untouched.
                var channelHandles = m_channelHandleProvider();
                if (channelHandles == null)
                {
                    m_channels = new Dictionary<int, TChannel>();
                    return;
                }

                // The whole dictionary is replaced rather than edited, so readers holding the old
                // instance see a consistent set.
                m_channels =
                    channelHandles
                        .Select(GetChannelByHandle)
                        .Where(channel => channel != null)
                        .Select((channel, index) =>
                        {
                            channel.Index = index;
                            return channel;
                        })
                        .ToDictionary(channel => channel.Index,
                                      channel => channel);

                foreach (var channel in m_channels.Values.Where(channel => channel != null))
                {
                    channel.RefreshProperties();
                }

                // Channels count as obtained once every one has a nonempty name; an empty list
                // also counts, so a device with no channels still signals.
                isObtainedChannels = m_channels.Values.All(channel => !string.IsNullOrEmpty(channel.Name)) || m_channels.Count == 0;
            }

            // The event fires outside m_sync so subscribers can query the collection without
            // deadlocking; it only fires on the false-to-true transition.
            if (!HasObtainedChannels && isObtainedChannels)
            {
                HasObtainedChannels = true;
                OnHasObtainedChannelsChanged();
            }
        }

        // Called just after a DeviceDisconnect operation, clears all stored channel
        // info because we know it is no longer accurate.  This not only releases
        // references to RxChannel and TxChannel objects until they can receive new
        // DeviceChannel info from the await operation (~up to 50 msecs) but also keeps
        // the collections from retaining useless stale information in the interim.
        internal void OnDisconnect()
        {
            lock (m_sync)
            {
                // Channels are disposed before clearing, which also removes them from the
                // RxChannel and TxChannel handle caches so the next refresh builds fresh objects.
                foreach (var disposableChannel in m_channels.Values.OfType<IDisposable>())
                {
                    disposableChannel.Dispose();
                }

                m_channels.Clear();
            }

            // Fires only on the true-to-false transition, and outside the lock, mirroring
            // OnRefreshChannelsComplete.
            if (HasObtainedChannels)
            {
                HasObtainedChannels = false;
                OnHasObtainedChannelsChanged();
            }
        }
        #endregion

        #region Object override and properties

        public override string ToString()
        {
            lock (m_sync)
            {
                return $"{Description} [count: {m_channels.Count}]";
            }
        }

        public string ToVerboseString()
        {
            var sbuilder = new System.Text.StringBuilder();
            lock (m_sync)
            {
                // Output looks like "RX channels [2]:" followed by one " key: details" line per
                // channel.
                sbuilder.Append(Description).Append(" [").Append(m_channels.Count).AppendLine("]:");
                foreach (var kvp in m_channels)
                {
                    sbuilder.Append(" ").Append(kvp.Key).Append(": ").Append(kvp.Value.ToVerboseString());
                    sbuilder.AppendLine();
                }
            }

            return sbuilder.ToString();
        }

        public abstract string Description { get; }
        /// <summary>
        /// May return null; OnRefreshChannelsComplete drops null results before indexing.
        /// </summary>
        protected abstract TChannel GetChannelByHandle(IntPtr channelHandle);

        // All access to m_channels should be be synchronized
        // do not hold this lock while calling into control code
        private readonly object m_sync = new object();


        #endregion

    }  // end class DeviceChannels
}  // end namespace PRIRORA.DanteDotNet.Routing
