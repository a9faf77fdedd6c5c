/*
 * Gives Dante device drivers a parameter collection keyed by a struct identifier, built once in
 * the constructor and then marked ready. Callers reach the parameters through the collection to
 * run actions on them, look them up, filter them by type, attach them to a network host, take
 * snapshots and apply snapshots. Snapshot recall and bulk actions both walk the parameters in
 * recall order. Compensated gain parameters on the driver and on its audio inputs are made
 * read-only while the device is offline. That state is refreshed after IO is built and registered,
 * and again whenever online state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using Snapshot = PRIRORA.IODevice.Snapshotting.Snapshot;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.TempestDante.IODevice
{
    public abstract class DanteDeviceDriver<TDeviceParameterId> : DanteDeviceDriver,
        IHostsAccessibleDeviceParameters<TDeviceParameterId>
        where TDeviceParameterId : struct
    {
        /// <summary>
        /// Entries can be null, so bulk walks filter with WhereNotNull; OfType in
        /// GetDeviceParametersOfType skips nulls as well.
        /// </summary>
        private readonly EnumeratedParametersCollection<TDeviceParameterId> parametersById;

        /// <summary>
        /// Constructor for the Dante device driver base class.
        /// </summary>
        protected DanteDeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
            // This check runs only after the base constructor has already been given host.
            PriroraAssert.Assert(host != null, "host != null");

            // The builder receives this driver, so the parameters are created against a partly
            // constructed object whose base part is already set up.
            parametersById = ParameterRangeBuilder.Instance.BuildParameters<TDeviceParameterId>(this);

            // State propagation is configured on every non-null parameter before readiness is
            // announced.
            parametersById.Values.WhereNotNull().ConfigureStatePropagationPolicy();

            // This is the last step of construction, so any code holding the finished object sees
            // DeviceParametersReady as true; the event reaches only handlers attached by this
            // point.
            RaiseDeviceParametersReady();
        }

        private bool deviceParametersReady;

        /// <summary>
        /// Explicit backing delegate so the event can be raised here with a null check.
        /// </summary>
        private EventHandler deviceParametersReadyChanged;

        public bool DeviceParametersReady
        {
            get => deviceParametersReady;
            private set => deviceParametersReady = value;
        }

        public event EventHandler DeviceParametersReadyChanged
        {
            add => deviceParametersReadyChanged += value;
            remove => deviceParametersReadyChanged -= value;
        }

        private void RaiseDeviceParametersReady()
        {
            // The flag is set before invoking, so handlers that read DeviceParametersReady see
            // true.
            DeviceParametersReady = true;

            deviceParametersReadyChanged?.Invoke(this, EventArgs.Empty);
        }

        bool IHostsDeviceParameters.CanBeWrittenTo => true;

        Families IHostsDeviceParameters.Family => Families.NetIo;

        public void PerformActionOnDeviceParameters(Action<DeviceParameter> actionToPerform,
            Func<DeviceParameter, bool> predicate)
        {
            // Nulls are removed before the predicate runs, so neither predicate nor action ever
            // receives a null parameter.
            var parameters = parametersById
                .OrderForSnapshotRecall()
                .Select(pair => pair.Value)
                .WhereNotNull();

            foreach (var deviceParameter in parameters.Where(predicate))
            {
                actionToPerform(deviceParameter);
            }

        }

        public EnumeratedParametersCollection<TDeviceParameterId> ParametersById => parametersById;

        public TDeviceParameter GetDeviceParameter<TDeviceParameter>(TDeviceParameterId parameterId)
            where TDeviceParameter : DeviceParameter
        {
            // Gives null both when the id is absent and when the stored parameter is not a
            // TDeviceParameter.
            return parametersById.TryGetValueOrDefault(parameterId) as TDeviceParameter;
        }

        public override IEnumerable<TDeviceParameter> GetDeviceParametersOfType<TDeviceParameter>() => parametersById.Values.OfType<TDeviceParameter>();

        protected override void AttachDeviceParameters(Host netHost)
        {
            // Base attachment comes first, then each non-null parameter in collection order.
            base.AttachDeviceParameters(netHost);

            foreach (DeviceParameter deviceParameter in ParametersById.Values.WhereNotNull())
            {
                AttachParameter(deviceParameter);
            }
        }

        public override IBuildsIxsaRioParameters GetIxsaRioParametersBuilder() => new IxsaRioParametersBuilder<TDeviceParameterId>(parametersById);

        private void UpdateCompensatedGainReadOnlyStates()
        {
            // Gathers the driver's own compensated gain parameters and those of every audio input
            // into one list, then updates them together.
            List<CompensatedGainDeviceParameter> compensatedGainParameters = new List<CompensatedGainDeviceParameter>();
            compensatedGainParameters.AddRange(GetDeviceParametersOfType<CompensatedGainDeviceParameter>());

            DeviceIOCollection audioIO = GetDeviceIOCollection(SubHostId.Audio);

            // Without an audio IO collection, only the driver's own parameters are updated.
            if (audioIO != null)
            {
                foreach (DanteDeviceIO deviceIO in audioIO.Inputs)
                {
                    compensatedGainParameters.AddRange(deviceIO.GetDeviceParametersOfType<CompensatedGainDeviceParameter>());
                }
            }

            compensatedGainParameters.ForEach(UpdateReadOnlyFromOnlineState);
        }

        protected override void HandleBuiltAndRegisteredIO()
        {
            // Base handling runs first so the audio inputs are registered before their parameters
            // are gathered.
            base.HandleBuiltAndRegisteredIO();

            UpdateCompensatedGainReadOnlyStates();
        }

        protected override void HandleIsOnlineChanged()
        {
            UpdateCompensatedGainReadOnlyStates();
        }

        public override Snapshot TakeSnapshotOfDeviceParameters() => parametersById.TakeSnapshotOfParameters();

        protected override void ApplySnapshotToDeviceParameters(Snapshot snapshot)
        {
            // Parameters are reordered for recall before the snapshot is applied, matching the
            // order PerformActionOnDeviceParameters uses.
            parametersById.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        private void UpdateReadOnlyFromOnlineState(CompensatedGainDeviceParameter compensatedGainParameter)
        {
            // Read-only is keyed by "IsOnline" and is true exactly when the device is offline.
            compensatedGainParameter.UpdateReadOnly
            (
               "IsOnline",
               !IsOnline,
               true
            );
        }
    }
}
