/*
 * Base types for the channels of a Dante device that host device parameters. The non-generic class
 * supplies defaults (no parameters, no ownership domain, no IxsaRio builder) and the NetIo family
 * for parameter hosting. The generic class builds its parameter collection keyed by TParameterId
 * in its constructor, attaches the parameters in recall order and marks them ready. That one
 * collection then serves lookups, bulk actions, the IxsaRio builder, and taking and applying
 * snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;

using DanteFacade.Routing;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.TempestDante.IODevice
{
    public abstract class DanteDeviceIO : DeviceIO, IHostsDeviceParameters
    {
        public abstract SeverityTraceSource Trace { get; }

        protected DanteDeviceIO(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider.Io, domainsProvider.Components)
        {
            PriroraAssert.Assert(domainsProvider != null);
        }

        /// <summary>
        /// Null means the channel contributes no IxsaRio parameters; the generic subclass overrides
        /// this to build one from its parameters.
        /// </summary>
        internal virtual IBuildsIxsaRioParameters GetIxsaRioParametersBuilder()
        {
            return null;
        }

        public virtual IEnumerable<TDeviceParameter> GetDeviceParametersOfType<TDeviceParameter>() where TDeviceParameter : DeviceParameter
        {
            return new List<TDeviceParameter>();
        }

        /// <summary>
        /// Null unless a subclass names a domain; the value is passed on to the IxsaRio builder.
        /// </summary>
        public virtual DomainId? OwnershipDomainId => null;

        public Channel RoutingChannel { get; set; }

        #region Implementation of IHostsDeviceParameters

        bool IHostsDeviceParameters.CanBeWrittenTo => true;

        Families IHostsDeviceParameters.Family => Families.NetIo;

        SeverityTraceSource IHostsDeviceParameters.Trace => Trace;

        #endregion
    }

    public abstract class DanteDeviceIO<TParameterId> : DanteDeviceIO, IHostsAccessibleDeviceParameters<TParameterId>, ISnapshottable
        where TParameterId : struct
    {
        #region Fields & Constructor

        protected DanteDeviceIO(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            PriroraAssert.Assert(domainsProvider != null);

            // The order matters: parameters are built, ordered for snapshot recall with empty
            // slots dropped, given their propagation policy and attached, and only then flagged
            // ready.
            m_parametersById = ParameterRangeBuilder.Instance.BuildParameters<TParameterId>((IHostsDeviceParameters)this);

            var parameters = ParametersById.OrderForSnapshotRecall().Select(x => x.Value).WhereNotNull().ToArray();

            parameters.ConfigureStatePropagationPolicy();

            AttachParameters(parameters);

            // This runs inside the constructor, so callers learn of readiness through
            // DeviceParametersReady, which is already true once construction returns.
            RaiseDeviceParametersReady();
        }

        private readonly EnumeratedParametersCollection<TParameterId> m_parametersById;

        public bool DeviceParametersReady { get; private set; }

        #region DeviceParametersReadyChanged Event

        public event EventHandler DeviceParametersReadyChanged;

        private void RaiseDeviceParametersReady()
        {
            DeviceParametersReady = true;

            DeviceParametersReadyChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #endregion

        #region IHostsAccessibleDeviceParameters<TParameterId> Members

        public EnumeratedParametersCollection<TParameterId> ParametersById => m_parametersById;

        public void PerformActionOnDeviceParameters(Action<DeviceParameter> actionToPerform, Func<DeviceParameter, bool> predicate)
        {
            // Uses the same recall order and null filtering as construction, and the predicate
            // runs before the action, so only matching parameters are touched.
            var sendParameters = ParametersById.OrderForSnapshotRecall().Select(x => x.Value).WhereNotNull().Where(predicate);

            foreach (var current in sendParameters)
            {
                actionToPerform(current);
            }
        }

        public TDeviceParameter GetDeviceParameter<TDeviceParameter>(TParameterId parameterId) where TDeviceParameter : DeviceParameter
        {
            // The cast gives null, not an exception, when the stored parameter is not a
            // TDeviceParameter.
            return ParametersById.TryGetValueOrDefault(parameterId) as TDeviceParameter;
        }

        public override IEnumerable<TDeviceParameter> GetDeviceParametersOfType<TDeviceParameter>()
        {
            // Reads Values directly, so results follow the collection's own order rather than the
            // recall order; OfType drops nulls.
            return ParametersById.Values.OfType<TDeviceParameter>();
        }

        /// <summary>
        /// Defaults to the channel Number; subclasses may report a different number to the IxsaRio
        /// builder.
        /// </summary>
        public virtual ushort PriroraConMonComponentsChannelNumber => Number;

        internal override IBuildsIxsaRioParameters GetIxsaRioParametersBuilder()
        {
            return new IxsaRioChannelParametersBuilder<TParameterId>(ParametersById, PriroraConMonComponentsChannelNumber, OwnershipDomainId);
        }

        #endregion

        #region Implementation of ISnapshottable

        public Dictionary<object, object> TakeSnapshot()
        {
            return ParametersById.TakeSnapshotOfParameterStates();
        }

        public bool ApplySnapshot(Snapshot snapshot)
        {
            // Snapshots are taken from the whole collection but applied in recall order, the same
            // order used when the parameters were attached.
            return ParametersById.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        #endregion
    }
}
