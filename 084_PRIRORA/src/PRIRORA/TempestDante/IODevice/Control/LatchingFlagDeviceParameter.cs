using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// A boolean device parameter that starts read-only and latches once a <see langword="true"/> value has been received
    /// from the device, after which it becomes writable. Setting it makes it read-only again and clears the latch.
    /// </summary>
    [ParameterType(typeof(BoolParameter))]
    public sealed class LatchingFlagDeviceParameter : BoolDeviceParameter<bool>, ISupportsConMonValueManager
    {
        /// <summary>
        /// Backing value for <see cref="ISupportsConMonValueManager.ConMonValueManager"/>.
        /// </summary>
        private IConMonValueManager conMonValueManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="LatchingFlagDeviceParameter"/> class with the specified context.
        /// </summary>
        /// <param name="parameterContext">The parameter parameterContext.</param>
        public LatchingFlagDeviceParameter(ParameterContext parameterContext)
            : base(parameterContext.Host)
        {
            Name = parameterContext.Name;
            // Starts read-only until the device confirms a true value.
            UpdateReadOnly(this, true, true);
        }

        /// <inheritdoc />
        public override void BuildNetParameter()
        {
            NetParameter = new BoolParameter(Name, this);
        }

        /// <inheritdoc/>
        public override bool ConvertFormattedValueToNativeValue(bool formattedValue, out bool nativeValue)
        {
            // no such conversion to native value. return false.
            nativeValue = false;
            // Returns false so the formatted value is never turned into a native one; writes act
            // only through SetValueInHost.
            return false;
        }

        /// <inheritdoc/>
        public override bool ConvertNativeValueToFormattedValue(bool nativeValue, out bool formattedValue)
        {
            formattedValue = nativeValue;
            return true;
        }

        /// <summary>
        /// The first <see langword="true"/> value received will set read-only to <see langword="false"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="isValueFromBulkStatus">Whether the value comes from a bulk status report.</param>
        /// <inheritdoc />
        public override bool ProcessNativeValue(object value, bool isValueFromBulkStatus)
        {
            // No Need to continue querying after getting a valid TRUE.
            if (ReceivedAnyConfirmedValue && FormattedValue)
            {
                // Once a confirmed true is held, further native values are ignored until
                // SetValueInHost re-arms the latch.
                return false;
            }

            // Pass the native value to the base.
            if (!base.ProcessNativeValue(value, isValueFromBulkStatus))
            {
                return false;
            }

            // Only true unlocks the parameter; a received false leaves it read-only.
            if (FormattedValue)
            {
                // This parameter will be available for modification once it has received one valid response.
                UpdateReadOnly(this, false, true);
            }
            return true;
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
        public override bool GetCurrentNativeValue(out bool nativeValue)
        {
            return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue(
                ((ISupportsConMonValueManager)this).ConMonValueManager,
                out nativeValue);
        }

        /// <inheritdoc />
        protected override bool SetValueInHost(bool formattedValue)
        {
            // Re-arm the latch: become read-only again and clear the received value.
            UpdateReadOnly(this, true, true);
            // Feeds a native false back through ProcessNativeValue, which clears the latch and
            // leaves the parameter read-only.
            ProcessNativeValue(false);
            // Reports success even though nothing is sent to the device.
            return true;
        }

        /// <inheritdoc />
        protected override bool ShouldPropagateReceivedNativeValue(bool nativeValue, bool isValueFromBulkStatus)
        {
            if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(
                nativeValue,
                this))
            {
                return false;
            }
            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }

        /// <inheritdoc />
        protected override bool IsFormattedValueSetViaDependency =>
            SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this)?.ConMonValueManager);

        /// <summary>
        /// Factory class used to builds instances of <see cref="LatchingFlagDeviceParameter"/>.
        /// </summary>
        public sealed class Factory : ParameterFactory
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Factory"/> class.
            /// </summary>
            public Factory()
            { }

            /// <inheritdoc />
            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                // The behaviours array is ignored.
                return new LatchingFlagDeviceParameter(context);
            }
        }
    }
}
