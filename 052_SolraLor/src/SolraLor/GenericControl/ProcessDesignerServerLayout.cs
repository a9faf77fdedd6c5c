/*
 * Wraps an AddinFactoryServerLayout pane in MethodServerLayout<bool>. The pane adds nothing of its
 * own and forwards its id, names, auto section and flag to ReferenceLoaderServerLayout.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using SolraLor;
using SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Container for an enable/mute assigner function
    /// </summary>
    public class ProcessDesignerServerLayout : MethodServerLayout<bool>
    {
        #region Construction

        public ProcessDesignerServerLayout(AddinFactoryServerLayout nextPropStore)
            : base(nextPropStore)
        {
        }

        #endregion

        #region EnableFunctionPane Class
        /// <summary>
        /// Single SolraLor.Gui.Assigner.Resources.Assigner.Panes.EnablePane
        /// </summary>
        public class AddinFactoryServerLayout : ReferenceLoaderServerLayout
        {
            /// <summary>
            /// All four arguments go to the base unchanged; wrapperDisposed defaults to false when
            /// omitted.
            /// </summary>
            public AddinFactoryServerLayout(FunctionId nextPropStore, string[] syncObjectCache, AutoSection activeManager, bool wrapperDisposed = false)
                : base(nextPropStore, syncObjectCache, activeManager, wrapperDisposed)
            {
            }
        }
        #endregion
    }
}
