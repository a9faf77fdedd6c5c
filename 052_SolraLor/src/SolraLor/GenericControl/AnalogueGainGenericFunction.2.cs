using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    ///     Gain function base class.
    /// </summary>
    internal sealed class AnalogueGainGenericFunction : GainParameterControlRealGenericFunction
    {
        private static readonly string[] FunctionNames = { "Gain", "Analogue Gain" };
        private const double GainKnobIncrement = 0.5;

        /// <summary>
        ///     Initialises this instance.
        /// </summary>
        /// <param name="id">The ID to assign this function.</param>
        /// <param name="section">The section used for snapshot storage. Use <c>Undefined</c> to have no storage.</param>
        public AnalogueGainGenericFunction( FunctionId id, AutoSection section )
            : base( 0.0d )
        {
            // The offset assigner lets a GainOffsetGenericFunction shift this gain once attached
            // as its offset source.
            SetFunctions(
                new OffsetKnobGenericAssignerFunction( id, DisplayAs.Volts, FunctionNames, this, GainKnobIncrement ),
                CreateStorage( section ),
                CreateGrouping() );
        }

        private GenericStorage CreateStorage( AutoSection section )
        {
            // Undefined means no snapshot storage; any other section enables offset-aware snapshot
            // storage.
            if( section == AutoSection.Undefined )
                return new NoGenericStorage( this );

            return new OffsetRealSnapshotStorageGenericStorage( this, section );
        }

        private LinkToMasterSlaveGenericGrouping CreateGrouping()
        {
            return new LinkToMasterSlaveGenericGrouping( this );
        }
    }
}
