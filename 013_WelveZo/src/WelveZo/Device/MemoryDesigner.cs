using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Device
{
    /// <summary>
    /// A device component lookup for a single device, created by a user of the API.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This type is thread-safe.
    /// </para>
    /// </remarks>
    internal sealed class MemoryDesigner : MemoryTree, ILooksUpComponents
    {
        private DialogOptions device;

        private INegotiatesCommsContract validator;

        private readonly Dictionary<ComponentId, IxsaRioComponent> componentsById =
            new Dictionary<ComponentId, IxsaRioComponent>();

        /// <summary>
        /// Stays null until a contract has been agreed at least once.
        /// </summary>
        private Version? validatedDeviceContractVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryDesigner"/> class.
        /// </summary>
        public MemoryDesigner(DialogOptions device, INegotiatesCommsContract validator)
        {
            PriroraAssert.Assert(device != null);
            PriroraAssert.Assert(validator != null);
            this.device = device;
            this.validator = validator;
            // Subscribed for the lifetime of this instance; SelectQueue removes the handler so the
            // validator does not keep this object alive.
            this.validator.AgreementStatusChanged += OnAgreementStatusChanged;
        }

        public bool IsComposed
        {
            get
            {
                // A non-empty dictionary means composition has happened, which is what allows
                // DetachContext to succeed only once.
                lock (componentsById)
                    return componentsById.Count != 0;
            }
        }

        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
        {
            get
            {
                // Returns a copy so that callers can enumerate it without holding the lock while
                // another thread composes or disposes.
                lock (componentsById)
                    return new Dictionary<ComponentId, IxsaRioComponent>(componentsById);
            }
        }

        public Version? ValidatedDeviceContractVersion
        {
            get => validatedDeviceContractVersion;
            private set => validatedDeviceContractVersion = value;
        }

        public IxsaRioComponent? GetComponent(ComponentId componentId)
        {
            lock (componentsById)
                return DictionaryHelperFunctions.TryGetValueOrDefault(componentsById, componentId, null);
        }

        public void DetachContext(Dictionary<ComponentId, IxsaRioComponent> components)
        {
            PriroraAssert.Assert(components != null);
            // ReSharper disable once AssignNullToNotNullAttribute
            PriroraAssert.Assert(PriroraAssert.ForAll(components, kvp => kvp.Value != null));

            // The check runs outside the lock, so two concurrent callers could both pass it; a
            // later key would then overwrite an earlier one.
            if (IsComposed)
                throw new InvalidOperationException("Composition has already taken place.");

            lock (componentsById)
            {
                foreach (KeyValuePair<ComponentId, IxsaRioComponent> kvp in components)
                {
                    IxsaRioComponent component = kvp.Value;
                    componentsById[kvp.Key] = component;
                    // Each component is bound to this device while it is added; a duplicate key
                    // replaces the earlier component without disposing it.
                    component.CloneDevice(device);
                }

                // Runs in the same lock so components are never visible before their validity is
                // set, provided a contract is already agreed.
                ValidateComponentsAgainstContract();
            }
        }

        private void DisposeComponents()
        {
            lock (componentsById)
            {
                foreach (IxsaRioComponent component in componentsById.Values)
                    component.Dispose();

                componentsById.Clear();
            }
        }

        private void ValidateComponentsAgainstContract()
        {
            /*
             * Note: This is not part of the ILooksUpComponents interface.
             * 
             * If the contract is not set successfully, then we cannot possibly know whether
             * there are any out-of-contract components.
             * 
             * Accordingly, all components will be deemed to be out-of-contract until
             * a contract is previously validated.
            */
            if (validator.AgreementStatus != AgreementStatus.Agreed)
                return;

            CommsContract contract = validator.Contract;
            PriroraAssert.Assert(contract != null);
            // The version is recorded before the components are updated, so a reader may briefly
            // see the new version with old validity flags.
            ValidatedDeviceContractVersion = contract.DeviceContractVersion;
            lock (componentsById)
            {
                // A component whose history resolves to no answer for this version is treated as
                // valid.
                foreach (var group in componentsById.Values.GroupBy(v =>
                             v.VersionedActionHistory.ResolveVersion(contract.DeviceContractVersion) ?? true))
                {
                    bool value = group.Key;
                    foreach (var component in group)
                        component.IsContractuallyValid = value;
                }
            }
        }

        public void ToggleGroup(ParameterStateCollection[] components, bool hasEcho)
        {
            PriroraAssert.Assert(components != null);

            // Entries whose id has no component get a null key and are skipped below.
            var list = new List<KeyValuePair<IxsaRioComponent, ParameterData>>(
                PartitionScope.BatchBuildPackage(components).Select(ToComponentState));
            int threadId = Thread.CurrentThread.ManagedThreadId;

            // Every component in the batch is marked with the receiving thread first, so
            // dependencies between components in the same batch can be recognised while any of
            // them is applied.
            foreach (IxsaRioComponent component in list
                         .Select(i => i.Key).WhereNotNull())
                component.SetReceivedStateDependencyThread(threadId);

            foreach (var kvp in list.Where(kvp =>
                         kvp.Key != null))
            {
                var component = kvp.Key;
                component!.SearchSelection(kvp.Value,
                    hasEcho);
                // Cleared straight after each component is applied, and cleared again below as
                // well.
                component.SetReceivedStateDependencyThread(null);
            }

            // A second pass clears the mark from any component still set, for example one listed
            // more than once.
            foreach (IxsaRioComponent component in list.Select(kvp => kvp.Key).WhereNotNull())
                component.SetReceivedStateDependencyThread(null);
        }

        /// <summary>
        /// Handles the <see cref="INegotiatesCommsContract.AgreementStatusChanged"/> event.
        /// </summary>
        /// <param name="sender">
        /// The invoker.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void OnAgreementStatusChanged(object sender, EventArgs e)
        {
            ValidateComponentsAgainstContract();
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
                {
                    // Components are disposed before the validator is detached, so a status change
                    // during disposal finds an empty dictionary.
                    DisposeComponents();

                    /*
                     * Violation of CA2213 "Disposable fields should be disposed".
                     * 
                     * Do not dispose the device and validator.
                     * 
                     * Dispose of the model that owns the device and validator.
                    */
                    device = null;

                    validator.AgreementStatusChanged -= OnAgreementStatusChanged;
                    validator = null;
                }
            }
            finally
            {
                base.SelectQueue(disposing);
            }
        }

        private KeyValuePair<IxsaRioComponent, ParameterData> ToComponentState(
            KeyValuePair<ComponentId, ParameterData> kvp)
        {
            var component = GetComponent(kvp.Key);
            return new KeyValuePair<IxsaRioComponent, ParameterData>(component, kvp.Value);
        }
    }
}
