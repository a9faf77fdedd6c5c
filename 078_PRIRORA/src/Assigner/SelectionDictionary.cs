/*
 * Defines a function with NoFunctionId, shown as a context menu, with no initial value, input
 * ignored and output always valid, whose Input override does nothing.
 */
namespace PRIRORA.Assigner
    {
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    internal class SelectionDictionary : AssignerFunction
        {
        internal SelectionDictionary() : base(CommonFunctionIds.NoFunctionId, DisplayAs.ContextMenu, null, InputValidity.IgnoreInput,
               OutputValidity.Always) { }

        protected internal override void Input(ValueEventArgs e) { }
        }
    }
