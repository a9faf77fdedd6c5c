/*
 * Holds an adjustable gain offset and publishes it through IOffsetsValue<double>. The offset
 * starts at 0, is not stored in snapshots and is grouped master/slave. After each hardware update,
 * OffsetChanged fires. A subscriber such as OffsetKnobGenericAssignerFunction can then read Offset
 * and shift its own ranges and values to match.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    ///     Generic function base class. Hosts a function that represents an adjustable gain offset.
    ///     Mainly a wrapper around <see cref="KnobGenericAssignerFunction" />.
    /// </summary>
    internal sealed class GainOffsetGenericFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        /// <summary>
        /// These are the short and long names that the knob assigner shows.
        /// </summary>
        private static readonly string[] FunctionNames = { "GnOf", "Gain offset" };

        public GainOffsetGenericFunction( FunctionId id )
            : base( 0.0d )
        {
            SetFunctions(
                new KnobGenericAssignerFunction(
                    id,
                    DisplayAs.Volts,
                    FunctionNames,
                    this,
                    false,
                    ScaleType.Linear,
                    double.NaN,
                    double.NaN,
                    1.0d,
                    DisplayUnits.Native,
                    KnobGenericAssignerFunction.LinkBehaviour.Callback,
                    false ),
                new NoGenericStorage( this ),
                new LinkToMasterSlaveGenericGrouping( this ) );

            // This follows SetFunctions, so the assigner it reaches is the knob just created.
            GenericAssignerFunction.SetInputValidity( InputValidity.True, true );
        }

        /// <summary>
        /// The base update runs first, so listeners only hear of the change after the hardware has
        /// been updated.
        /// </summary>
        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            RaiseOffsetChanged();
        }

        /// <summary>
        ///     The numeric value of the current offset.
        /// </summary>
        public double Offset
        {
            // The offset is simply the current real value. Setting the function to 2.5 gives an
            // Offset of 2.5.
            get { return CurrentRealValue.RealValue; }
        }

        #region IOffsetsValue<double> Members
        /// <summary>
        /// OffsetKnobGenericAssignerFunction.AttachOffsetSource subscribes to this event.
        /// </summary>
        public event EventHandler OffsetChanged;
        #endregion

        private void RaiseOffsetChanged()
        {
            // Copying the handler to a local, then invoking with ?., skips the call when there are
            // no subscribers. It also guards against a handler being removed between the check and
            // the call.
            EventHandler handler = OffsetChanged;
            handler?.Invoke( this, EventArgs.Empty );
        }
    }
}
