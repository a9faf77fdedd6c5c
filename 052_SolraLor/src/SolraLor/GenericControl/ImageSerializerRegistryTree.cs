using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A control that provides a signed integer value selection.
    /// </summary>
    public class ImageSerializerRegistryTree : SolutionStackRegistryTree<int>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageSerializerRegistryTree"/> class.
        /// </summary>
        /// <param name="control">The controlled function.</param>
        public ImageSerializerRegistryTree(PaneEventArgsRegistryTree control)
            : base(control)
        {
        }

        /// <summary>
        /// The integer value part of the control, shown as a numeric slider.
        /// </summary>
        public sealed class PaneEventArgsRegistryTree : ViewStackRegistryTree
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="PaneEventArgsRegistryTree" /> class.
            /// </summary>
            /// <param name="id">The function id.</param>
            /// <param name="names">The names.</param>
            /// <param name="autoSection">The auto section.</param>
            public PaneEventArgsRegistryTree(FunctionId id, string[] names, AutoSection autoSection)
                :
                    base(0, int.MinValue, int.MaxValue)
            {
                // The storage comes from the configured storage type, so a snapshot setting with
                // no auto section throws here, during construction.
                PrintFunction(
                    new ComponentEditorRegistryTree(id, DisplayAs.NumericSlider, names, this, false),
                    QueueResolverRegistryTree.ConnectWindow(this, autoSection),
                    new ToolboxOptionsRegistryTree(this));
            }
        }
    }
}
