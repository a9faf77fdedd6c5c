namespace PRIRORA.SolraLor.GenericControl
{
    using GenericFunctionLib;
    using NetworkTypes;

    /// <summary>
    ///     A simple assigner that is used as the basis for the dummy functions.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This assigner ignores every assigner action, hence it will not respond
    ///         to any value events.
    ///         It is created with Meter display, and provides a single meter source
    ///         selected by its functional index.
    ///     </para>
    /// </remarks>
    internal sealed class DummyMeterAssigner : GenericAssignerFunction
    {
        /// <summary>
        ///     The <see cref="MeterDomain" /> to provide to the meter server when requesting intent metering
        ///     functionality.
        /// </summary>
        private const MeterDomain meterDomain = MeterDomain.InputFunction;

        /// <summary>
        ///     The functional type to provide to the meter server when requesting intent metering functionality.
        /// </summary>
        private const short functionalType = 0;

        /// <summary>
        ///     The meter telescoping overload display mode that will be requested from the meter server.
        /// </summary>
        private MeterOverloadDisplayMode overloadDisplayMode;

        /// <summary>
        ///     The functional index to provide to the meter server when requesting intent metering functionality.
        /// </summary>
        private int functionalIndex;

        /// <summary>
        ///     Initializes a new instance of the <see cref="DummyMeterAssigner" /> class.
        /// </summary>
        /// <param name="id">
        ///     The identifier for this function, used to reference the function in VDAC operational table, resource maps and other contexts.
        /// </param>
        /// <param name="target">
        ///     The generic function to which this assigner will form the generic assignment system.
        /// </param>
        public DummyMeterAssigner(FunctionId id, GenericFunction target)
            : base(id, DisplayAs.Mtr, meterNames, target, DisplayUnits.Count)
        {
            // Marks the assigner's output input as valid at creation, before any meter source has
            // been prepared.
            this.SetInputValidity(InputValidity.OutputInputValid, true);
        }

        /// <summary>
        ///     Names to refer to the "Mtr" (bar graph) display type.
        /// </summary>
        private static readonly string[] meterNames = new[] { "Mtr", "Meter" };

        /// <summary>
        ///     An index that can be used to tell the meter server which meter source to use.
        /// </summary>
        public int FunctionalIndex
        {
            get => functionalIndex;

            set
            {
                // Skipping an unchanged index avoids a needless re-prepare, which would resend the
                // meter source request.
                if (functionalIndex == value)
                {
                    return;
                }

                functionalIndex = value;
                // The index is part of the prepared source entry, so the prepare data must be
                // rebuilt for the meter server to see the new source.
                this.PrepareAgain();
            }
        }

        /// <inheritdoc />
        /// <remarks>
        ///     <para>
        ///         Every action is ignored; this assigner does not respond to value events.
        ///     </para>
        /// </remarks>
        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            // Reporting the action as ignored with a null result means no value event from this
            // assigner ever changes the function.
            ignoreAction = true;
            return null;
        }

        /// <summary>
        ///     The meter telescoping overload display mode that will be requested from the meter server.
        /// </summary>
        public MeterOverloadDisplayMode OverloadDisplayMode
        {
            get => overloadDisplayMode;

            set
            {
                // Unlike the functional index, this re-prepares even when the mode is unchanged.
                this.overloadDisplayMode = value;
                this.PrepareAgain();
            }
        }

        /// <summary>
        ///     Creates the meter source information for this assigner.
        /// </summary>
        /// <returns>
        ///     The meter source information built from the meter domain, functional type and functional index.
        /// </returns>
        private MeterPrepareEventArgs.SourceInfo CreateSourceInfo() =>
            new (
                new MeterEntry(meterDomain, functionalType, FunctionalIndex),
                MeterSourceFormattingInfo.FormatUnawareFormattingInfo);

        /// <inheritdoc />
        protected override void CollatePrepareData()
        {
            // Prepare data is created lazily on first collation and reused afterwards; the cast
            // below assumes it is always meter prepare data.
            this.PrepareData ??= new MeterPrepareEventArgs();

            var meterPrepareData = (MeterPrepareEventArgs)this.PrepareData;

            // Clearing first keeps exactly one source entry; without it each re-prepare would
            // append another source.
            meterPrepareData.SourceInfoList.Clear();
            meterPrepareData.SourceInfoList.Add(CreateSourceInfo());
            meterPrepareData.MeterOverloadDisplayMode = overloadDisplayMode;
            
            // The base collation runs last, after the meter fields are filled in.
            base.CollatePrepareData();
        }
    }
}
