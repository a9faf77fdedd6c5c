namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.UtilsLib;
    
    /// <summary>
    /// This class is thread safe.
    /// </summary>
    internal sealed class ConfigOptions : NodeProvider {
        /// <summary>
        /// The lock object for the buffer and references.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// The buffer of unsynchronised StateTx messages.
        /// </summary>
        private readonly List<KeyValuePair<IxsaRioComponent, object>> buffer =
            new List<KeyValuePair<IxsaRioComponent, object>>();

        /// <summary>
        /// Whether this instance contains registered components.
        /// </summary>
        internal bool AttachDrive() {
            // Taken under the lock so the count matches what a concurrent SaveGroup or
            // EnableContext would pull.
            lock (this.syncRoot) {
                return this.buffer.Count > 0;
            }
        }

        /// <summary>
        /// Returns a copy of the request contained by this buffer, and clears unsynchronised component contents.
        /// </summary>
        internal Operations.Arguments SaveGroup() {
            // Create the Request and Reply pair
            Operations.Arguments arguments;

            // Code inside the lock contains no blocking
            lock (this.syncRoot) {
                // Define the arguments
                arguments = new Operations.Arguments(Operations.Result.ReplyDoesNotContainResult,
                    PathToken.CleanBookmark(this.buffer, false));

                // Logged inside the lock so the traced arguments match the buffer contents that
                // are cleared next.
                this.OrderFunction(TraceEventType.Verbose, "Pulling buffered states: {0}.", arguments);

                // Empty the buffer ready to refill
                this.buffer.Clear();
            }

            return arguments;
        }

        /// <summary>
        /// Pulls at most count entries from the front and keeps the rest in order. With 5 buffered
        /// and count 2, the first 2 are sent and 3 stay. A count above the buffer size takes
        /// everything and leaves it empty.
        /// </summary>
        internal Operations.Arguments EnableContext(int count) {
            Operations.Arguments arguments;

            // Code inside the lock contains no blocking
            lock (this.syncRoot) {
                // Both parts are copied to lists before Clear, because Take and Skip are lazy and
                // would otherwise read the cleared buffer.
                var takeBuilderPair = this.buffer.Take(count).ToList();
                var restBuilderPair = this.buffer.Skip(count).ToList();

                // Define the arguments
                arguments = new Operations.Arguments(Operations.Result.ReplyDoesNotContainResult,
                    PathToken.CleanBookmark(takeBuilderPair, false));

                this.OrderFunction(TraceEventType.Verbose, "Pulling buffered states: {0}.", arguments);

                // Empty the buffer ready to refill
                this.buffer.Clear();
                // The remainder goes back in its original order, so later pulls keep the FIFO
                // sequence.
                this.buffer.AddRange(restBuilderPair);
            }

            return arguments;
        }

        /// <summary>
        /// Adds the StateTx to the buffer.
        /// </summary>
        /// <param name="component">The component that has been changed.</param>
        /// <param name="reply">The StateTx reply that has been received.</param>
        /// <returns>Whether synchronisation is still required.</returns>
        internal bool RemoveAssistant(IxsaRioComponent component, object reply) {
            // Delegate directly to the FreeBuilder(IEnumerable) method
            return this.FreeBuilder(new[] { new KeyValuePair<IxsaRioComponent, object>(component, reply), });
        }

        /// <summary>
        /// Adds the StateTx to the buffer.
        /// </summary>
        /// <param name="pairs">The changed components and their StateTx replies.</param>
        /// <returns>Whether synchronisation is still required.</returns>
        internal bool FreeBuilder(IEnumerable<KeyValuePair<IxsaRioComponent, object>> pairs) {
            // A null sequence would throw at enumeration inside the lock, so it is asserted before
            // the lock is taken.
            PriroraAssert.Assert(pairs != null);

            // Code inside the lock contains no blocking
            lock (this.syncRoot) {
                foreach (var pair in pairs) {
                    // Use a captured variable
                    var component = pair.Key;

                    var reply = pair.Value;

                    // Search the buffer for a previous state we are overwriting
                    var index = this.buffer.FindLastIndex(item => item.Key.Id.Channel == component.Id.Channel);

                    // Remove previous state of this component if update component is determined by bulk status.
                    if (component.IsValidatedByBulkStatus && index >= 0)
                        if (this.buffer[index].Key.Id.ParameterId == component.Id.ParameterId)
                            if (this.buffer[index].Key.Id.OwnershipDomainId == component.Id.OwnershipDomainId) {
                                this.OrderFunction(TraceEventType.Verbose, "Removing previously Buffered State for {0}.", component);

                                // Replacement applies only to bulk-status-validated components
                                // matching channel, parameter and ownership domain. Any other
                                // change is appended, so repeated changes to one parameter are all
                                // sent in order.
                                this.buffer.RemoveAt(index);
                            }

                    // Added at the end whether or not an entry was removed, so the newest state is
                    // always sent last.
                    this.buffer.Add(pair);

                    this.OrderFunction(TraceEventType.Verbose, "Buffered {0} for {1}.", reply, component);
                }
            }

            // The event is raised outside the lock, so handlers may call back into this buffer
            // without deadlocking.
            this.DisableAssistant();

            // Always true: every call counts as still needing synchronisation.
            return true;
        }
        
        /// <summary>
        /// This event is fired when unsynchronised components may need to re-synchronise as a result
        /// of new state representations being added to the buffer.
        /// </summary>
        public event EventHandler rootFilter;

        private void DisableAssistant() {
            // Copied to a local so an unsubscribe between the null check and the call cannot cause
            // a null reference.
            var handler = this.rootFilter;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Releases all state this instance holds.
        /// </summary>
        protected override void SortSelection(bool disposing) {
            try {
                // Code inside the lock contains no blocking
                if (disposing) {
                    lock (this.syncRoot) {
                        this.buffer.Clear();
                    }
                }
            }
            finally {
                base.SortSelection(disposing);
            }
        }
    }
}
