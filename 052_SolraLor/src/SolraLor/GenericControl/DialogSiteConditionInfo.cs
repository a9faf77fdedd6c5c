/*
 * Integer function starting at -1 across the full Int32 range that drives a meter assigner instead
 * of hardware. Each SetValue stores the value in the base, then copies it into the assigner's
 * Pretend, which re-prepares only when the number changes.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;


namespace SolraLor.GenericControl
{
    internal sealed class DialogSiteConditionInfo : ParameterControlIntRealGenericFunction
    {
        public DialogSiteConditionInfo(FunctionId functionId)
            : base(-1, Int32.MinValue, Int32.MaxValue)
        {
            SetFunctions(new ToolboxFactoryConditionInfo(functionId, this), new NoGenericStorage(this), new NoGenericGrouping(this));
        }


        public ToolboxFactoryConditionInfo MeterAssigner
        {
            get { return GenericAssignerFunction as ToolboxFactoryConditionInfo; }
        }


        /// <summary>
        /// Left empty because the value acts through MeterAssigner, not hardware.
        /// </summary>
        protected override void UpdateHardware()
        {
        }


        public override void SetValue(int value)
        {
            base.SetValue(value);
            MeterAssigner.Pretend = value;
        }
    }
}
