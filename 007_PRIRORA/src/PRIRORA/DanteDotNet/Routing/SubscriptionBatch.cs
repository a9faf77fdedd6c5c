/*
 * Collects subscriptions for receive channels in three maps. Dante and AES67 subscriptions live in
 * two maps guarded by one lock, and the Add overloads keep any channel in at most one of them. A
 * third map of plain subscriptions is filled only by the dictionary constructor and is read
 * through Batch and Size without the lock. RxDevice reports the host device of the first entry
 * found, checking Dante, then AES67, then plain. The Dante and AES67 properties hand out copies,
 * so callers can iterate while others add.
 */
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    public class SubscriptionBatch : IProvidesSubscriptionBatch
    {
        readonly Dictionary<RxChannel, DanteSubscription> danteSubscriptions;
        readonly Dictionary<RxChannel, Aes67Subscription> aes67Subscriptions;
        readonly object stateLock = new object();

        public SubscriptionBatch()
        {
            this.danteSubscriptions = new Dictionary<RxChannel, DanteSubscription>();
            this.aes67Subscriptions = new Dictionary<RxChannel, Aes67Subscription>();
        }

        /// <summary>
        /// A batch of plain subscriptions of channels of one device, to be sent as one
        /// <see cref="BatchSubscriptionRequest"/>.
        /// </summary>
        public SubscriptionBatch(IDictionary<RxChannel, Subscription> subscriptions) : this()
        {
            foreach (var pair in subscriptions)
            {
                // The field initializer has already created this map when the body runs. Keys
                // coming from a dictionary are unique, so Add meets no duplicate here.
                this.subscriptions.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Neither the Add overloads nor Clear touch this map.
        /// </summary>
        readonly Dictionary<DanteFacade.Routing.RxChannel, Subscription> subscriptions = new Dictionary<DanteFacade.Routing.RxChannel, Subscription>();

        /// <summary>The plain subscriptions of the batch by receive channel.</summary>
        public Dictionary<DanteFacade.Routing.RxChannel, Subscription> Batch => this.subscriptions;

        /// <summary>How many plain subscriptions the batch holds.</summary>
        public int Size => this.subscriptions.Count;

        public RoutingDevice RxDevice
        {
            get
            {
                lock (this.stateLock)
                {
                    // Dictionary does not define which entry First returns, so the answer is only
                    // meaningful when every channel shares one host device.
                    if (this.danteSubscriptions.Count > 0)
                    {
                        var keyValuePair = this.danteSubscriptions.First();
                        return keyValuePair.Key.HostDevice;
                    }

                    if (this.aes67Subscriptions.Count > 0)
                    {
                        return this.aes67Subscriptions.First().Key.HostDevice;
                    }

                    if (this.subscriptions.Count > 0)
                    {
                        return ((RxChannel)this.subscriptions.First().Key).HostDevice;
                    }
                }

                // An empty batch has no receiving device.
                return null;
            }
        }

        public bool AnyDanteSubscriptions()
        {
            lock (this.stateLock)
            {
                return this.danteSubscriptions.Count > 0;
            }
        }

        public bool AnyAes67Subscriptions()
        {
            lock (this.stateLock)
            {
                return this.aes67Subscriptions.Count > 0;
            }
        }

        public void Add(RxChannel rxChannel, DanteSubscription subscription)
        {
            lock (this.stateLock)
            {
                // The indexer overwrites an earlier Dante entry, and removing the AES67 entry
                // means the most recent Add for a channel wins.
                this.danteSubscriptions[rxChannel] = subscription;
                this.aes67Subscriptions.Remove(rxChannel);
            }
        }

        public void Add(RxChannel rxChannel, Aes67Subscription aes67Subscription)
        {
            lock (this.stateLock)
            {
                // Mirror of the Dante overload. An AES67 subscription displaces any Dante one for
                // the channel.
                this.danteSubscriptions.Remove(rxChannel);
                this.aes67Subscriptions[rxChannel] = aes67Subscription;
            }
        }

        public Dictionary<RxChannel, DanteSubscription> DanteSubscriptions
        {
            get
            {
                lock (this.stateLock)
                {
                    // Copied under the lock, so the caller's dictionary does not change with later
                    // Add or Clear calls.
                    return this.danteSubscriptions.ToDictionary(pair => pair.Key, pair => pair.Value);
                }
            }
        }

        public Dictionary<RxChannel, Aes67Subscription> Aes67Subscriptions
        {
            get
            {
                lock (this.stateLock)
                {
                    return this.aes67Subscriptions.ToDictionary(pair => pair.Key, pair => pair.Value);
                }
            }
        }

        public void Clear()
        {
            lock (this.stateLock)
            {
                // The plain subscriptions map is left as it is.
                this.danteSubscriptions.Clear();
                this.aes67Subscriptions.Clear();
            }
        }
    }
}
