namespace PRIRORA.SolraLor.GenericControl
{
    using GenericFunctionLib;
    using NetworkTypes;

    /// <summary>
    ///     The dummy meter function.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This just provides an integer function whose value selects the meter source of its assigner.
    ///     </para>
    /// </remarks>
    internal sealed class DummyMeterFunction : ParameterControlIntRealGenericFunction
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DummyMeterFunction" /> class.
        /// </summary>
        /// <param name="id">
        ///     The identifier for this function, used to reference the function in VDAC operational table, resource maps and other contexts.
        /// </param>
        public DummyMeterFunction(FunctionId id)
            : base(-1, int.MinValue, int.MaxValue)
        {
            // No storage and no grouping: the value is neither saved nor shared with grouped
            // functions.
            this.SetFunctions(
                new DummyMeterAssigner(id, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
        }

        /// <summary>
        ///     Gets the parameter assigner function.
        /// </summary>
        /// <value>The <see cref="DummyMeterAssigner" />.</value>
        public DummyMeterAssigner MeterAssigner =>
            this.GenericAssignerFunction as DummyMeterAssigner;

        /// <inheritdoc />
        /// <remarks>
        ///     <para>
        ///         As this is a dummy and not an actual control function, it doesn't talk to hardware.
        ///     </para>
        /// </remarks>
        protected override void UpdateHardware()
        {
        }

        /// <inheritdoc />
        public override void SetValue(int value)
        {
            // The base value is set first, then the same integer selects the meter source, so any
            // int, including the default of -1, becomes the functional index.
            base.SetValue(value);
            // This relies on the assigner set in the constructor; MeterAssigner would be null if
            // another assigner type were installed.
            this.MeterAssigner.FunctionalIndex = value;
        }
    }
}
