using System;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// A gain device parameter that is exposed on the network as a compensating trim gain parameter, used together with
    /// <see cref="CompensatedGainDeviceParameter"/>.
    /// </summary>
    [ParameterType(typeof(GainParameter))]
    public sealed class CompensatingTrimGainDeviceParameter : DecibelValueDeviceParameter, ISupportsConMonValueManager
    {
        /// <summary>
        /// Backing value for <see cref="ISupportsConMonValueManager.ConMonValueManager"/>.
        /// </summary>
        private IConMonValueManager conMonValueManager;

        /// <summary>
        /// Backing value for <see cref="DefaultNullOffset"/>.
        /// </summary>
        private float defaultNullOffset;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompensatingTrimGainDeviceParameter"/> class with
        /// the specified context and range.
        /// </summary>
        /// <param name="context">The parameter context.</param>
        /// <param name="range">The parameter's decibel range.</param>
        /// <param name="initialValue">The parameter's initial value.</param>
        /// <param name="defaultNullOffset">The parameter's default compensating trim offset.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> or <paramref name="range"/> is <see langword="null"/>.
        /// </exception>
        public CompensatingTrimGainDeviceParameter(
            ParameterContext context, 
            DecibelRange range, 
            float? initialValue = default(float?), 
            float defaultNullOffset = 0) 
            : base(context, range, initialValue)
        {
            // The offset is fixed at construction and only read when the network parameter is
            // built, so it must be set before BuildNetParameter runs.
            DefaultNullOffset = defaultNullOffset;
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

        /// <summary>
        /// Gets the default compensating trim offset passed to the network parameter.
        /// </summary>
        public float DefaultNullOffset
        {
            get
            {
                return defaultNullOffset;
            }
            private set
            {
                defaultNullOffset = value;
            }
        }

        /// <inheritdoc />
        public override void BuildNetParameter()
        {
            // The default null offset is handed to the network parameter; changing
            // DefaultNullOffset afterwards would not reach an already built parameter.
            NetParameter = new FloatCompensatingTrimGainParameter(Name, this, Range, DefaultNullOffset);
        }

        /// <inheritdoc/>
        protected override bool AreConsideredEqual(float first, float second)
        {
            // Trim values use the same decibel tolerance as the compensated gain, so the pair
            // agree on when a value has changed.
            return DecibelUtils.GainsAreConsideredEqual(first, second);
        }

        /// <inheritdoc />
        public override bool GetCurrentNativeValue(out float nativeValue)
        {
            // Reads come from the ConMon value manager set through the interface property.
            return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue(
                ((ISupportsConMonValueManager)this).ConMonValueManager,
                out nativeValue);
        }

        /// <inheritdoc />
        protected override bool SetValueInHost(float formattedValue)
        {
            // Writes are routed through the value manager, the same path the compensated gain
            // uses.
            return SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost(
                this,
                ((ISupportsConMonValueManager)this).ConMonValueManager,
                formattedValue);
        }

        /// <inheritdoc />
        protected override bool ShouldPropagateReceivedNativeValue(float nativeValue, bool isValueFromBulkStatus)
        {
            // The extension may reject received values, for example while a dependent update is in
            // progress, before the base filtering applies.
            if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
            {
                return false;
            }
            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }

        /// <inheritdoc />
        protected override bool IsFormattedValueSetViaDependency =>
            SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this)?.ConMonValueManager);
    }
}
