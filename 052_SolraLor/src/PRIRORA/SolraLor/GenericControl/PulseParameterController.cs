using PRIRORA.SolraLor.GenericControl.GenericFunctions;

namespace PRIRORA.SolraLor.GenericControl
{
    /// <summary>
    /// Controls a Parameter corresponding to a pulse func.
    /// </summary>
    public class PulseParameterController : ParameterController<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PulseParameterController"/> class.
        /// </summary>
        /// <param name="function">Function which corresponds to the Parameter to control.</param>
        public PulseParameterController(PulseParameterControlBoolGenericFunction function)
            : base(function)
        {
        }
    }
}
