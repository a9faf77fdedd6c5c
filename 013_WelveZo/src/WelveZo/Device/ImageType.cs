using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    /// A class that manages the buffering of state requests.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is thread-safe.
    /// </para>
    /// </remarks>
    internal sealed class ImageType : MemoryTree
    {
        /*
         * Object on which to synchronize.
        */
        private readonly object syncRoot = new object();

        /// <summary>
        /// Kept in insertion order, which is the order the states are sent in; the same component
        /// may appear more than once unless it is replaced below.
        /// </summary>
        private readonly List<KeyValuePair<IxsaRioComponent, object>> bufferedStates =
            new List<KeyValuePair<IxsaRioComponent, object>>();

        /// <summary>
        /// Gets a value indicating whether the buffer has any buffered states.
        /// </summary>
        /// <value>
        /// True if the buffer has buffered states, otherwise false.
        /// </value>
        internal bool PublishVector()
        {
            // Reads under the lock so the count matches what a concurrent pull or put would see.
            lock (syncRoot)
                return bufferedStates.Count > 0;
        }

        /// <summary>
        /// Pulls all states in the buffer.
        /// </summary>
        /// <returns>
        /// Returns the will-be-send <see cref="Arguments"/>.
        /// </returns>
        internal Arguments IncreaseXmlFile()
        {
            Arguments arguments;

            lock (syncRoot)
            {
                // The snapshot is built and the list cleared under a single lock so that a
                // concurrent put cannot slip in between and be lost.
                arguments = new Arguments(Result.SetParameterStates,
                    PartitionScope.ViewPage(bufferedStates, false));

                LoadSelection(TraceEventType.Verbose, "Pulling buffered states: {0}.", arguments);

                bufferedStates.Clear();
            }

            return arguments;
        }

        /// <summary>
        /// Pulls the specified number of states in the buffer.
        /// </summary>
        /// <param name="count">
        /// The number of states to pull.
        /// </param>
        /// <returns>
        /// Returns the will-be-sent <see cref="Arguments"/>.
        /// </returns>
        internal Arguments SelectAssembly(int count)
        {
            Arguments arguments;

            lock (syncRoot)
            {
                // Takes the oldest count entries and keeps the rest in order. For example, with 5
                // buffered and count 2, entries 0 and 1 are sent and 2 to 4 stay. A count at or
                // above the size pulls everything, and zero or less pulls nothing.
                var toPull = bufferedStates.Take(count).ToList();
                var newStates = bufferedStates.Skip(count).ToList();
                arguments = new Arguments(Result.SetParameterStates,
                    PartitionScope.ViewPage(toPull, false));

                LoadSelection(TraceEventType.Verbose, "Pulling buffered states: {0}.", arguments);

                bufferedStates.Clear();
                bufferedStates.AddRange(newStates);
            }

            return arguments;
        }

        /// <summary>
        /// Puts the specified component state into the buffer.
        /// </summary>
        /// <param name="component">
        /// The component.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// Always true.
        /// </returns>
        internal bool LoadDisk(IxsaRioComponent component, object value)
        {
            // Goes through the batch path so that a single put follows the same replacement rule
            // and raises the same event.
            return OrderStore(new List<KeyValuePair<IxsaRioComponent, object>>
            {
                new(component, value)
            });
        }

        /// <summary>
        /// Puts the specified component states into the buffer.
        /// </summary>
        /// <param name="componentStates">
        /// A enumerable of component states.
        /// </param>
        /// <returns>
        /// Always true.
        /// </returns>
        internal bool OrderStore(IEnumerable<KeyValuePair<IxsaRioComponent, object>> componentStates)
        {
            PriroraAssert.Assert(componentStates != null);
            lock (syncRoot)
            {
                foreach (var keyValue in componentStates)
                {
                    var context = new ChannelMatcher();
                    context.component = keyValue.Key;
                    var value = keyValue.Value;
                    // Only the most recent entry on the same channel is checked, so an older entry
                    // for the same parameter that sits behind a different one on that channel is
                    // kept.
                    var indexOfBufferedState =
                        bufferedStates.FindLastIndex(context.HasSameChannel);
                    // Replacement happens only for components validated by bulk status, and only
                    // when channel, parameter and ownership domain all match; otherwise both
                    // values stay queued.
                    if (context.component.IsValidatedByBulkStatus && indexOfBufferedState >= 0)
                        if (bufferedStates[indexOfBufferedState].Key.Id.ParameterId ==
                            context.component.Id.ParameterId)
                            if (bufferedStates[indexOfBufferedState].Key.Id.OwnershipDomainId ==
                                context.component.Id.OwnershipDomainId)
                            {
                                LoadSelection(TraceEventType.Verbose,
                                    "Removing previously Buffered State for {0}.", context.component);
                                bufferedStates.RemoveAt(indexOfBufferedState);
                            }

                    // The new state is appended at the end, so a replaced value moves to the back
                    // of the send order.
                    bufferedStates.Add(keyValue);
                    LoadSelection(TraceEventType.Verbose, "Buffered {0} for {1}.", value,
                        context.component);
                }
            }

            // Raised outside the lock so that handlers can pull from the buffer without
            // deadlocking; it is raised even when the input is empty.
            OnValuesID();
            return true;
        }

        /// <summary>
        /// Occurs when states have been put into the buffer.
        /// </summary>
        public event EventHandler? valuesID;

        /// <summary>
        /// Raises the <see cref="valuesID"/> event.
        /// </summary>
        private void OnValuesID()
        {
            // Copied first so that an unsubscribe on another thread between the check and the call
            // cannot cause a null invocation.
            var handler = valuesID;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes a value indicating whether the object is being disposed of.
        /// </summary>
        /// <param name="disposing">
        /// A value indicating whether the object is disposing of.
        /// </param>
        protected override void SelectQueue(bool disposing)
        {
            try
            {
                if (disposing)
                    lock (syncRoot)
                    {
                        bufferedStates.Clear();
                    }
            }
            finally
            {
                base.SelectQueue(disposing);
            }
        }

        /// <summary>
        /// Carries the component into the FindLastIndex predicate.
        /// </summary>
        private sealed class ChannelMatcher
        {
            public IxsaRioComponent component;

            internal bool HasSameChannel(KeyValuePair<IxsaRioComponent, object> kvp)
            {
                return kvp.Key.Id.Channel == component.Id.Channel;
            }
        }
    }
}
