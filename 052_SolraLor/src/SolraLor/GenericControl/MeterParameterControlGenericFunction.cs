/*
 * Integer parameter, starting at -1, that selects which automation-device meter its
 * MeterGenericAssignerFunction captures; it has no storage or grouping.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    sealed class MeterParameterControlGenericFunction : ParameterControlIntRealGenericFunction
    {
        public MeterParameterControlGenericFunction(FunctionId id) :
            base(-1, Int32.MinValue, Int32.MaxValue) { 
            this.SetFunctions(
                new MeterGenericAssignerFunction(id, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
        }

        public MeterGenericAssignerFunction MeterFunction => GenericAssignerFunction as MeterGenericAssignerFunction;

        /// <summary>
        /// Left empty: the value only drives the meter index, which SetValue forwards.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value) {
            base.SetValue(value);
			// The assigner re-prepares only when the index actually changes.
			MeterFunction.MeterIndex = value;
        }
    }
    
}
