namespace PRIRORA.SolraLor.GenericControl
{
    using GenericFunctionLib;
    using NetworkTypes;

    /// <summary>
    ///     An analogue gain function whose assigner applies an offset to its value.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         The created function has a real value, with snapshot storage unless no snapshot section is given.
    ///     </para>
    /// </remarks>
    internal sealed class AnalogueGainFunction : GainParameterControlRealGenericFunction
    {
        /// <summary>
        ///     The initial offset for the gain assigner.
        /// </summary>
        private const double initialOffset = 0.5;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AnalogueGainFunction" /> class.
        /// </summary>
        /// <param name="id">The identifier to use in VDAC contexts.</param>
        /// <param name="snapshotStorageType">
        ///     The snapshot section in which this function is stored; no storage is used if it is empty.
        /// </param>
        public AnalogueGainFunction(FunctionId id, AutoSection snapshotStorageType)
            : base(0.0)
        {
            // The assigner starts with an offset of 0.5 until an attached offset source reports a
            // value.
            this.SetFunctions(
                new OffsetKnobAssigner(id, DisplayAs.Gn, categorySet, this, initialOffset),
                this.CreateStorage(snapshotStorageType),
                this.CreateGrouping());
        }

        /// <summary>
        ///     Will be used to refer to the knob, and to describe the function type.
        /// </summary>
        private static readonly string[] categorySet = new[] { "Gain", "Analogue Gain" };

        /// <summary>
        ///     Generates the appropriate generic storage when using a snapshot store.
        /// </summary>
        /// <param name="snapshotStorageType">Type of the snapshot storage.</param>
        /// <returns>A <see cref="GenericStorage" /> appropriate for the <paramref name="snapshotStorageType" />.</returns>
        private GenericStorage CreateStorage(AutoSection snapshotStorageType)
        {
            // An empty snapshot section means the gain is not stored at all.
            if (snapshotStorageType == AutoSection.Empty)
            {
                return new NoGenericStorage(this);
            }

            // A non-empty section gets offset-aware snapshot storage for that section.
            return new OffsetRealSnapshotStorageGenericStorage(this, snapshotStorageType, false);
        }

        /// <summary>
        ///     Generates the generic grouping which links this function to master/slave grouping.
        /// </summary>
        /// <returns>A <see cref="LinkToMasterSlaveGenericGrouping" /> for this function.</returns>
        private LinkToMasterSlaveGenericGrouping CreateGrouping()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
