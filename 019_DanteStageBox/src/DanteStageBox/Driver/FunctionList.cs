/*
 * Defines a stage box driver classified as "8 I/O Dante Stage Box", using two Dante channel ranges
 * each built from RangeSpecifier(8, 0). The constructor is private, so instances come only from
 * the nested SelectionEditor factory, whose ProcessContext builds one from the construction
 * arguments. Trace output goes to two static sources shared by all instances.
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
    [DeviceClassification( "8 I/O Dante Stage Box", false )]
    [StageBoxDeviceContracts]
    [StageBoxSpecification( 8, 8, 4, 4 )]
    internal sealed class FunctionList : DriveSite
    {
        /* PROPERTIES. */

        public const ushort colorHeader = 8;

        /* SINK. */

        public override SeverityTraceSource Trace { get { return traceSource; } }
        public override SeverityTraceSource InfoTrace { get { return infoTraceSource; } }

        /* SINGLETON. */

        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource
                ( "DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver" );
        /// <summary>
        /// Constructed with SourceLevels.Information, unlike the main source, so it carries
        /// informational messages.
        /// </summary>
        private static readonly SeverityTraceSource infoTraceSource =
            new SeverityTraceSource
                ( "DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver(info)"
                , System.Diagnostics.SourceLevels.Information );

        /* PRIVATE. */

        private static readonly DanteChannelRanges
            channelRanges = new DanteChannelRanges( new RangeSpecifier( 8, 0 ), new RangeSpecifier( 8, 0 ) );
        public const ushort syncObjectCount = 8;

        /// <summary>
        /// Private: only the nested factory can create this driver. The static channelRanges is
        /// handed to the base constructor before the body runs.
        /// </summary>
        private FunctionList( DeviceDriverConstructionArgs args )
            : base( args, channelRanges )
        {
            PriroraAssert.Assert( args != null );

            // Called last, after the base constructor has taken the construction arguments and
            // channel ranges.
            FinishInit();
        }

        /* NESTED. */
        
        internal sealed class SelectionEditor : ContextFactory<FunctionList>
        {
            /* CONSTRUCTION. */

            public SelectionEditor
                ( UncompensatedEightInOutClassification classification )
                : base( classification ) { }

            /* OVERRIDE. */

            protected override DeviceDriverBase ProcessContext( DeviceDriverConstructionArgs args )
            {
                // Each call builds a fresh driver; nothing is cached between calls.
                return new FunctionList( args );
            }
        }
    }
}
