using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using System.ComponentModel.Composition;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Assigner function containing a zero dBu reference level 16 bit function
    /// </summary>
    internal class TreeNodeDesignerServerLayout : MethodServerLayout<int>
    {
        /// <summary>
        /// Wraps the meter pane, so the reference level is held as an integer value.
        /// </summary>
        public TreeNodeDesignerServerLayout(ControlSettingsServerLayout nextPropStore)
            : base(nextPropStore)
        {
        }
    }
}
