/*
 * Integer parameter starting at -1 over the full int range whose value selects the meter source.
 * SetValue stores the value and forwards it to the MeterAssignerFunction made in the constructor.
 * UpdateHardware is empty, so no hardware write happens.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.UtilsLib.OS.Windows;

namespace SolraLor.GenericControl
{
    internal sealed class MeterSourceParameterFunction : ParameterControlIntRealGenericFunction
    {

        public MeterSourceParameterFunction(FunctionId functionId)
            : base(-1, Int32.MinValue, Int32.MaxValue)
        {
            SetFunctions(new MeterAssignerFunction(functionId, this), new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        public MeterAssignerFunction MeterAssigner
        {
            get { return GenericAssignerFunction as MeterAssignerFunction; }
        }

        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value)
        {
            base.SetValue(value);
            // The base stores the value first; an unchanged source causes no new prepare in the
            // assigner.
            MeterAssigner.MeterSource = value;
        }
    }
}
