/*
 * Declares two PluginQueue subclasses. PaneScope asks its component lookup for components whose
 * state is not synchronised and calls SynchroniseState on each one, between StartBuffering and
 * StopBuffering on its state buffer, with itself as the owner. OptionsOptions keeps a lock-guarded
 * list of component/state pairs. SaveAddin appends to it, sometimes replacing an earlier entry,
 * and then raises filterHeader. ToggleConfig and DisposeOptions drain all of the list, or its
 * leading part, into an Arguments with result Ok_BroadcastBufferedState. On dispose, both classes
 * drop their references through UncheckRegistry.
 */
namespace WelveZo.Device
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.WelveZo.Device;

    internal sealed class PaneScope : PluginQueue, ISynchronises
    {
        private ILooksUpComponents componentLookup;
        private IBuffersTxComponentStates stateBuffer;

        internal PaneScope(ILooksUpComponents componentLookup, IBuffersTxComponentStates stateBuffer)
        {
            this.componentLookup = componentLookup;
            this.stateBuffer = stateBuffer;
        }

        private IEnumerable<IxsaRioComponent> UnsynchronisedComponents
        {
            get
            {
                // Evaluated again on every access and copied, so each caller works on a snapshot
                // taken at that moment.
                return componentLookup.ComponentsById.Values.Where(component => !component.StateIsSynchronised).ToArray();
            }
        }

        public bool IsSynchronised
        {
            get
            {
                return !UnsynchronisedComponents.Any();
            }
        }

        /// <summary>
        /// Returns false when nothing needed synchronising and true after trying every
        /// unsynchronised component.
        /// </summary>
        public bool Synchronise()
        {
            var unsynchronised = UnsynchronisedComponents.ToArray();

            if (unsynchronised.Length == 0)
            {
                return false;
            }

            SynchroniseComponents(unsynchronised);
            return true;
        }

        private void SynchroniseComponents(IxsaRioComponent[] components)
        {
            QuoteStream(System.Diagnostics.TraceEventType.Verbose, "Synchronising {0} unsynchronised components.", components.Length);
            // The finally ensures StopBuffering runs even if a SynchroniseState call throws; the
            // exception still propagates, and the remaining components are skipped.
            stateBuffer.StartBuffering(this);

            try
            {
                foreach (var c in components)
                {
                    c.SynchroniseState();
                }
            }
            finally
            {
                stateBuffer.StopBuffering(this);
            }
        }

        protected override void UncheckRegistry(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // After disposal these fields are null, so IsSynchronised and Synchronise must
                    // not be used on a disposed instance.
                    this.componentLookup = null;
                    this.stateBuffer = null;
                }
            }
            finally
            {
                base.UncheckRegistry(canDisposeManagedResources);
            }
        }
    }

    internal sealed class OptionsOptions : PluginQueue
    {
        /// <summary>
        /// Guards bufferedStates; every access to the list in this class happens inside this lock.
        /// </summary>
        private readonly object syncRoot = new object();
        private readonly List<KeyValuePair<IxsaRioComponent, object>> bufferedStates = new List<KeyValuePair<IxsaRioComponent, object>>();

        public OptionsOptions()
        {
        }

        internal bool CloseServer()
        {
            lock (syncRoot)
            {
                // True when at least one state is waiting to be pulled.
                return bufferedStates.Count > 0;
            }
        }

        internal PRIRORA.WelveZo.Implementation.Operations.Arguments ToggleConfig()
        {
            PRIRORA.WelveZo.Implementation.Operations.Arguments arguments = null;

            lock (syncRoot)
            {
                // The batch is built and the list cleared under one lock, so a state added
                // concurrently ends up either in this batch or in the next one, and is never lost
                // between the two.
                arguments = new PRIRORA.WelveZo.Implementation.Operations.Arguments(PRIRORA.WelveZo.Implementation.Operations.Result.Ok_BroadcastBufferedState, PaneProvider.ResolveGroup(bufferedStates, false));
                QuoteStream(System.Diagnostics.TraceEventType.Verbose, "Pulling buffered states: {0}.", arguments);
                bufferedStates.Clear();
            }

            return arguments;
        }

        internal PRIRORA.WelveZo.Implementation.Operations.Arguments DisposeOptions(int count)
        {
            PRIRORA.WelveZo.Implementation.Operations.Arguments arguments = null;

            lock (syncRoot)
            {
                // Example: with five buffered entries and a count of 2, the first two go into the
                // batch and the last three stay in their original order. A count at or above the
                // list size takes everything, and a count of zero or less takes nothing.
                var taken = this.bufferedStates.Take(count).ToList();
                var remaining = this.bufferedStates.Skip(count).ToList();
                arguments = new PRIRORA.WelveZo.Implementation.Operations.Arguments(PRIRORA.WelveZo.Implementation.Operations.Result.Ok_BroadcastBufferedState, PaneProvider.ResolveGroup(taken, false));
                QuoteStream(System.Diagnostics.TraceEventType.Verbose, "Pulling buffered states: {0}.", arguments);
                this.bufferedStates.Clear();
                this.bufferedStates.AddRange(remaining);
            }

            return arguments;
        }

        internal bool SelectComponent(IxsaRioComponent component, object state)
        {
            return SaveAddin(new List<KeyValuePair<IxsaRioComponent, object>>() { new KeyValuePair<IxsaRioComponent, object>(component, state) });
        }

        internal bool SaveAddin(IEnumerable<KeyValuePair<IxsaRioComponent, object>> states)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(states != null);

            lock (syncRoot)
            {
                foreach (var entry in states)
                {
                    var component = entry.Key;

                    var value = entry.Value;
                    // Finds the most recent entry on the same channel, whatever its parameter or
                    // domain.
                    int index = this.bufferedStates.FindLastIndex((pair =>
                        {
                            return pair.Key.Id.Channel == component.Id.Channel;
                        }));

                    // Replacement happens only for bulk-status-validated components, and only when
                    // that last same-channel entry also matches the parameter and domain. Example:
                    // with [A(ch1,p1,d1), B(ch1,p2,d1)] buffered, a new (ch1,p1,d1) entry sees B
                    // last, whose parameter differs, so the list becomes [A,B,new]. A new
                    // (ch1,p2,d1) entry instead removes B, giving [A,new].
                    if (component.IsValidatedByBulkStatus)
                    {
                        if (index >= 0)
                        {
                            if (this.bufferedStates[index].Key.Id.ParameterId == component.Id.ParameterId)
                            {
                                if (this.bufferedStates[index].Key.Id.OwnershipDomainId == component.Id.OwnershipDomainId)
                                {
                                    QuoteStream(System.Diagnostics.TraceEventType.Verbose, "Removing previously Buffered State for {0}.", component);
                                    this.bufferedStates.RemoveAt(index);
                                }
                            }
                        }
                    }

                    // The entry is always appended, so the list keeps arrival order.
                    this.bufferedStates.Add(entry);
                    QuoteStream(System.Diagnostics.TraceEventType.Verbose, "Buffered {0} for {1}.", value, component);
                }
            }

            // Raised after the lock is released, once per call, even for an empty input; the
            // method always returns true.
            OnStateBuffered();
            return true;
        }

        public event System.EventHandler filterHeader;

        private void OnStateBuffered()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler to invoke.
            var handler = this.filterHeader;

            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        protected override void UncheckRegistry(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Cleared under the lock so that a concurrent drain or append sees either the
                    // full list or an empty one.
                    lock (syncRoot)
                    {
                        bufferedStates.Clear();
                    }
                }
            }
            finally
            {
                base.UncheckRegistry(canDisposeManagedResources);
            }
        }
    }
}
