/*
 * Wraps an EditorTokenServerLayout pane in MethodServerLayout<bool>. After the base UpdateHardware
 * runs, the pane writes any true value back as false through DisposeContext.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Container for an enable/mute assigner function
    /// </summary>
    public class WindowTreeServerLayout : MethodServerLayout<bool>
    {
        #region Construction


        public WindowTreeServerLayout(EditorTokenServerLayout nextPropStore)
            : base(nextPropStore)
        {
        }

        #endregion

        #region EnableFunctionPane Class
        /// <summary>
        /// Single SolraLor.Gui.Assigner.Resources.Assigner.Panes.EnablePane
        /// </summary>
        public class EditorTokenServerLayout : ReferenceLoaderServerLayout
        {
            public EditorTokenServerLayout(FunctionId nextPropStore, string[] syncObjectCache, AutoSection activeManager, bool wrapperDisposed = false)
                : base(nextPropStore, syncObjectCache, activeManager, wrapperDisposed)
            {
            }

            protected override void UpdateHardware()
            {
                // The base runs before the check, so it handles the true value before the value is
                // reset.
                base.UpdateHardware();
                if (ChangeIcon.BoolValue)
                {
                    // BoolValueEventArgs.False is pushed through DisposeContext only when
                    // ChangeIcon reads true; false values are left as they are.
                    DisposeContext(BoolValueEventArgs.False, false);
                }
            }
        }
        #endregion
    }
}
