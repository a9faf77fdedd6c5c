namespace PRIRORA.SolraLor.GenericControl
{
    /// <summary>
    ///     A controller that sets the value of the <see cref="DummyMeterFunction" />.
    /// </summary>
    internal class DummyMeterController : ParameterController<int>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DummyMeterController" /> class.
        /// </summary>
        /// <param name="target">
        ///     The <see cref="DummyMeterFunction" /> to control.
        /// </param>
        public DummyMeterController(DummyMeterFunction target)
            : base(target)
        {
        }
    }
}
