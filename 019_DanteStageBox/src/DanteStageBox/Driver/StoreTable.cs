/*
 * Defines a stage box driver classified as "16 In Dante Stage Box". Its Dante channel ranges are
 * built from RangeSpecifier(16, 0) and RangeSpecifier(0, 0). The private constructor limits
 * creation to the nested QueueStack factory, which the stage box classification parameterises.
 * Both trace sources are static, so every instance logs to the same pair.
 */
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    [DeviceClassification( "16 In Dante Stage Box", false )]
    [StageBoxDeviceContracts]
    [StageBoxSpecification( 16, 0, 4, 4 )]
    internal sealed class StoreTable : DriveSite
    {
        /* PROPERTIES. */

        public const ushort colorHeader = 16;

        /* SINK. */

        public override SeverityTraceSource Trace { get { return traceSource; } }
        public override SeverityTraceSource InfoTrace { get { return infoTraceSource; } }

        /* SINGLETON. */

        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource
                ( "DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver" );
        /// <summary>
        /// Separate source constructed at Information level, paired with the main source above
        /// under the same name plus an "(info)" suffix.
        /// </summary>
        private static readonly SeverityTraceSource infoTraceSource =
            new SeverityTraceSource
                ( "DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver(info)"
                , System.Diagnostics.SourceLevels.Information );

        /* PRIVATE. */

        private static readonly DanteChannelRanges
            channelRanges = new DanteChannelRanges( new RangeSpecifier( 16, 0 ), new RangeSpecifier( 0, 0 ) );

        /// <summary>
        /// The shared static channelRanges, with zero channels in its second range, goes to the
        /// base constructor, so every instance of this model gets the same layout.
        /// </summary>
        private StoreTable( DeviceDriverConstructionArgs args )
            : base( args, channelRanges )
        {
            PriroraAssert.Assert( args != null );

            // Runs after the argument check, as the last step of construction.
            FinishInit();
        }

        /* NESTED. */

        internal sealed class QueueStack : ContextFactory<StoreTable>
        {
            /* CONSTRUCTION. */

            internal QueueStack
                ( UncompensatedSixteenInClassification classification )
                : base( classification ) { }

            /* OVERRIDE. */

            protected override DeviceDriverBase ProcessContext( DeviceDriverConstructionArgs args )
            {
                // A new driver is created per call from the supplied construction arguments.
                return new StoreTable( args );
            }
        }
    }
}
