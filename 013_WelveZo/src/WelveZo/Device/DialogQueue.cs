namespace WelveZo.Device {
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.WelveZo.Device;

    /// <summary>
    ///     This class is thread safe.
    /// </summary>
    internal sealed class DialogQueue : NodeProvider, ISynchronises {
        /// <summary>
        ///     An object implementing <see cref="ILooksUpComponents" />.
        /// </summary>
        private ILooksUpComponents componentCollection;

        /// <summary>
        ///     An object implementing <see cref="IBuffersTxComponentStates" />.
        /// </summary>
        private IBuffersTxComponentStates deviceCollection;

        internal DialogQueue(ILooksUpComponents componentCollection, IBuffersTxComponentStates deviceCollection) {
            this.componentCollection = componentCollection;
            this.deviceCollection = deviceCollection;
        }

        /// <summary>
        /// Recomputed from a fresh copy of the component collection on every read, so callers that
        /// read it twice can see different sets.
        /// </summary>
        private IxsaRioComponent[] UnsynchronisedComponents
            => this.componentCollection.ComponentsById.Values
                .Where(component => component.StateIsSynchronised == false).ToArray();

        /// <summary>
        ///     Whether this synchroniser is done.
        /// </summary>
        public bool IsSynchronised => !this.UnsynchronisedComponents.Any();

        /// <summary>
        ///     If not <see cref="IsSynchronised" />, sends Component State messages to devices, for each Component that needs to be
        ///     synchronised.
        /// </summary>
        /// <returns>Indication if synchronisation has started.</returns>
        public bool Synchronise() {
            // Read once and reused, so the emptiness check and the synchronised set are the same
            // snapshot.
            var components = this.UnsynchronisedComponents;

            // Returns false when nothing needs synchronising, so callers can tell that no messages
            // were sent.
            if (components.Length == 0)
                return false;

            this.SynchroniseComponents(components);
            return true;
        }

        /// <summary>
        ///     Sends a set of Component State messages to Devices, for the given Components.
        ///     This method must not request more synchronisation.
        /// </summary>
        /// <param name="components">Component needing synchronisation.</param>
        private void SynchroniseComponents(IxsaRioComponent[] components) {
            this.OrderFunction(TraceEventType.Verbose, "Synchronising {0} unsynchronised components.", components.Length);

            // Buffering is tied to this instance as owner and must be started before any component
            // pushes its state.
            this.deviceCollection.StartBuffering(this);

            try {
                // Buffer the state so the reply comes to us, and not someone else.
                // As message replies to state set messages are now disabled, we can safely
                // set the state without affecting the shadow.
                foreach (var component in components)
                    component.SynchroniseState();
            }
            finally {
                // Runs in finally so buffering stops even when a component throws, otherwise the
                // device collection would stay in buffering mode for this owner.
                this.deviceCollection.StopBuffering(this);
            }
        }

        /// <summary>
        ///     Disposes this instance.
        /// </summary>
        protected override void SortSelection(bool disposing) {
            // The base call sits in finally so the tracing context is cleared even if releasing
            // the collections fails.
            try {
                if (disposing) {
                    // Only references are dropped here; the collections are not disposed by this
                    // instance.
                    this.componentCollection = null;
                    this.deviceCollection = null;
                }
            }
            finally {
                base.SortSelection(disposing);
            }
        }
    }
}
