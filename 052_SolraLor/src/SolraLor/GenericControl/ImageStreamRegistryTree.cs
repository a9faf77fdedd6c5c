using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A control that provides a text value.
    /// </summary>
    public class ImageStreamRegistryTree : SolutionStackRegistryTree<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageStreamRegistryTree"/> class.
        /// </summary>
        /// <param name="control">The controlled function.</param>
        public ImageStreamRegistryTree(BookmarkStreamRegistryTree control) : base(control) { }

        /// <summary>
        /// The text value part of the control.
        /// </summary>
        public class BookmarkStreamRegistryTree : DatabaseSiteRegistryTree, PaneTypeRegistryTree<string>,
                                                ConditionCollectionRegistryTree
        {
            private Action<string> valueChanged;
            private MenuItemDictionaryRegistryTree remoteFunction;
            /// <summary>
            /// Initializes a new instance of the <see cref="BookmarkStreamRegistryTree"/> class.
            /// </summary>
            /// <param name="id">The function id.</param>
            /// <param name="names">The names.</param>
            /// <param name="autoSection">The auto section.</param>
            /// <param name="text">The initial text.</param>
            public BookmarkStreamRegistryTree(FunctionId id, string[] names, AutoSection autoSection, string text = "") :
                base(new TextValueEventArgs(text))
            {
                // The storage comes from the configured storage type, so a snapshot setting with
                // no auto section throws here, during construction.
                PrintFunction(new LineOptionsRegistryTree(id, names, this),
                                QueueResolverRegistryTree.ConnectWindow(this, autoSection),
                                new ToolboxOptionsRegistryTree(this));
            }

            /// <summary>
            /// Returns the function itself; unlike the integer control, this member is public
            /// rather than an explicit interface member.
            /// </summary>
            public DeploymentTokenRegistryTree GenericFunction
            {
                get { return this; }
            }

            MenuItemDictionaryRegistryTree ConditionCollectionRegistryTree.ClearDomain
            {
                get { return remoteFunction; }
                set { remoteFunction = value; }
            }

            string PaneTypeRegistryTree<string>.AddAssembly
            {
                get { return DeployPane.TxtValue; }
            }

            /// <summary>
            /// Passes true as the second argument, unlike the integer control, which passes false.
            /// </summary>
            void PaneTypeRegistryTree<string>.ProcessForm(string value)
            {
                base.ProcessForm(new TextValueEventArgs(value), true);
            }

            void PaneTypeRegistryTree<string>.BatchBuildDomain(Action<string> callback)
            {
                // Only one callback is held; a new registration replaces the old one.
                valueChanged = callback;
            }

            /// <summary>
            /// When the hardware has the value changed, passes the new text to the registered callback.
            /// </summary>
            protected override void UpdateHardware()
            {
                valueChanged?.Invoke(DeployPane.TxtValue);
            }
        }
    }
}
