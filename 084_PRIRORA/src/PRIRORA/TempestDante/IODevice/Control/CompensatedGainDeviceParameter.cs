using System;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// A gain device parameter that is exposed on the network as a compensated gain parameter, used together with
    /// <see cref="CompensatingTrimGainDeviceParameter"/>.
    /// </summary>
    [ParameterType(typeof(GainParameter))]
    public sealed class CompensatedGainDeviceParameter : DecibelValueDeviceParameter, ISupportsConMonValueManager
    {
        /// <summary>
        /// Backing value for <see cref="ISupportsConMonValueManager.ConMonValueManager"/>.
        /// </summary>
        private IConMonValueManager conMonValueManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompensatedGainDeviceParameter"/> class with the specified context and range.
        /// </summary>
        /// <param name="context">The parameter context.</param>
        /// <param name="range">The parameter's decibel range.</param>
        /// <param name="initialValue">The initial value to be applied upon startup.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> or <paramref name="range"/> is <see langword="null"/>.
        /// </exception>
        public CompensatedGainDeviceParameter(ParameterContext context, DecibelRange range, float? initialValue = default(float?))
            : base(context, range, initialValue)
        {
        }

        /// <inheritdoc />
        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager
        {
            get
            {
                return conMonValueManager;
            }
            set
            {
                conMonValueManager = value;
            }
        }

        /// <inheritdoc />
        public override void BuildNetParameter()
        {
            // The compensated network type is what distinguishes this parameter from an ordinary
            // gain on the network; the trim counterpart builds the matching compensating type.
            NetParameter = new FloatCompensatedGainParameter(Name, this, Range);
        }

        /// <summary>
        /// <para>
        /// <inheritdoc cref="DeviceParameter{TNativeValueType,TFormattedValueType}.AreConsideredEqual"/>
        /// </para>
        /// </summary>
        /// <inheritdoc cref="DeviceParameter{TNativeValueType,TFormattedValueType}"/>
        protected override bool AreConsideredEqual(float first, float second)
        {
            // Gains are compared with a decibel tolerance rather than exact float equality, so
            // tiny rounding differences do not count as value changes.
            return DecibelUtils.GainsAreConsideredEqual(first, second);
        }

        /// <inheritdoc />
        public override bool GetCurrentNativeValue(out float nativeValue)
        {
            // Reads go through the shared ConMon value manager, which may be null until assigned
            // through the interface property.
            return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue(
                ((ISupportsConMonValueManager)this).ConMonValueManager,
                out nativeValue);
        }

        /// <inheritdoc />
        protected override bool SetValueInHost(float formattedValue)
        {
            // Writes are routed through the value manager rather than sent directly, so they can
            // be coordinated with other parameters on the same device.
            return SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost(
                this,
                ((ISupportsConMonValueManager)this).ConMonValueManager,
                formattedValue);
        }

        /// <inheritdoc />
        protected override bool ShouldPropagateReceivedNativeValue(float nativeValue, bool isValueFromBulkStatus)
        {
            // The shared extension gets the first veto on a received value; the base rules apply
            // only if it lets the value through.
            if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
            {
                return false;
            }
            // Returning false here drops the received value without updating this parameter.
            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }

        /// <inheritdoc />
        protected override bool IsFormattedValueSetViaDependency =>
            SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this)?.ConMonValueManager);
    }
}
