using System;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// Holds the generic parameter value update to a device.
    /// </summary>
    /// <typeparam name="TValueType">Type of the formatted value of <see cref="Parameter"/>.</typeparam>
    public struct ParameterValueForHost<TValueType>
    {
        /// <summary>
        /// Backing value for <see cref="Parameter"/>.
        /// </summary>
        private DeviceParameter parameter;

        /// <summary>
        /// Backing value for <see cref="ValueManager"/>.
        /// </summary>
        private IConMonValueManager valueManager;

        /// <summary>
        /// Backing value for <see cref="FormattedValue"/>.
        /// </summary>
        private TValueType formattedValue;

        /// <summary>
        /// Gets or sets parameter.
        /// </summary>
        internal DeviceParameter Parameter
        {
            get
            {
                // Being a struct, copies of this value are independent; changing a copy in a list
                // does not change the list element.
                return this.parameter;
            }

            set
            {
                this.parameter = value;
            }
        }

        /// <summary>
        /// Gets or sets the value manager for <see cref="Parameter"/>, if it
        /// can be obtained from <see cref="ISupportsConMonValueManager"/>.
        /// </summary>
        internal IConMonValueManager ValueManager
        {
            get
            {
                // May be null when the parameter does not implement ISupportsConMonValueManager;
                // the consumer of the batch has to allow for that.
                return this.valueManager;
            }

            set
            {
                this.valueManager = value;
            }
        }

        /// <summary>
        /// Gets or sets the formatted value to be set to <see cref="Parameter"/>.
        /// </summary>
        internal TValueType FormattedValue
        {
            get
            {
                // Holds the value to send, not the current value; for a compensated gain it is the
                // already shifted gain.
                return this.formattedValue;
            }

            set
            {
                this.formattedValue = value;
            }
        }
    }
}
