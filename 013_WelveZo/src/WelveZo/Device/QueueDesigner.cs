using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Device
{
    /// <summary>
    /// Holds the components of a device.
    /// </summary>
    internal sealed class QueueDesigner : PluginQueue, ILooksUpComponents
    {
        /// <summary>
        /// Map of component IDs to component objects; contains zero or one entry for
        /// each ComponentId; empty before composition and after disposal.
        /// </summary>
        private readonly Dictionary<ComponentId, IxsaRioComponent> handlerMap = new Dictionary<ComponentId, IxsaRioComponent>();

        /// <summary>
        /// Owning device, or null after Dispose() has been called.
        /// </summary>
        private ImageInvoker parentDevice;
        /// <summary>
        /// Connection to owning DeviceClient, or null after
        /// Dispose() has been called.
        /// </summary>
        private INegotiatesCommsContract deviceClient;
        
        /// <summary>
        /// Version of the device contract which has been validated against,
        /// or null if no contract has been agreed yet.
        /// </summary>
        private Version? validatedDeviceContractVersion;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public QueueDesigner(ImageInvoker parent, INegotiatesCommsContract devClient)
        {
            PriroraAssert.Assert(parent != null);
            PriroraAssert.Assert(devClient != null);

            parentDevice = parent;
            deviceClient = devClient;
            deviceClient.AgreementStatusChanged += OnAgreementStatusChanged;
        }
        
        #region ILooksUpComponents implementation
        
        /// <inheritdoc />
        public bool IsComposed
        {
            get
            {
                lock (handlerMap)
                {
                    // Composition is taken to have happened once the map holds any entry, so
                    // composing with an empty dictionary leaves the container uncomposed and
                    // allows another composition later.
                    return handlerMap.Count != 0;
                }
            }
        }

        /// <inheritdoc />
        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
        {
            get
            {
                lock (handlerMap)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while other
                    // threads compose or dispose without the enumeration being invalidated.
                    return new Dictionary<ComponentId, IxsaRioComponent>(handlerMap);
                }
            }
        }

        /// <inheritdoc />
        public Version? ValidatedDeviceContractVersion
        {
            get => validatedDeviceContractVersion;
            private set => validatedDeviceContractVersion = value;
        }
        
        /// <inheritdoc />
        public IxsaRioComponent GetComponent(ComponentId componentId)
        {
            lock (handlerMap)
            {
                return handlerMap.TryGetValueOrDefault(componentId);
            }
        }

        /// <summary>
        /// Passes ownership of the input components to this object.
        /// That is, once a component has been “added”, user code must not
        /// access it other than through this object.
        /// 
        /// Also note that the method is not fully thread-safe because two threads could
        /// access components which should not be shared between compositions because it's
        /// the same "physical" device (IP address). So clients must be sure not to compose
        /// two devices which could share each others' components.
        /// </summary>
        public void DeployNetwork(Dictionary<ComponentId, IxsaRioComponent> parent)
        {
            PriroraAssert.Assert(parent != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(parent, pair => pair.Value != null));
            
            // This check runs outside the lock, so two threads composing at the same moment can
            // both pass it and both add entries.
            if (IsComposed) throw new InvalidOperationException("Composition has already taken place.");

            lock (handlerMap)
            {
                foreach (KeyValuePair<ComponentId, IxsaRioComponent> pair in parent)
                {
                    ComponentId key = pair.Key;
                    IxsaRioComponent value = pair.Value;
                    // A duplicate key in the input overwrites the earlier entry, which keeps the
                    // map at no more than one component per ComponentId.
                    handlerMap[key] = value;
                    // Each component is bound to the owning device while it is added; after this
                    // the container owns the component and disposes it.
                    value.CloseDomain(parentDevice);
                }
                // Runs while the lock is still held so the new components are checked against any
                // contract that has already been agreed. Without this they would only be checked
                // on the next agreement change.
                UpdateContractualValidity();
            }
        }
        
        private void DisposeComponents()
        {
            lock (handlerMap)
            {
                foreach (IxsaRioComponent component in handlerMap.Values)
                {
                    // Components are disposed before the map is cleared, so none is left
                    // undisposed or reachable once disposal is complete.
                    component.Dispose();
                }
                handlerMap.Clear();
            }
        }
        
        /// <summary>
        /// Sets the IsContractuallyValid property of each component against
        /// the agreed device contract.
        /// </summary>
        private void UpdateContractualValidity()
        {
            // Until agreement is reached there is no contract to check against, so component
            // validity and the stored version are left as they are.
            if (deviceClient.AgreementStatus != AgreementStatus.Agreed)
            {
                return;
            }

            CommsContract validatedDeviceContract = deviceClient.Contract;
            PriroraAssert.Assert(validatedDeviceContract != null);
            ValidatedDeviceContractVersion = validatedDeviceContract.DeviceContractVersion;
            lock (handlerMap)
            {
                IEnumerable<IGrouping<bool, IxsaRioComponent>> groups = handlerMap.Values
                    .GroupBy(component => component.VersionedActionHistory.ResolveVersion(validatedDeviceContract.DeviceContractVersion) ?? true);
                foreach (IGrouping<bool, IxsaRioComponent> group in groups)
                {
                    foreach (IxsaRioComponent component in group)
                    {
                        component.IsContractuallyValid = group.Key;
                    }
                }
            }
        }

        #endregion ILooksUpComponents implementation

        /// <summary>
        /// Invoked to notify that incoming ConMon has been received on this
        /// service, which has been successfully sampled for state changes.
        /// </summary>
        public void ReplaceDockingPane(ParameterStateCollection[] parameterStates, bool isBulkStatus)
        {
            PriroraAssert.Assert(parameterStates != null);

            // Parameter states are mapped to their components up front, so every component is
            // known before any state is applied. Ids with no matching component give a null
            // component and are skipped below.
            var componentsAndParams = PaneProvider.ReplaceMemory(parameterStates)
                .Select(ToComponentAndParameter)
                .ToList();
            
            // Mark the current thread as the state-updating thread of each
            // related component while the new states are applied.
            int threadId = Thread.CurrentThread.ManagedThreadId;
            // Every affected component is marked first, so while one component applies its state
            // the others already know that this thread is updating them.
            foreach (var component in componentsAndParams.Select(x => x.Key).WhereNotNull())
            {
                component.SetReceivedStateDependencyThread(threadId);
            }

            foreach (var componentAndParam in componentsAndParams)
            {
                IxsaRioComponent component = componentAndParam.Key;
                if (component == null) continue;
                component.HideReference(componentAndParam.Value, isBulkStatus);
                // Each component's mark is cleared as soon as its own state has been applied.
                component.SetReceivedStateDependencyThread(null);
            }

            // Clears the marks again. This pass repeats the per-component reset done in the loop
            // above.
            foreach (IxsaRioComponent component in componentsAndParams.Select(x => x.Key).WhereNotNull())
            {
                component.SetReceivedStateDependencyThread(null);
            }
        }

        private void OnAgreementStatusChanged(object sender, EventArgs e)
        {
            UpdateContractualValidity();
        }

        protected override void UncheckRegistry(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    DisposeComponents();
                    parentDevice = null;
                    // Unsubscribes so the device client no longer holds a reference to this object
                    // or raises events on it after disposal.
                    deviceClient.AgreementStatusChanged -= OnAgreementStatusChanged;
                    deviceClient = null;
                }
            }
            finally
            {
                // The base cleanup runs in finally, so it happens even if disposing the components
                // throws.
                base.UncheckRegistry(disposing);
            }
        }

        private KeyValuePair<IxsaRioComponent, ParameterData> ToComponentAndParameter(KeyValuePair<ComponentId, ParameterData> componentIdAndParameter)
        {
            return new KeyValuePair<IxsaRioComponent, ParameterData>(GetComponent(componentIdAndParameter.Key), componentIdAndParameter.Value);
        }
    }
}
