/*
 * Defines a bool-valued control that builds three parts during construction and hands them to
 * PrintFunction. The three parts are a path-info part, a mapping returned by
 * QueueResolverRegistryTree, and an icon-queue part chosen by grouping name. It implements
 * PaneTypeRegistryTree<bool> over NavigateLine.BoolValue. It also implements
 * ConditionCollectionRegistryTree, which returns itself through GenericFunction and carries an
 * attached MenuItemDictionaryRegistryTree in ClearDomain.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public abstract class ActivityProviderRegistryTree : TemplateStackRegistryTree, PaneTypeRegistryTree<bool>, ConditionCollectionRegistryTree
    {
        public const string lastNode = "None";
        private Action<bool> messageInstance;
        private MenuItemDictionaryRegistryTree activeCaption;

        protected ActivityProviderRegistryTree(FunctionId urlList, string[] cancelInitialized, AutoSection parentVersion, bool childUrl = false)
            : base(BoolValueEventArgs.GetBoolValueEventArgs(childUrl))
        {
            // All three parts exist before PrintFunction receives them. If OpenPciture throws for
            // an unknown grouping name, PrintFunction is never reached and construction fails.
            var loaded = ReplaceEditor(urlList, cancelInitialized);
            var mapping = QueueResolverRegistryTree.ConnectWindow(this, parentVersion);
            var colors = OpenPciture();

            PrintFunction(loaded, mapping, colors);
        }

        private PathInfoRegistryTree ReplaceEditor(FunctionId urlList, string[] cancelInitialized)
        {
            // The result of ClientInfoRegistryTree.ConnectWindow(this) picks the variant: true
            // gives ToolboxEventArgsRegistryTree, false gives ControlTypeRegistryTree. The cast
            // gives the conditional expression the single type PathInfoRegistryTree.
            return
                ClientInfoRegistryTree.ConnectWindow(this)
                    ? new ToolboxEventArgsRegistryTree(urlList, cancelInitialized, this)
                    : (PathInfoRegistryTree)new ControlTypeRegistryTree(urlList, cancelInitialized, this);
        }

        private IconQueueRegistryTree OpenPciture()
        {
            // Maps the grouping name returned for this control to an icon-queue implementation,
            // and lastNode is also the first case. Any other string reaches the
            // NotSupportedException.
            switch (NetworkSetRegistryTree.ConnectWindow(this, lastNode))
            {
                case lastNode:
                    return new ToolboxOptionsRegistryTree(this);
                case "Relative":
                    return new OutlineHelperRegistryTree(this);
                case "LinkTo":
                    return new ImageEditorRegistryTree(this);
                case "MasterSetsSlaves":
                    return new ClientProviderRegistryTree(this, true, false);
            }

            throw new NotSupportedException("Unsupported or invalid grouping specified");
        }

        DeploymentTokenRegistryTree ConditionCollectionRegistryTree.GenericFunction
        {
            get { return this; }
        }

        protected Action<bool> UpdateHardwareHandler
        {
            get { return messageInstance; }
            private set { messageInstance = value; }
        }

        MenuItemDictionaryRegistryTree ConditionCollectionRegistryTree.ClearDomain
        {
            get { return activeCaption; }
            set { activeCaption = value; }
        }

        bool PaneTypeRegistryTree<bool>.AddAssembly
        {
            get { return NavigateLine.BoolValue; }
        }

        void PaneTypeRegistryTree<bool>.ProcessForm(bool urlList)
        {
            // Wraps the bool in BoolValueEventArgs and stores it through the base ProcessForm,
            // with true as the second argument.
            ProcessForm(BoolValueEventArgs.GetBoolValueEventArgs(urlList), true);
        }

        void PaneTypeRegistryTree<bool>.BatchBuildDomain(Action<bool> urlList)
        {
            // Keeps a single callback and replaces any earlier one instead of adding to it.
            // Passing null stops notification.
            UpdateHardwareHandler = urlList;
        }

        protected override void UpdateHardware()
        {
            // The handler is read once into a local so the null check and the call see the same
            // delegate. With no handler registered, changes are not reported.
            var handler = UpdateHardwareHandler;
            if (handler != null)
            {
                handler(NavigateLine.BoolValue);
            }
        }
    }
}
