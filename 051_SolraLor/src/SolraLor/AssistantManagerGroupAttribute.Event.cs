/*
 * Exposes two events, RegisteredAffinity and DeregisteredAffinity, and relays the mapping object's
 * own mapped and unmapped events into them. The constructor in the other part of this class
 * subscribes HandleMapped and HandleUnmapped to the mapping. As a result, each accepted mapping or
 * removal is raised again here, with this object as sender and the same event arguments.
 * Subscriptions are kept in private delegate fields that are updated without a lock.
 */
#region

using System;
using System.Threading;
using PRIRORA.SolraLor.Domains;

#endregion

namespace SolraLor
{
    internal sealed partial class AssistantManagerGroupAttribute
    {
        /// <summary>
        /// Backing delegate for RegisteredAffinity; it stays null while nobody is subscribed.
        /// </summary>
        private EventHandler<MappingEventArgs> registeredAffinity;

        public event EventHandler<MappingEventArgs> RegisteredAffinity
        {
            add
            {
                var eventHandler = registeredAffinity;
                EventHandler<MappingEventArgs> comparand;
                do
                {
                    // The loop retries until no other thread has changed the field between the
                    // read and the swap. CompareExchange returns the value it found, and a
                    // mismatch with comparand means the combined delegate was built from stale
                    // state.
                    comparand = eventHandler;
                    var value2 = (EventHandler<MappingEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref registeredAffinity, value2, comparand);
                } while (eventHandler != comparand);
            }
            remove
            {
                var eventHandler = registeredAffinity;
                EventHandler<MappingEventArgs> comparand;
                do
                {
                    comparand = eventHandler;
                    var value2 = (EventHandler<MappingEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref registeredAffinity, value2, comparand);
                } while (eventHandler != comparand);
            }
        }

        private void OnRegisteredAffinity(MappingEventArgs e)
        {
            // Reading the field into a local first means a concurrent remove that sets the field
            // to null cannot cause a null invocation between the check and the call.
            EventHandler<MappingEventArgs> eventHandler = registeredAffinity;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        private EventHandler<MappingEventArgs> deregisteredAffinity;

        public event EventHandler<MappingEventArgs> DeregisteredAffinity
        {
            add
            {
                var eventHandler = deregisteredAffinity;
                EventHandler<MappingEventArgs> comparand;
                do
                {
                    comparand = eventHandler;
                    var value2 = (EventHandler<MappingEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref deregisteredAffinity, value2, comparand);
                } while (eventHandler != comparand);
            }
            remove
            {
                var eventHandler = deregisteredAffinity;
                EventHandler<MappingEventArgs> comparand;
                do
                {
                    comparand = eventHandler;
                    var value2 = (EventHandler<MappingEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref deregisteredAffinity, value2, comparand);
                } while (eventHandler != comparand);
            }
        }

        private void OnDeregisteredAffinity(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> eventHandler = deregisteredAffinity;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// When the change comes through Register or Deregister, this runs while their write lock
        /// is still held, so subscribers are called inside the lock.
        /// </summary>
        private void HandleMapped(Object sender, MappingEventArgs e)
        {
            OnRegisteredAffinity(e);
        }

        private void HandleUnmapped(Object sender, MappingEventArgs e)
        {
            OnDeregisteredAffinity(e);
        }
    }
}
