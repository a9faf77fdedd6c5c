/*
 * Holds the component map for one device and keeps it in step with the negotiated comms contract.
 * ResolveConfig fills the map once, handing each component the PathTable as it is added. When the
 * negotiator reports Agreed, the contract's device version is stored and every component is
 * flagged valid or invalid for it. JoinServer routes received parameter states to their
 * components. All map access is serialised by locking the dictionary itself, and disposal disposes
 * every component before dropping the path table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
    internal sealed class TextFileSerializer : ImageContext, ILooksUpComponents
    {
        private PathTable pathTable;
        /// <summary>
        /// Also serves as the lock object for every read and write of the map.
        /// </summary>
        private readonly Dictionary<ComponentId, IxsaRioComponent> componentsById = new Dictionary<ComponentId, IxsaRioComponent>();

        public TextFileSerializer(PathTable pathTable, INegotiatesCommsContract contractNegotiator)
        {
            RalvoBex.Assert(pathTable != null);
            RalvoBex.Assert(contractNegotiator != null);
            this.pathTable = pathTable;
            contractNegotiator.AgreementStatusChanged += OnAgreementStatusChanged;
        }

        public bool IsComposed
        {
            get
            {
                lock (componentsById)
                {
                    // Counts as composed once any component is present; resolving an empty map
                    // leaves it uncomposed, so ResolveConfig may be called again.
                    return componentsById.Count != 0;
                }
            }
        }

        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
        {
            get
            {
                lock (componentsById)
                {
                    // Returns a copy so callers can enumerate it without the lock; the component
                    // objects themselves are still shared.
                    return new Dictionary<ComponentId, IxsaRioComponent>(componentsById);
                }
            }
        }

        public Version? ValidatedDeviceContractVersion { get; private set; }

        public IxsaRioComponent GetComponent(ComponentId componentId)
        {
            lock (componentsById)
            {
                // Unknown ids give null rather than throwing, and JoinServer relies on this to
                // skip them.
                return DictionaryHelperFunctions.TryGetValueOrDefault<ComponentId, IxsaRioComponent>(componentsById, componentId, null);
            }
        }

        public void ResolveConfig(Dictionary<ComponentId, IxsaRioComponent> components)
        {
            RalvoBex.Assert(components != null);
            RalvoBex.Assert(RalvoBex.ForAll(components, pair => pair.Value != null));
            // After one non-empty composition, any later call throws.
            if (IsComposed)
            {
                throw new InvalidOperationException("Composition has already taken place.");
            }
            lock (componentsById)
            {
                foreach (var pair in components)
                {
                    var component = pair.Value;
                    componentsById[pair.Key] = component;
                    // Each component is attached to the path table as it is stored, all while the
                    // lock is held.
                    component.IncreaseToolbar(pathTable);
                }
            }
        }

        private void DisposeComponents()
        {
            lock (componentsById)
            {
                foreach (var component in componentsById.Values)
                {
                    component.Dispose();
                }
                componentsById.Clear();
            }
        }

        private void ApplyContractVersion(Version contractVersion)
        {
            // The version is recorded before the components are flagged, so a reader may briefly
            // see the new version with the old flags.
            ValidatedDeviceContractVersion = contractVersion;
            lock (componentsById)
            {
                // A null answer from ResolveVersion counts as valid, so components fall into at
                // most two groups: true and false.
                var groups = componentsById.Values.GroupBy(component => component.VersionedActionHistory.ResolveVersion(contractVersion) ?? true);
                foreach (var group in groups)
                {
                    bool isValid = group.Key;
                    foreach (var component in group)
                    {
                        component.IsContractuallyValid = isValid;
                    }
                }
            }
        }

        public void JoinServer(ParameterStateCollection[] parameterStates, bool isBulkStatus)
        {
            RalvoBex.Assert(parameterStates != null);
            // Ids with no registered component map to null; those pairs are skipped below rather
            // than rejected.
            var componentStates = EmulatorDesigner.AddWindow(parameterStates)
                .Select(pair => new KeyValuePair<IxsaRioComponent, ParameterData>(GetComponent(pair.Key), pair.Value))
                .ToList();
            int threadId = Thread.CurrentThread.ManagedThreadId;
            foreach (var component in componentStates.Select(pair => pair.Key).WhereNotNull())
            {
                // Every component in the batch is tagged with the receiving thread before any
                // state is applied, so the tag is already in place on the others while each one
                // handles its data.
                component.SetReceivedStateDependencyThread(threadId);
            }
            foreach (var pair in componentStates)
            {
                var component = pair.Key;
                if (component != null)
                {
                    // Hands the received data to the component together with whether it came from
                    // a bulk status; its tag is cleared straight afterwards.
                    component.DisposeTreeNode(pair.Value, isBulkStatus);
                    component.SetReceivedStateDependencyThread(null);
                }
            }
            // A final pass resets the tag on every non-null component again once the whole batch
            // has been applied.
            foreach (var component in componentStates.Select(pair => pair.Key).WhereNotNull())
            {
                component.SetReceivedStateDependencyThread(null);
            }
        }

        private void OnAgreementStatusChanged(object sender, EventArgs e)
        {
            var negotiator = (INegotiatesCommsContract)sender;
            // Any status other than Agreed is ignored and leaves the stored version and the
            // component flags unchanged.
            if (negotiator.AgreementStatus != AgreementStatus.Agreed)
            {
                return;
            }
            CommsContract contract = negotiator.Contract;
            RalvoBex.Assert(contract != null);
            ApplyContractVersion(contract.DeviceContractVersion);
        }

        /// <summary>
        /// Components are disposed and the map cleared before the path table is released, and the
        /// base in finally always clears the tracing context.
        /// </summary>
        protected override void DisposeTreeNode(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    DisposeComponents();
                    pathTable = null;
                }
            }
            finally
            {
                base.DisposeTreeNode(disposing);
            }
        }
    }
}
