/*
 * Integer parameter, starting at -1 over the full int range, that selects the meter index of its
 * MemoryDesignerPaneEditor assigner. SetValue copies each value into ViewPciture.
 * ConnectionAttributePaneEditor wraps it as a ParameterController<int>.
 */
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class StoreTokenPaneEditor : ParameterControlIntRealGenericFunction
    {
        public StoreTokenPaneEditor(FunctionId funcId) 
            : base(-1, int.MinValue, int.MaxValue)
        {
            SetFunctions(new MemoryDesignerPaneEditor(funcId, this), new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        public MemoryDesignerPaneEditor AttachBuilder => GenericAssignerFunction as MemoryDesignerPaneEditor;

        /// <summary>
        /// Overridden empty, so the base hardware update never runs for this parameter.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value)
        {
            base.SetValue(value);

            AttachBuilder.ViewPciture = value;
        }
    }

    internal class ConnectionAttributePaneEditor : ParameterController<int>
    {
        public ConnectionAttributePaneEditor(StoreTokenPaneEditor bn)
            : base(bn)
        {
        }
    }
}
