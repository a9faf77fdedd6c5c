using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    ///     Meter generic function base class. Supports a single meter function.
    /// </summary>
    internal sealed class MeterGenericFunction : ParameterControlIntRealGenericFunction
    {
        /// <summary>
        ///     Initialises this instance.
        /// </summary>
        /// <param name="id">The ID to assign this function.</param>
        public MeterGenericFunction( FunctionId id )
            : base( -1, int.MinValue, int.MaxValue ) // Meters have no state to store, but keep the same (non) state as would be applicable to a logic signal
        {
            // Meters are neither stored in snapshots nor grouped, hence the no-op storage and
            // grouping.
            SetFunctions(
                new MeterGenericAssignerFunction( id, this ),
                new NoGenericStorage( this ),
                new NoGenericGrouping( this ) );
        }

        /// <summary>
        ///     The meter portion of this function.
        /// </summary>
        public MeterGenericAssignerFunction Meter
        {
            get { return GenericAssignerFunction as MeterGenericAssignerFunction; }
        }

        /// <summary>
        /// Nothing to push to hardware; the meter is driven entirely through prepare data.
        /// </summary>
        protected override void UpdateHardware() { }

        public override void SetValue( int value )
        {
            base.SetValue( value );
            // The integer value is the "Written For" variant, so setting it re-targets the meter,
            // e.g. SetValue(3) selects variant 3.
            Meter.WrittenFor = value;
        }
    }
}
