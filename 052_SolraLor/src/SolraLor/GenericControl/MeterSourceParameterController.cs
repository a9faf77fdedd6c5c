using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A <see cref="ParameterControl"/> that controls an int parameter of a thing/device.
    /// </summary>
    internal class MeterSourceParameterController : ParameterController<int>
    {
        #region Constructor

        /// <summary>
        /// Adds nothing beyond the base controller for the meter source function.
        /// </summary>
        public MeterSourceParameterController(MeterSourceParameterFunction function)
            : base(function)
        {
        }

        #endregion
    }
}
