using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    ///     Generic assigner function that forms the basis for <see cref="MeterGenericFunction" />.
    /// </summary>
    internal sealed class MeterGenericAssignerFunction : GenericAssignerFunction
    {
        private const MeterDomain MeterEntryDomain = MeterDomain.Ungrouped;
        /// <summary>
        /// Variant zero selects the "Written For" variant, so the WrittenFor property chooses the
        /// meter rather than this constant.
        /// </summary>
        private const short MeterEntryVariant = 0; // Use the "Written For" meter variant value.
        private MeterOverloadDisplayMode overloadDisplayMode;
        private int writtenFor;
        private static readonly string[] MeterNames = { "Mtr", "Meter" };

        /// <summary>
        ///     Initialises the class for use.
        /// </summary>
        /// <param name="id">The ID to use for this assigner function.</param>
        /// <param name="function">
        ///     The generic function to which attached assigners will be making adjustments. Must not be
        ///     <code>null</code>.
        /// </param>
        public MeterGenericAssignerFunction( FunctionId id, GenericFunction function )
            : base( id, DisplayAs.Percentage, MeterNames, function, DisplayUnits.Native )
        {
            SetInputValidity( InputValidity.True, true );
        }

        /// <summary>
        ///     Controls which "Written For" variant of the <c>Mtr</c> meter to apply.
        /// </summary>
        /// <remarks>Default is zero, the generic <c>Mtr</c> meter.</remarks>
        public int WrittenFor
        {
            get { return writtenFor; }
            set
            {
                // Skipping equal values avoids a needless re-prepare, which matters because the
                // owning function writes this on every SetValue.
                if( writtenFor == value )
                    return;

                writtenFor = value;
                PrepareAgain();
            }
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction )
        {
            // Meters are read-only: input from attached assigners is always ignored and no value
            // is produced.
            ignoreAction = true;

            return null;
        }

        /// <summary>
        ///     Controls overload display of the meter.
        /// </summary>
        public MeterOverloadDisplayMode OverloadDisplayMode
        {
            get { return overloadDisplayMode; }
            set
            {
                // Unlike WrittenFor, this re-prepares even when the mode is unchanged.
                overloadDisplayMode = value;
                PrepareAgain();
            }
        }

        private MeterPrepareEventArgs.SourceInfo CreateSourceInfo()
        {
            return new MeterPrepareEventArgs.SourceInfo(
                new MeterEntry( MeterEntryDomain, MeterEntryVariant, WrittenFor ),
                MeterSourceFormattingInfo.FormatUnawareFormattingInfo );
        }

        protected override void CollatePrepareData()
        {
            // Prepare data is created lazily on first use and reused afterwards; the cast below
            // relies on it always being MeterPrepareEventArgs.
            if( PrepareData == null )
                PrepareData = new MeterPrepareEventArgs();

            var meterPrepareData = PrepareData as MeterPrepareEventArgs;
            // Clearing first keeps exactly one source entry however many times preparation runs.
            meterPrepareData.SourceInfoList.Clear();
            meterPrepareData.SourceInfoList.Add( CreateSourceInfo() );
            meterPrepareData.MeterOverloadDisplayMode = overloadDisplayMode;

            // The base call runs last so it sees the meter source and overload mode already filled
            // in.
            base.CollatePrepareData();
        }
    }
}
