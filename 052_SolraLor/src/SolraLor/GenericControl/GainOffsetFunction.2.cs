/*
 * Provides a gain offset control: a linear percentage knob starting at 0, with no storage and
 * master/slave grouping, that publishes its current value as an offset. Each hardware update
 * raises OffsetChanged after the base update, so subscribers such as an OffsetKnobAssignerFunction
 * hooked through HookOffset read the new Offset.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.UtilsLib.OS.Windows;

namespace SolraLor.GenericControl
{
    internal sealed class GainOffsetFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        private static readonly String[] filterPosition = new[] { "GnOf", "Gain offset" };

        public GainOffsetFunction(FunctionId functionId)
            : base(0)
        {
            SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.Tier, filterPosition, this, false,
                                                         ScaleType.Linear, Double.NaN, Double.NaN, 1,
                                                         DisplayUnits.Percentage,
                                                         KnobGenericAssignerFunction.LinkBehaviour.Offset, false),
                         new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
            GenericAssignerFunction.SetInputValidity(InputValidity.RealValueToSet, true);
        }

        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            // Raised after base.UpdateHardware so that listeners read the value just applied.
            RaiseOffsetChanged();
        }

        #region IOffsetsValue

        public double Offset
        {
            // The offset is the current real value itself; for example, a knob at 5 gives an
            // offset of 5.
            get { return CurrentRealValue.RealValue; }
        }

        public event EventHandler OffsetChanged;

        #endregion

        #region RaiseOffsetChanged

        private void RaiseOffsetChanged()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            var copiesOfDelegate = OffsetChanged;
            if (null != copiesOfDelegate)
                copiesOfDelegate(this, EventArgs.Empty);
        }
        #endregion
    }
}
