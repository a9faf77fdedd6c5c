using System;
using System.Collections.Generic;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// This class is the base of UI control classes that display a generic parameter.
    /// </summary>
    /// <remarks>Derived classes MUST call <see cref="ReferenceContextRegistryTree.ProcessForm"/> when they wish to update the value.
    /// 
    /// Derived classes MUST NOT call Bind on <see cref="ReferenceContextRegistryTree.ClearParameter"/>.</remarks>
    public class ActionManagerRegistryTree<urlList> : ReferenceContextRegistryTree<urlList>, PaneTypeRegistryTree<urlList>, ConditionCollectionRegistryTree
        where urlList : struct
    {
        /// <summary>
        /// Grouping-method key that selects no grouping. Also the default passed to the lookup.
        /// </summary>
        public const string lastNode = "None";

        // Callback raised when the value changes.
        private Action<urlList> nextName;

        // Encapsulate getter/setter to store in base type.
        private MenuItemDictionaryRegistryTree activeCaption;

        /// <summary>
        /// Creates a generic control wrapping an enum parameter.
        /// </summary>
        public ActionManagerRegistryTree(FunctionId referenceLinkedItemAction, string[] singleQueue, AutoSection referenceLinkedItemStream, EnumValueEventArgs<urlList> attrPropagation)
            : base(attrPropagation, (IEnumerable<urlList>)null)
        {
            // Determine the child control and child ViewModel type to use.
            PathInfoRegistryTree i = ClientInfoRegistryTree.ConnectWindow(this)
                ? (PathInfoRegistryTree)new MemoryQueueRegistryTree<urlList>(referenceLinkedItemAction, singleQueue, this, DisplayAs.IntegralType)
                : new ResourceTreeRegistryTree<urlList>(referenceLinkedItemAction, singleQueue, this, DisplayAs.IntegralType);

            // The constructor picks a view model, a section binding and a grouping strategy, then
            // hands all three to PrintFunction.
            ActionSettingsRegistryTree o = QueueResolverRegistryTree.ConnectWindow(this, referenceLinkedItemStream);

            string q = NetworkSetRegistryTree.ConnectWindow(this, lastNode);
            IconQueueRegistryTree r;
            switch (q)
            {
                case lastNode:
                    r = new ToolboxOptionsRegistryTree(this);
                    break;
                case "MasterSetsSlaves":
                    r = new ClientProviderRegistryTree(this, true, false);
                    break;
                case "LinkTo":
                    r = new ImageEditorRegistryTree(this);
                    break;
                // An unrecognised grouping method fails construction, as in
                // ReferenceStackRegistryTree, instead of leaving the control unconfigured.
                default:
                    throw new NotSupportedException("Unsupported or invalid grouping specified");
            }
            PrintFunction(i, o, r);
        }

        /// <summary>
        /// Provides access to ViewModel of this reference.
        /// </summary>
        public DeploymentTokenRegistryTree GenericFunction { get { return this; } }

        #region ConditionCollectionRegistryTree Implementation

        MenuItemDictionaryRegistryTree ConditionCollectionRegistryTree.ClearDomain
        {
            get { return activeCaption; }
            set { activeCaption = value; }
        }

        #endregion

        #region PaneTypeRegistryTree<urlList> Implementation

        /// <summary>
        /// Child parameter wrapped by this reference.
        /// </summary>
        urlList PaneTypeRegistryTree<urlList>.AddAssembly
        {
            get { return DisconnectReference.EnumValue; }
        }

        void PaneTypeRegistryTree<urlList>.ProcessForm(urlList d)
        {
            // The true flag is passed with the new enum value; its meaning is defined in
            // ReferenceContextRegistryTree.
            ProcessForm(new EnumValueEventArgs<urlList>(d), true);
        }

        void PaneTypeRegistryTree<urlList>.BatchBuildDomain(Action<urlList> d)
        {
            nextName = d;
        }
        
        /// <summary>
        /// Forwards every value change to the callback registered by BatchBuildDomain, which is
        /// SolutionStackRegistryTree.ClearNetwork. Before registration, changes are dropped.
        /// </summary>
        protected override void UpdateHardware()
        {
            Action<urlList> c = nextName;
            if (c != null)
                c(DisconnectReference.EnumValue);
        }

        #endregion
    }
}
