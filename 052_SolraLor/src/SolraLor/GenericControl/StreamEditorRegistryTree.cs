namespace SolraLor.GenericControl
{
    using System;
    using System.ComponentModel.Composition;
    using PRIRORA.SolraLor.Parameters;
    using PRIRORA.NetworkTypes;
    using Utils;

    /// <summary>
    /// Provides a base editor for parameters.
    /// </summary>
    public abstract class StreamEditorRegistryTree
    {
        /// <summary>
        /// Gets the minimum number of label segments to use x2.
        /// </summary>
        public const int urlList = 4;

        /// <summary>
        /// Gets the type of parameter controlled by this editor.
        /// </summary>
        protected internal abstract Type ControlledParameterType { get; }

        /// <summary>
        /// Builds the editor.
        /// </summary>
        /// <param name="args">Editor arguments.</param>
        /// <returns>The get editor.</returns>
        protected abstract MenuItemDictionaryRegistryTree Build(PartitionContextRegistryTree args);

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamEditorRegistryTree"/> class.
        /// </summary>
        protected StreamEditorRegistryTree()
        {
        }

        /// <summary>
        /// Builds an editor without splitting up label.
        /// </summary>
        /// <param name="urlList">The parameter.</param>
        /// <param name="cancelInitialized">The component id.</param>
        /// <returns>The editor.</returns>
        internal MenuItemDictionaryRegistryTree TestStream(Parameter urlList, FunctionId cancelInitialized)
        {
            var name = urlList.Name;
            // Only the part after the last '.' is used. A name ending in '.' is kept whole, since
            // the text after it would be empty.
            var pivot = name.LastIndexOfAny(new[] { '.' });
            var node = pivot == -1 || pivot == name.Length - 1 ? name : name.Substring(pivot + 1);
            // Names longer than 4 characters get two labels: a shortened form built with
            // SplitStore and RemoveVowels, then the full name.
            var legends = node.Length > StreamEditorRegistryTree.urlList ? new[] { node.SplitStore(BuilderLoaderStubLoader.RemoveVowels, StreamEditorRegistryTree.urlList), node } : new[] { node };

            return this.Build(new PartitionContextRegistryTree { FunctionId = cancelInitialized, Legends = legends });
        }

        protected class PartitionContextRegistryTree
        {
            private FunctionId urlList;

            private string[] cancelInitialized;

            public PartitionContextRegistryTree()
            {
            }

            public FunctionId FunctionId { get => this.urlList; set => this.urlList = value; }

            public string[] Legends { get => this.cancelInitialized; set => this.cancelInitialized = value; }
        }
    }

    /// <summary>
    /// An editor for gain controls.
    /// </summary>
    [Export(typeof(StreamEditorRegistryTree))]
    public class GroupCollectionRegistryTree : StreamEditorRegistryTree
    {
        public GroupCollectionRegistryTree()
        {
        }

        /// <summary>
        /// This editor is chosen when the parameter being edited is a FloatGainParameter.
        /// </summary>
        protected internal override Type ControlledParameterType => typeof(FloatGainParameter);

        protected override MenuItemDictionaryRegistryTree Build(PartitionContextRegistryTree args) => new VectorSettingsRegistryTree(args.FunctionId);
    }

    /// <summary>
    /// An editor for Boolean states.
    /// </summary>
    [Export(typeof(StreamEditorRegistryTree))]
    public class ToolboxDesignerRegistryTree : StreamEditorRegistryTree
    {
        public ToolboxDesignerRegistryTree()
        {
        }

        protected internal override Type ControlledParameterType => typeof(BoolParameter);

        protected override MenuItemDictionaryRegistryTree Build(PartitionContextRegistryTree args) => new FunctionCollectionRegistryTree(new ActionQueueRegistryTree(args.FunctionId, args.Legends, 0, false));
    }

    /// <summary>
    /// An abstract editor for enumeration controls.
    /// </summary>
    /// <typeparam name="urlList">The exact type of Enumeration.</typeparam>
    public abstract class ComponentSettingsRegistryTree<urlList> : StreamEditorRegistryTree
        where urlList : struct
    {
        protected ComponentSettingsRegistryTree()
        {
        }

        /// <summary>
        /// Sealed so that every enum editor maps to EnumParameter of its own type argument.
        /// </summary>
        protected internal sealed override Type ControlledParameterType => typeof(EnumParameter<urlList>);

        protected sealed override MenuItemDictionaryRegistryTree Build(PartitionContextRegistryTree args)
        {
            return new PluginManagerRegistryTree<urlList>(
                new ActionManagerRegistryTree<urlList>(
                    args.FunctionId,
                    args.Legends,
                    0,
                    new EnumValueEventArgs<urlList>(new urlList())));
        }
    }

    /// <summary>
    /// An editor for integer controls.
    /// </summary>
    [Export(typeof(StreamEditorRegistryTree))]
    public sealed class AspectStackRegistryTree : StreamEditorRegistryTree
    {
        public AspectStackRegistryTree()
        {
        }

        protected internal override Type ControlledParameterType => typeof(IntParameter);

        protected override MenuItemDictionaryRegistryTree Build(PartitionContextRegistryTree args) =>
            new ImageSerializerRegistryTree(new ImageSerializerRegistryTree.PaneEventArgsRegistryTree(args.FunctionId, args.Legends, 0));
    }

    /// <summary>
    /// An editor for meter slots.
    /// </summary>
    [Export(typeof(StreamEditorRegistryTree))]
    public class ContextDesignerRegistryTree : StreamEditorRegistryTree
    {
        public ContextDesignerRegistryTree()
        {
        }

        protected internal override Type ControlledParameterType => typeof(MeterSlotParameter);

        protected override MenuItemDictionaryRegistryTree Build(PartitionContextRegistryTree args)
        {
            var token = new NodeHelperRegistryTree(args.FunctionId);
            // Meter slot editors always use the specified overload display mode.
            token.CloneAction.EnablePluginAndTestStream = MeterOverloadDisplayMode.specified;
            return new PartitionFactoryRegistryTree(token);
        }
    }

    /// <summary>
    /// An editor for pulses.
    /// </summary>
    [Export(typeof(StreamEditorRegistryTree))]
    public class PluginQueueRegistryTree : StreamEditorRegistryTree
    {
        public PluginQueueRegistryTree()
        {
        }

        protected internal override Type ControlledParameterType => typeof(PulseParameter);

        protected override MenuItemDictionaryRegistryTree Build(PartitionContextRegistryTree args)
        {
            return new ActivityServiceRegistryTree(new EditorDictionaryRegistryTree(args.FunctionId, args.Legends, 0, false));
        }
    }

    /// <summary>
    /// An editor for text information controls.
    /// </summary>
    [Export(typeof(StreamEditorRegistryTree))]
    public class ContextInfoRegistryTree : StreamEditorRegistryTree
    {
        public ContextInfoRegistryTree()
        {
        }

        protected internal override Type ControlledParameterType => typeof(StringParameter);

        protected override MenuItemDictionaryRegistryTree Build(PartitionContextRegistryTree args)
        {
            return new ImageStreamRegistryTree(new ImageStreamRegistryTree.BookmarkStreamRegistryTree(args.FunctionId, args.Legends));
        }
    }
}
