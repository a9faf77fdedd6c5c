/*
 * Buffers component and state pairs in arrival order under one lock and turns them into Set
 * Arguments on demand. CloseStore appends states, first dropping an earlier entry that the new one
 * supersedes, and raises dataList after each batch. AllocatePath drains everything, while FindPath
 * takes only the oldest count entries and keeps the rest queued. Both pull methods convert through
 * EmulatorDesigner.ExtractActivator. The ImageContext base supplies trace output prefixed with the
 * context name, and dispose logic that drops the tracing context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
    internal sealed class TextFileDesigner : ImageContext
    {
        private readonly object bufferLock = new object();
        /// <summary>
        /// Order matters: FindPath pulls from the front, so the oldest states are sent first.
        /// </summary>
        private readonly List<KeyValuePair<IxsaRioComponent, object>> bufferedStates = new List<KeyValuePair<IxsaRioComponent, object>>();

        public event EventHandler dataList;

        internal bool GenerateConnection()
        {
            lock (bufferLock)
            {
                return bufferedStates.Any();
            }
        }

        internal Arguments AllocatePath()
        {
            Arguments arguments = null;
            lock (bufferLock)
            {
                // Converting, tracing and clearing all happen under one lock, so a state buffered
                // concurrently is neither lost nor pulled twice. An empty buffer still yields
                // Arguments, built from an empty list.
                arguments = new Arguments(Result.Set, EmulatorDesigner.ExtractActivator(bufferedStates, false));
                ReplacePane(TraceEventType.Verbose, "Pulling buffered states: {0}.", arguments);
                bufferedStates.Clear();
            }
            return arguments;
        }

        internal Arguments FindPath(int count)
        {
            Arguments arguments = null;
            lock (bufferLock)
            {
                // With five buffered and count 2, the first two are pulled and three remain in
                // order. A count of zero or less pulls nothing, and a count at or above the size
                // pulls everything.
                var pulledStates = bufferedStates.Take(count).ToList();
                var remainingStates = bufferedStates.Skip(count).ToList();
                arguments = new Arguments(Result.Set, EmulatorDesigner.ExtractActivator(pulledStates, false));
                ReplacePane(TraceEventType.Verbose, "Pulling buffered states: {0}.", arguments);
                bufferedStates.Clear();
                bufferedStates.AddRange(remainingStates);
            }
            return arguments;
        }

        internal bool RegisterConfig(IxsaRioComponent component, object state)
        {
            // Wraps one pair as a batch, so it also always returns true and raises dataList once.
            return CloseStore(new List<KeyValuePair<IxsaRioComponent, object>>
            {
                new KeyValuePair<IxsaRioComponent, object>(component, state)
            });
        }

        internal bool CloseStore(IEnumerable<KeyValuePair<IxsaRioComponent, object>> states)
        {
            RalvoBex.Assert(states != null);
            lock (bufferLock)
            {
                foreach (var pair in states)
                {
                    var component = pair.Key;
                    var state = pair.Value;
                    // Only the most recent entry on the same channel is examined. With buffered [P
                    // on ch1, Q on ch1] and a new P on ch1, the index points at Q, the parameter
                    // differs, and the older P stays.
                    int index = bufferedStates.FindLastIndex(buffered => buffered.Key.Id.Channel == component.Id.Channel);
                    // Components not validated by bulk status never replace anything; every state
                    // they buffer is kept.
                    if (component.IsValidatedByBulkStatus && index >= 0)
                    {
                        if (bufferedStates[index].Key.Id.ParameterId == component.Id.ParameterId)
                        {
                            if (bufferedStates[index].Key.Id.OwnershipDomainId == component.Id.OwnershipDomainId)
                            {
                                ReplacePane(TraceEventType.Verbose, "Removing previously Buffered State for {0}.", component);
                                bufferedStates.RemoveAt(index);
                            }
                        }
                    }
                    // The new pair always goes to the end, so a replaced state moves to the newest
                    // position.
                    bufferedStates.Add(pair);
                    ReplacePane(TraceEventType.Verbose, "Buffered {0} for {1}.", state, component);
                }
            }
            // Raised after the lock is released and once per call, even when states is empty.
            OnBufferedStatesChanged();
            return true;
        }

        private void OnBufferedStatesChanged()
        {
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            var handler = dataList;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Pending states are discarded without being sent; the base call in finally still clears
        /// the tracing context if clearing throws.
        /// </summary>
        protected override void DisposeTreeNode(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    lock (bufferLock)
                    {
                        bufferedStates.Clear();
                    }
                }
            }
            finally
            {
                base.DisposeTreeNode(disposing);
            }
        }
    }

    /// <summary>
    /// Base for objects that trace through a replaceable ImageToken and stop tracing once disposed.
    /// </summary>
    internal abstract class ImageContext : IDisposable
    {
        /// <summary>
        /// Set to null on dispose, which turns ReplacePane into a no-op.
        /// </summary>
        protected internal ImageToken TracingContext { get; internal set; }

        protected string IncreaseDomain
        {
            get
            {
                var tracingContext = TracingContext;
                // Prefix used in trace lines; it reads DISPOSED once the context has been cleared.
                return tracingContext == null ? "DISPOSED" : tracingContext.Name;
            }
        }
        protected void ReplacePane(TraceEventType eventType, string format, params object[] args)
        {
            var eventHistory = TracingContext;
            if (eventHistory == null)
            {
                return;
            }
            TraceSource eventStore = eventHistory.TraceSource;
            if (eventStore == null)
            {
                return;
            }
            // The context name and a space go in front of the format, so with a name of dev1,
            // "Buffered {0} for {1}." is traced as "dev1 Buffered ... for ...".
            eventStore.TraceEvent(eventType, 0, IncreaseDomain + " " + format, args);
        }

        public void Dispose()
        {
            DisposeTreeNode(true);
        }

        /// <summary>
        /// Overrides release their own state when disposing and call this base in a finally block,
        /// as both subclasses here do.
        /// </summary>
        protected virtual void DisposeTreeNode(bool disposing)
        {
            if (disposing)
            {
                TracingContext = null;
            }
        }
    }
}
