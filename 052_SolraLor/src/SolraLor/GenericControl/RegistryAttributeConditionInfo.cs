/*
 * Gain-offset control shown in decibels and starting at 0 that publishes its current real value as
 * an offset. Each hardware update runs the base update and then raises OffsetChanged, so a
 * listener such as EmulatorDictionaryConditionInfo can read Offset and re-prepare. It has no
 * storage and uses master/slave grouping.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal sealed class RegistryAttributeConditionInfo : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        private static readonly string[] abbreviatedAutomatedNames = { "GnOf", "Gain offset" };

        public RegistryAttributeConditionInfo(FunctionId functionId)
            : base(0)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(functionId, DisplayAs.Decibels, abbreviatedAutomatedNames, this, false, ScaleType.Linear, Double.NaN, Double.NaN, 1.0d, DisplayUnits.UnitsChangedNotification, KnobGenericAssignerFunction.LinkBehaviour.Circular),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this));

            // Marks the assigner's input as valid for this validity kind.
            GenericAssignerFunction.SetInputValidity(InputValidity.DrivenCentisecondsRepeatableFramepresent, true);
        }


        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            RaiseOffsetChanged();
        }


        public double Offset
        {
            get
            {
                return CurrentRealValue.RealValue;
            }
        }

        public event EventHandler OffsetChanged;

        private void RaiseOffsetChanged()
        {
            // Copying the delegate first avoids a null call if the last handler unsubscribes
            // between the check and the call.
            EventHandler ev = OffsetChanged;
            if (ev != null) ev(this, EventArgs.Empty);
        }
    }
}
