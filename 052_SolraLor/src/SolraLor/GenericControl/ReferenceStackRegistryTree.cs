using SolraLor.GenericControl;
using System;
using System.Collections.Generic;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// This class is the base of UI control classes that display a generic (boolean/tristate/enum) parameter.
    /// This class is the base of UI control classes that display a generic parameter.
    /// </summary>
    /// <remarks>Derived classes MUST call <see cref="ReferenceContextRegistryTree.ProcessForm" /> when they wish to update the value.
    /// 
    /// Derived classes MUST NOT call Bind on <see cref="ReferenceContextRegistryTree.ClearParameter" />.</remarks>
    public abstract class ReferenceStackRegistryTree<urlList> : ReferenceContextRegistryTree<urlList>, PaneTypeRegistryTree<bool>, ConditionCollectionRegistryTree
        where urlList : struct
    {
        /// <summary>
        /// Grouping-method key that selects no grouping, and the default passed to the lookup.
        /// </summary>
        public const string lastNode = "None";

        private Action<bool> nextName;
        
        // Encapsulate getter/setter to store in base type.
        private MenuItemDictionaryRegistryTree activeCaption;

        /// <summary>
        /// Exposes the enum-backed value to the parameter layer as a bool. Derived classes supply
        /// the mapping through ClearToolbox and CopyActivator.
        /// </summary>
        protected ReferenceStackRegistryTree(FunctionId referenceLinkedItemAction, string[] singleQueue, AutoSection referenceLinkedItemStream, EnumValueEventArgs<urlList> attrPropagation)
            : base(attrPropagation, (IEnumerable<urlList>)null)
        {
            PathInfoRegistryTree i = ClientInfoRegistryTree.ConnectWindow(this)
                ? (PathInfoRegistryTree)new MemoryQueueRegistryTree<urlList>(referenceLinkedItemAction, singleQueue, this, DisplayAs.IntegralType)
                : new ResourceTreeRegistryTree<urlList>(referenceLinkedItemAction, singleQueue, (ReferenceContextRegistryTree<urlList>)this, DisplayAs.IntegralType);
            
            ActionSettingsRegistryTree o = QueueResolverRegistryTree.ConnectWindow(this, referenceLinkedItemStream);
            PrintFunction(i, o, OpenPciture());
        }
        
        private IconQueueRegistryTree OpenPciture()
        {
            string q = NetworkSetRegistryTree.ConnectWindow(this, lastNode);
            switch (q)
            {
                case lastNode:
                    return new ToolboxOptionsRegistryTree(this);
                case "MasterSetsSlaves":
                    return new ClientProviderRegistryTree(this, true, false);
                case "LinkTo":
                    return new ImageEditorRegistryTree(this);
                default:
                    // As in ActionManagerRegistryTree, an unknown grouping method fails
                    // construction here instead of leaving it half-configured.
                    throw new InvalidOperationException("Unsupported or invalid grouping method specified");
            }
        }

        /// <summary>
        /// Provides access to the ViewModel of this instance.
        /// </summary>
        public DeploymentTokenRegistryTree GenericFunction { get { return this; } }

        /// <summary>
        /// The two conversions should round-trip, so that CopyActivator(ClearToolbox(v)) keeps the
        /// bool meaning. Otherwise setting a value would not read back as set.
        /// </summary>
        abstract protected bool ClearToolbox(urlList value);
        abstract protected urlList CopyActivator(bool value);

        #region ConditionCollectionRegistryTree Implementation

        MenuItemDictionaryRegistryTree ConditionCollectionRegistryTree.ClearDomain
        {
            get { return activeCaption; }
            set { activeCaption = value; }
        }

        #endregion

        #region PaneTypeRegistryTree<bool> Implementation
        
        /// <summary>
        /// Value wrapped by this reference.
        /// </summary>
        bool PaneTypeRegistryTree<bool>.AddAssembly
        {
            get { return ClearToolbox(DisconnectReference.EnumValue); }
        }
        
        void PaneTypeRegistryTree<bool>.ProcessForm(bool d)
        {
            // The bool from the parameter is converted to an enum value before it is stored.
            ProcessForm(new EnumValueEventArgs<urlList>(CopyActivator(d)), true);
        }

        void PaneTypeRegistryTree<bool>.BatchBuildDomain(Action<bool> d)
        {
            nextName = d;
        }
        
        /// <summary>
        /// The enum value is converted to bool before it is reported to the registered callback.
        /// Nothing is reported until BatchBuildDomain has run.
        /// </summary>
        protected override void UpdateHardware()
        {
            Action<bool> c = nextName;
            if (c != null)
                c(ClearToolbox(DisconnectReference.EnumValue));
        }

        #endregion
    }
}
