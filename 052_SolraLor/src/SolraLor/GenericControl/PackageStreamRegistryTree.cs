/*
 * Generic counterpart of the bool control. It stores its state as a bool in NavigateLine but
 * exposes it as the struct type urlList. It converts both ways through the
 * QueueFactoryRegistryTree<urlList> given at construction, using ToBool and ToEnum. Construction
 * mirrors the bool version, building path-info, mapping and icon-queue parts before PrintFunction,
 * except that callers may supply their own factories for the mapping and icon-queue parts.
 * Handlers set through BatchBuildDomain receive converted values.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;
using ValueEventArgs = PRIRORA.NetworkTypes.ValueEventArgs;

namespace SolraLor.GenericControl
{
    public abstract class PackageStreamRegistryTree<urlList> : TemplateStackRegistryTree, PaneTypeRegistryTree<urlList>, ConditionCollectionRegistryTree
        where urlList : struct
    {
        public const string lastNode = "None";
        private readonly QueueFactoryRegistryTree<urlList> addressHeader;
        private Action<urlList> messageInstance;
        private MenuItemDictionaryRegistryTree activeCaption;

        protected PackageStreamRegistryTree(FunctionId functionId, string[] cancelInitialized, AutoSection parentVersion, QueueFactoryRegistryTree<urlList> childUrl, urlList userDataID, Func<TemplateStackRegistryTree, ActionSettingsRegistryTree> categoryID = null, Func<TemplateStackRegistryTree, IconQueueRegistryTree> keywordsCount = null)
            : base(new BoolValueEventArgs(childUrl.ToBool(userDataID)))
        {
            // Assigned before any part is built, so a supplied factory that calls ClearToolbox or
            // CopyActivator on this already finds the converter.
            addressHeader = childUrl;
            var compression = ReplaceEditor(functionId, cancelInitialized);
            // A null categoryID falls back to QueueResolverRegistryTree. A null keywordsCount
            // falls back to ListMethod, which can throw NotSupportedException for an unknown
            // grouping name.
            var mapping = categoryID != null
                ? categoryID(this)
                : QueueResolverRegistryTree.ConnectWindow(this, parentVersion);
            var colors = keywordsCount != null ? keywordsCount(this) : ListMethod();

            PrintFunction(compression, mapping, colors);
        }

        private PathInfoRegistryTree ReplaceEditor(FunctionId functionId, string[] cancelInitialized)
        {
            return
                ClientInfoRegistryTree.ConnectWindow(this)
                    ? new ToolboxEventArgsRegistryTree(functionId, cancelInitialized, this)
                    : (PathInfoRegistryTree)new ControlTypeRegistryTree(functionId, cancelInitialized, this);
        }

        private IconQueueRegistryTree ListMethod()
        {
            // Same name-to-implementation mapping as the bool version, with "None" as the first
            // case.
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

        protected Action<urlList> UpdateHardwareHandler
        {
            get { return messageInstance; }
            private set { messageInstance = value; }
        }

        MenuItemDictionaryRegistryTree ConditionCollectionRegistryTree.ClearDomain
        {
            get { return activeCaption; }
            set { activeCaption = value; }
        }

        urlList PaneTypeRegistryTree<urlList>.AddAssembly
        {
            // Converts the stored bool with ToEnum, so the value returned depends entirely on the
            // converter.
            get { return CopyActivator(NavigateLine.BoolValue); }
        }

        void PaneTypeRegistryTree<urlList>.ProcessForm(urlList value)
        {
            // Only the bool from ToBool is stored. Two values the converter maps to the same bool
            // therefore read back as the same value.
            ProcessForm(BoolValueEventArgs.GetBoolValueEventArgs(ClearToolbox(value)), true);
        }

        void PaneTypeRegistryTree<urlList>.BatchBuildDomain(Action<urlList> handler)
        {
            // Replaces any earlier callback; null stops notification.
            UpdateHardwareHandler = handler;
        }

        protected bool ClearToolbox(urlList value)
        {
            return addressHeader.ToBool(value);
        }

        protected urlList CopyActivator(bool value)
        {
            return addressHeader.ToEnum(value);
        }

        protected override void UpdateHardware()
        {
            // Converts from the stored bool at notification time, reading the handler once as the
            // bool version does.
            var handler = UpdateHardwareHandler;
            if (handler != null)
            {
                handler(CopyActivator(NavigateLine.BoolValue));
            }
        }
    }
}
