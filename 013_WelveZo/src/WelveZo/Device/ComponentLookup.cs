/*
 * Holds the device's components keyed by ComponentId and keeps their contract validity in step
 * with the negotiated comms contract. Compose fills the map once and gives each component the
 * shared OutlineOptions. UpdateContractualValidity runs at composition and again whenever the
 * negotiator raises AgreementStatusChanged. ProcessReceivedParameterStates routes incoming
 * parameter data to the matching components and tags each with the receiving thread while its data
 * is applied. All access to the map is serialised by locking the dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WelveZo.Device;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
using EventArgs = System.EventArgs;

namespace WelveZo.Device
{
    /// <summary> A utility class storing information about a {@linkplain #getDevice() device}'s <it>concrete</it> parameters (a concrete source or channel).</summary>
    internal sealed class ComponentLookup : DeviceHelper, ILooksUpComponents
    {
        /// <summary>
        /// Given to every component in Compose and dropped on disposal.
        /// </summary>
        private OutlineOptions device;
        /// <summary>
        /// Subscribed to in the constructor and unsubscribed in Dispose; its AgreementStatus and
        /// Contract decide each component's IsContractuallyValid.
        /// </summary>
        private INegotiatesCommsContract contractNegotiator;
        private readonly Dictionary<ComponentId, IxsaRioComponent> components = new Dictionary<ComponentId, IxsaRioComponent>();
        /// <summary>
        /// Stays null until UpdateContractualValidity sees an Agreed contract.
        /// </summary>
        private PRIRORA.WelveZo.Version? validatedDeviceContractVersion;

        public ComponentLookup(OutlineOptions device, INegotiatesCommsContract contractNegotiator)
        {
            PriroraAssert.Assert(device != null);
            PriroraAssert.Assert(contractNegotiator != null);
            this.device = device;
            this.contractNegotiator = contractNegotiator;
            this.contractNegotiator.AgreementStatusChanged += OnAgreementStatusChanged;
        }

        public Boolean IsComposed
        {
            get
            {
                lock (components)
                {
                    return components.Count != 0;
                }
            }
        }

        /// <summary>
        /// Returns a new dictionary so callers can enumerate it without holding the lock; the
        /// component objects in it are the same shared instances.
        /// </summary>
        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
        {
            get
            {
                lock (components)
                {
                    return new Dictionary<ComponentId, IxsaRioComponent>(components);
                }
            }
        }

        public PRIRORA.WelveZo.Version? ValidatedDeviceContractVersion
        {
            get { return validatedDeviceContractVersion; }
            private set { validatedDeviceContractVersion = value; }
        }

        /// <summary>
        /// An unknown id yields null rather than throwing; ResolveComponent passes that null on,
        /// and ProcessReceivedParameterStates skips it.
        /// </summary>
        public IxsaRioComponent GetComponent(ComponentId componentId)
        {
            lock (components)
            {
                return components.TryGetValueOrDefault(componentId, null);
            }
        }

        public void Compose(Dictionary<ComponentId, IxsaRioComponent> deviceComponents)
        {
            PriroraAssert.Assert(deviceComponents != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(deviceComponents, c=>c.Value != null));

            // A second call throws, but an empty input leaves IsComposed false, so Compose can
            // still run again afterwards.
            if (IsComposed)
            {
                throw new InvalidOperationException("Composition has already taken place.");
            }

            lock (components)
            {
                foreach (var pair in deviceComponents)
                {
                    var id = pair.Key;
                    var component = pair.Value;

                    components[id] = component;
                    // Every component is handed the shared OutlineOptions as it is added.
                    component.SetDevice(device);
                }
                // This runs inside the lock, and the lock taken again in UpdateContractualValidity
                // is re-entered by the same thread, which Monitor allows.
                UpdateContractualValidity();

            }
        }

        private void DisposeComponents()
        {
            lock (components)
            {
                foreach (var component in components.Values)
                {
                    component.Dispose();
                }

                components.Clear();
            }
        }


        private void UpdateContractualValidity()
        {

            // Without an Agreed contract nothing changes, so components keep their current
            // IsContractuallyValid and the recorded version stays as it was.
            if (contractNegotiator.AgreementStatus != AgreementStatus.Agreed)
            {
                return;
            }


            var contract = contractNegotiator.Contract;
            PriroraAssert.Assert(contract != null);

            ValidatedDeviceContractVersion = contract.DeviceContractVersion;
            lock (components)
            {

                // Components are split by ResolveVersion's answer for the agreed version, and a
                // null answer counts as true. For example, a false answer marks a component
                // invalid, while a null or true answer marks it valid.
                var types = components.Values.GroupBy(comp=>comp.VersionedActionHistory.ResolveVersion(contract.DeviceContractVersion) ?? true);
                foreach (var grouping in types)
                {
                    var commandType = grouping.Key;
                    foreach (var component in grouping)
                    {
                        component.IsContractuallyValid = commandType;
                    }
                }                

            }
        }


        public void ProcessReceivedParameterStates(ParameterStateCollection[] targetStates, Boolean propagateErrors)
        {
            PriroraAssert.Assert(targetStates != null);

            
            // Unknown component ids resolve to a null component; those entries are carried along
            // and skipped below.
            var pairs = ParameterStateExtensions.ToOrderedComponentData(targetStates).Select(ResolveComponent).ToList();

            // The managed thread id is the value SetReceivedStateDependencyThread records, and
            // passing null clears it again.
            var thread = Thread.CurrentThread.ManagedThreadId;
            //1) we need to make sure all components know that some other operation
            //is in the process of being sent to the device...
            foreach (var comp in pairs.Select(p => p.Key).WhereNotNull())
            {
                comp.SetReceivedStateDependencyThread(thread);
            }

            //2a) ... before calling into DANTE!
            foreach (var pair in pairs)
            {
                var comp = pair.Key;
                if (comp != null)
                {
                    // Data reaches components in the order ToOrderedComponentData produced,
                    // because pairs is a list built from that sequence.
                    comp.ReceiveData(pair.Value, propagateErrors);
                    //2b) ... but also forget about the thread as quickly as possible afterwards.
                    comp.SetReceivedStateDependencyThread(null);
                }
            }

            //3) Finish of by forgetting about the thread, or we will have
            //   calls to IsValidatedByBulkStatus that do not take into account
            //   the state of the device because we told it that some
            //   other thread is in the process of setting a state!
            foreach (var comp in pairs.Select(p => p.Key).WhereNotNull())
            {
                comp.SetReceivedStateDependencyThread(null);
            }

        }


        /// <summary>
        /// Reapplies validity whenever the negotiator reports a status change; a change to any
        /// status other than Agreed returns early.
        /// </summary>
        private void OnAgreementStatusChanged(object sender, EventArgs e)
        {
            UpdateContractualValidity();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Components are disposed and the map emptied before the negotiator handler is
                    // removed. base.Dispose runs in finally, so TracingContext is cleared even if
                    // this step throws.
                    DisposeComponents();
                    device = null;
                    contractNegotiator.AgreementStatusChanged -= OnAgreementStatusChanged;
                    contractNegotiator = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private KeyValuePair<IxsaRioComponent, ParameterData> ResolveComponent(KeyValuePair<ComponentId, ParameterData> s)
        {
            return new KeyValuePair<IxsaRioComponent, ParameterData>(GetComponent(s.Key), s.Value);
        }
    }
}
