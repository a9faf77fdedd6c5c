namespace PRIRORA.SolraLor.GenericControl
{
    using System;
    using GenericFunctionLib;
    using NetworkTypes;
    using UtilsLib;

    /// <summary>
    ///     Provides means to adjust source or destination gain.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         Its current value is published as an offset to any offsetted functions, which are
    ///         notified whenever the hardware is updated.
    ///     </para>
    /// </remarks>
    internal sealed class GainOffsetFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="GainOffsetFunction" /> class.
        /// </summary>
        /// <param name="id">The identifier for this function, used to reference it in VDAC contexts.</param>
        public GainOffsetFunction(FunctionId id)
            : base(0.0)
        {
            // No storage, so the offset is not kept in snapshots; master/slave grouping links it
            // to grouped functions.
            this.SetFunctions(
                new KnobGenericAssignerFunction(id, DisplayAs.Gn, categorySet, this, false),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this));
            this.GenericAssignerFunction.SetInputValidity(InputValidity.OutputInputValid, true);
        }

        /// <summary>
        ///     Will be used to refer to the knob, and to describe the function type.
        /// </summary>
        private static readonly string[] categorySet = { "GnOf", "Gain offset" };

        /// <inheritdoc />
        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            // Listeners are told only after the base hardware update, so they read the value that
            // was just applied.
            this.RaiseOffsetChanged();
        }

        /// <summary>
        ///     Gets the value by which the offsetted functions must offset themselves.
        /// </summary>
        public double Offset => this.CurrentRealValue.RealValue;

        /// <summary>
        ///     Event raised when the <see cref="Offset" /> changes.
        /// </summary>
        public event EventHandler OffsetChanged;

        /// <summary>
        ///     Raises the <see cref="OffsetChanged" /> event.
        /// </summary>
        private void RaiseOffsetChanged()
        {
            // With no subscribers nothing is raised; the event carries no data, so handlers must
            // read Offset from the sender.
            this.OffsetChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
