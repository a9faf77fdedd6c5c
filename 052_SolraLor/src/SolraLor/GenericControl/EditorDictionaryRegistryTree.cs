using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A boolean control that acts as a momentary button: once its value is set, it is reset to false.
    /// </summary>
    public class EditorDictionaryRegistryTree : ActivityProviderRegistryTree
    {
        public EditorDictionaryRegistryTree(FunctionId id, string[] names, AutoSection autoSection, bool flag = false) :
            base(id, names, autoSection, flag)
        {
        }
        /// <summary>
        /// When the hardware has the value changed, resets a set value back to false.
        /// </summary>
        protected override void UpdateHardware()
        {
            // The base update runs first so the set value reaches the hardware before it is
            // cleared.
            base.UpdateHardware();
            if (NavigateLine.BoolValue)
            {
                // Only a true value is reset, which keeps the reset to false from triggering a
                // second reset.
                base.ProcessForm(BoolValueEventArgs.False, false);
            }
        }
    }
}
