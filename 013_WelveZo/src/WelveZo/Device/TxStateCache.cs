/*
 * Collects component-and-state pairs in arrival order under a single lock until callers pull them
 * out as one Arguments operation marked Result.Set, either all at once or in chunks of a given
 * size. Adding a state for a component validated by bulk status can replace the previous buffered
 * entry for the same parameter. Each add raises tffBufferChanged after the lock is released.
 * Disposal empties the buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WelveZo.Device;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
using EventArgs = System.EventArgs;
using EventHandler = System.EventHandler;

namespace WelveZo.Device
{
    /// <summary>
    /// A convenient utility class to buffer
    /// the state changes of <see cref="IxsaRioComponent"/> instances.
    /// </summary>
    
    internal sealed class TxStateCache : DeviceHelper
    {
        private readonly Object bufferLock = new object();
        /// <summary>
        /// This is a list rather than a dictionary, so one component may appear several times and
        /// arrival order is kept for pulling.
        /// </summary>
        private readonly List<KeyValuePair<IxsaRioComponent, object>> compToOwnershipDomainMultiValuedMap = new List<KeyValuePair<IxsaRioComponent, object>>();

        internal Boolean HasBufferedStates()
        {
            lock (bufferLock)
            {
                return compToOwnershipDomainMultiValuedMap.Count > 0;
            }
        }


        /// <summary>
        /// Builds the operation even when the buffer is empty, then clears the buffer, so each pair
        /// is handed out at most once.
        /// </summary>
        internal Arguments PullBufferedStates()
        {
            Arguments op = null;
            lock (bufferLock)
            {
                op = new Arguments(Result.Set, ParameterStateExtensions.ToParameterStateCollections(compToOwnershipDomainMultiValuedMap, false));
                Trace(TraceEventType.Verbose, "Pulling buffered states: {0}.", op);
                compToOwnershipDomainMultiValuedMap.Clear();

            }
            return op;

        }

        /// <summary>
        /// Pulls at most maxCount pairs in arrival order and keeps the rest. With 5 buffered and
        /// maxCount 2, pairs 0 and 1 are sent and 2 to 4 stay buffered. A maxCount of zero or less
        /// yields an empty operation and leaves everything buffered.
        /// </summary>
        internal Arguments PullBufferedStates(int maxCount)
        {
            Arguments op = null;
            lock (bufferLock)
            {


                var partitionOfComps =
                    compToOwnershipDomainMultiValuedMap.Take(maxCount).ToList();
                var remainingComps =
                   compToOwnershipDomainMultiValuedMap.Skip(maxCount).ToList(); ;
                op = new Arguments(Result.Set,
                    ParameterStateExtensions.ToParameterStateCollections(partitionOfComps, false));
                Trace(TraceEventType.Verbose, "Pulling buffered states: {0}.", op);
                // Clearing and refilling happen inside the same lock, so no other caller sees the
                // buffer between the two steps.
                compToOwnershipDomainMultiValuedMap.Clear();
                compToOwnershipDomainMultiValuedMap.AddRange(remainingComps);

            }
            return op;
        }

        internal Boolean BufferState(IxsaRioComponent component, object targetComponentState)
        {
            return BufferStates(new List<KeyValuePair<IxsaRioComponent, object>>
            {
                new KeyValuePair<IxsaRioComponent, object>(component, targetComponentState)
            });
        }

        internal Boolean BufferStates(IEnumerable<KeyValuePair<IxsaRioComponent, Object>> componentsToStatesMultiValuedMap)
        {
            PriroraAssert.Assert(componentsToStatesMultiValuedMap != null);
            lock (bufferLock)
            {
                foreach (var pair in componentsToStatesMultiValuedMap)
                {
                    var component = pair.Key;
                    var stateObject = pair.Value;

                    // Only the most recent entry on the same channel is examined. For example,
                    // with A (channel 1, parameter 1) then B (channel 1, parameter 2) buffered, a
                    // new state for channel 1, parameter 1 finds B, whose parameter differs, so
                    // nothing is removed.
                    var index = compToOwnershipDomainMultiValuedMap.FindLastIndex(tup => tup.Key.Id.Channel == component.Id.Channel);
                    // Components not validated by bulk status always append, keeping every earlier
                    // state for that channel.
                    if (component.IsValidatedByBulkStatus && index >= 0)
                    {
                        if (compToOwnershipDomainMultiValuedMap[index].Key.Id.ParameterId == component.Id.ParameterId)
                        {
                            if (compToOwnershipDomainMultiValuedMap[index].Key.Id.OwnershipDomainId == component.Id.OwnershipDomainId)
                            {
                                Trace(TraceEventType.Verbose, "Removing previously Buffered State for {0}.", component);
                                // Removing the older entry sends the new pair to the end, so the
                                // newer state also takes its place in pull order.
                                compToOwnershipDomainMultiValuedMap.RemoveAt(index);
                            }
                        }
                    }
                    compToOwnershipDomainMultiValuedMap.Add(pair);
                    Trace(TraceEventType.Verbose, "Buffered {0} for {1}.", stateObject, component);

                    
                }

            }
            // Raised once per call after the lock is released, even when the input sequence was
            // empty.
            OnTffBufferChanged();




            // Always true; nothing in the method reports a rejection.
            return true;
        }


        /// <summary>
        ///     Event fired when states have been added to the buffer of
        ///     <see cref="TxStateCache" />.
        /// </summary>
        public event EventHandler tffBufferChanged;

        private void OnTffBufferChanged()
        {
            EventHandler handler = tffBufferChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only the buffered pairs are dropped; tffBufferChanged subscribers stay attached.
                if (disposing)
                    lock (bufferLock)
                    {
                        compToOwnershipDomainMultiValuedMap.Clear();
                    }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
