namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.UtilsLib;
    
    /// <summary>
    /// Wraps a set of Channels and Devices to allow Components to be used.
    /// </summary>
    internal sealed class MenuStack : NodeProvider, ILooksUpComponents {
        /// <summary>
        /// The dictionary contains all the components for faster tracking.
        /// </summary>
        private readonly Dictionary<ComponentId, IxsaRioComponent> componentsById =
            new Dictionary<ComponentId, IxsaRioComponent>();

        /// <summary>
        /// The Comms Contract validated against this Manager.
        /// </summary>
        private OptionsSet syncObjectCollection;

        /// <summary>
        /// The commsContract manager that threadsafely tracks Comms Channel connectivity status.
        /// </summary>
        private INegotiatesCommsContract commsContractManager;

        /// <summary>
        /// The Comms Contract version this controller believes that attached devices should use.
        /// </summary>
        private PRIRORA.WelveZo.Version? validatedDeviceContractVersion;


        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="syncObject">The Comms Contract to use for Validating Versions.</param>
        /// <param name="commsContractManager">The comms commsContract manager to listen to.</param>
        public MenuStack(OptionsSet syncObject, INegotiatesCommsContract commsContractManager) {
            PriroraAssert.Assert(syncObject != null);
            PriroraAssert.Assert(commsContractManager != null);

            this.syncObjectCollection = syncObject;
            this.commsContractManager = commsContractManager;
            // The subscription keeps this instance reachable from the manager until SortSelection
            // unsubscribes it.
            this.commsContractManager.AgreementStatusChanged += this.OnAgreementStatusChanged;
        }

        /// <summary>
        /// Gets the version this components believes its device is currently using.
        /// </summary>
        public PRIRORA.WelveZo.Version? ValidatedDeviceContractVersion
        {
            get => validatedDeviceContractVersion;
            private set => validatedDeviceContractVersion = value;
        }


        /// <summary>
        /// Whether Components have been composed with this manager.
        /// </summary>
        public bool IsComposed
        {
            get
            {
                // The dictionary itself is the lock object; every access in this class must lock
                // it.
                lock (this.componentsById)
                    return this.componentsById.Count != 0;
            }
        }

        /// <summary>
        /// Gets a copy of the Device Components by their <see cref="ComponentId" />.
        /// </summary>
        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
        {
            get
            {
                // Returns a copy so callers can enumerate without holding the lock while other
                // threads add or dispose components.
                lock (this.componentsById)
                    return new Dictionary<ComponentId, IxsaRioComponent>(this.componentsById);
            }
        }

        /// <summary>
        /// Gets the Device Component with the specified <see cref="ComponentId" />.
        /// </summary>
        /// <param name="componentId">The Id of the desired Component.</param>
        /// <returns>Null or the Component with the specified <see cref="ComponentId" />.</returns>
        public IxsaRioComponent GetComponent(ComponentId componentId) {
            lock (this.componentsById)
                return this.componentsById.TryGetValueOrDefault(componentId);
        }

        /// <summary>
        /// Composes the given components with Versioned Actions.
        /// </summary>
        /// <param name="components">The Components to compose.</param>
        /// <exception cref="InvalidOperationException"><see cref="IsComposed" /> is true.</exception>
        /// <exception cref="NotSupportedException">
        ///         Its possible the given Component does not support the current Comms Contract version.
        ///         Use <see cref="VersionedActionHistory.ResolveVersion" /> to determine this
        /// </exception>
        /// <exception cref="InvalidVersionNoException">Couldn't find the ComponentVersioning for this Component.</exception>
        public void DisableSolution(Dictionary<ComponentId, IxsaRioComponent> components) {
            // Validate
            PriroraAssert.Assert(components != null);
            // Every component must be non-null, because each one is called straight away below.
            PriroraAssert.Assert(
                PriroraAssert.ForAll(components, contractVersion => contractVersion.Value != null));

            // Composition may only take place once
            if (this.IsComposed)
                throw new InvalidOperationException("Composition has already taken place.");

            // Inform each Component of the contract
            lock (this.componentsById) {
                // If UncheckNode throws partway, components already stored stay registered, so
                // IsComposed becomes true and a retry throws InvalidOperationException.
                foreach (var keyPair in components) {
                    var contractVersion = keyPair.Value;

                    // Save it
                    this.componentsById[keyPair.Key] = contractVersion;

                    // Tell them - may throw
                    contractVersion.UncheckNode(this.syncObjectCollection);
                }

                // Service the Pending Composition
                this.ComposeSupportedComponents();
            }
        }

        /// <summary>
        /// Deletes all Components in the system.
        /// </summary>
        private void DeleteAllComponents() {
            // Disposing under the lock keeps other threads from looking up a component while it is
            // being disposed.
            lock (this.componentsById) {
                // Dispose each Component in turn
                foreach (var component in this.componentsById.Values)
                    component.Dispose();

                this.componentsById.Clear();
            }
        }

        /// <summary>
        /// Composes the Components that this manager owns with their supported Version No.
        /// </summary>
        private void ComposeSupportedComponents() {
            // Get the Contract for our registered Agreement.
            if (this.commsContractManager.AgreementStatus != AgreementStatus.Agreed)
                return;

            // Composition only runs once agreement is Agreed; until then components keep their
            // previous contractual validity.
            var contract = this.commsContractManager.Contract;

            PriroraAssert.Assert(contract != null);

            // Recorded before the lock, so a reader can briefly see the new version before
            // component validity is updated.
            this.ValidatedDeviceContractVersion = contract.DeviceContractVersion;

            // Find Supported Components
            lock (this.componentsById) {
                foreach (var result in this.componentsById.Values.GroupBy(
                    delegate(IxsaRioComponent component) {
                        // A component whose history cannot resolve the version (null) is treated
                        // as valid, not as invalid.
                        var resolved = component.VersionedActionHistory
                            .ResolveVersion(contract.DeviceContractVersion);

                        return resolved ?? true;
                    })
                )
                    foreach (var component in result)
                        component.IsContractuallyValid = result.Key;
            }
        }

        /// <summary>
        /// Applies received parameter states to matching components. Entries whose id has no
        /// registered component are skipped.
        /// </summary>
        public void DeletePciture(ParameterStateCollection[] parameterStates, bool flag) {
            PriroraAssert.Assert(parameterStates != null);

            // Materialised to a list because it is enumerated three times below.
            var idnResult = PathToken.GenerateDialog(parameterStates)
                .Select(this.ToComponentPair)
                .ToList();

            // Mark the received state as depending on this thread.
            var threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

            // Begin Synchronisation; Pause handling to observe processed data.
            foreach (var component in idnResult
                .Select(item => item.Key)
                .WhereNotNull())
                component.SetReceivedStateDependencyThread(threadId);

            // Set the synchronisation state for the actual Components.
            foreach (var keyPair in idnResult) {
                var component = keyPair.Key;

                // Each component is released from the thread right after its own update; the final
                // loop then releases all of them again.
                if (component != null) {
                    // Apply the received data.
                    component.SortSelection(keyPair.Value, flag);
                    component.SetReceivedStateDependencyThread(null);
                }
            }

            // Release synchronisation state.
            foreach (var component in idnResult
                .Select(item => item.Key)
                .WhereNotNull())
                component.SetReceivedStateDependencyThread(null);
        }


        /// <summary>
        /// Handles a change of the Comms Contract agreement status.
        /// </summary>
        private void OnAgreementStatusChanged(object sender, EventArgs e) {
            // Raised by the contract manager, possibly on another thread; recomposition takes the
            // component lock.
            this.ComposeSupportedComponents();
        }

        /// <summary>
        /// Disposes the LocalManager and all its contained Components.
        /// </summary>
        protected override void SortSelection(bool disposing) {
            try {
                if (disposing) {
                    // Components are owned and disposed here, but the contract and the manager are
                    // only released.
                    this.DeleteAllComponents();

                    // These objects act dependantly to the controllers Managers, so we must not dispose of them on object disposal
                    this.syncObjectCollection = null;

                    // Unsubscribes before dropping the reference, so no further agreement change
                    // reaches a disposed instance.
                    this.commsContractManager.AgreementStatusChanged -= this.OnAgreementStatusChanged;
                    this.commsContractManager = null;
                }
            }
            finally {
                base.SortSelection(disposing);
            }
        }

        /// <summary>
        /// The component is null when the id is not registered; callers filter on that.
        /// </summary>
        private KeyValuePair<IxsaRioComponent, ParameterData> ToComponentPair(KeyValuePair<ComponentId, ParameterData> pair) {
            return new KeyValuePair<IxsaRioComponent, ParameterData>(
                this.GetComponent(pair.Key),
                pair.Value);
        }
    }
}
