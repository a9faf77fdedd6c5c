/*
 * Keeps per-parameter controller state for a DeploymentTokenRegistryTree. That state is a mapping
 * key that can be set once, capabilities computed at construction, a mode value with a change
 * hook, and two flags, CloneDevice and ExtractQueue, each raising its own event on change. The
 * flags are derived from other controllers. When the token's grouping is a
 * QueueSerializerRegistryTree, OpenActivator tests the MenuItemDictionaryRegistryTree attached to
 * each listed ConditionCollectionRegistryTree, and the result also sets the assigner's input or
 * output validity. Entry points run this recomputation either on the attached objects of listed
 * controllers or on this instance alone.
 */
namespace SolraLor.GenericControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using GenericFunction;
    using PRIRORA.AssignerLib;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.SolraLor.Parameters;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using Utils;

    public abstract class MenuItemDictionaryRegistryTree
    {
        /// <summary>
        /// Every assigner, grouping and storage lookup goes through this token via ExitIcon.
        /// </summary>
        private readonly DeploymentTokenRegistryTree parentVersion;

        /// <summary>
        /// Null until MappingKey is assigned; once non-null it is never replaced.
        /// </summary>
        private ParameterMappingKey cancelInitialized;

        private bool childUrl;

        private bool userDataID;

        private TreeNodeEditorRegistryTree categoryID;

        private EventHandler cloneDeviceChanged;

        private EventHandler extractQueueChanged;

        private ControllerCapabilities containerCollection;

        /// <summary>
        /// Subclasses must supply AttachConfig and SplitStub. SplitStub is the flag ExitTreeNode
        /// tests on the attached objects of listed controllers.
        /// </summary>
        protected abstract bool AttachConfig
        {
            get;
        }

        protected abstract bool SplitStub
        {
            get;
        }

        protected MenuItemDictionaryRegistryTree(DeploymentTokenRegistryTree urlList)
        {
            this.parentVersion = urlList;
            // parentVersion must already be stored, because CloneServer reads it through ExitIcon.
            this.CloneServer();

            // The cast throws InvalidCastException unless the assigner is a
            // DisableableAssignerFunction; the assigner starts with validity false.
            var assigner = (DisableableAssignerFunction)this.ExitIcon.GenericAssignerFunction;
            assigner.SetValidity(false);
        }

        /// <summary>
        /// One trace source shared by all instances. Methods whose parameter is also named urlList
        /// must reach it as MenuItemDictionaryRegistryTree.urlList, because the parameter hides it.
        /// </summary>
        protected static SeverityTraceSource urlList = new SeverityTraceSource("SolraLor.GenericControl.ParameterController", true);

        public virtual ParameterMappingKey MappingKey
        {
            get
            {
                // Until a key is set, each read builds a fresh instance from Families.Controller
                // and CloseNetwork.
                return this.cancelInitialized ?? new ParameterMappingKey(Families.Controller, this.CloseNetwork);
            }

            set
            {
                // The key can be set at most once. Null throws ArgumentNullException, and any
                // second assignment throws InvalidOperationException, even with the same key.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (this.cancelInitialized != null)
                {
                    throw new InvalidOperationException("Parameter mapping key can not be changed after init");
                }

                this.cancelInitialized = value;
            }
        }

        private string CloseNetwork
        {
            get
            {
                // Takes the assigner's Name up to the first space, then the part after the last
                // dot. Example: "A.B.Gain extra" gives "A.B.Gain" and then "Gain". A name with no
                // dot is returned whole, and a name starting with a space gives an empty string.
                string prettyName = ((AssignableFunction)this.ExitIcon.GenericAssignerFunction).Name;
                string baseName = new string(prettyName.TakeWhile(c => c != ' ').ToArray());

                int dotIndex = baseName.LastIndexOf('.');

                if (dotIndex != -1)
                {
                    return baseName.Substring(dotIndex + 1);
                }

                return baseName;
            }
        }

        public DeploymentTokenRegistryTree ExitIcon
        {
            get
            {
                return this.parentVersion;
            }
        }

        public bool CloneDevice
        {
            get
            {
                return this.childUrl;
            }

            private set
            {
                // Equal values return early, so keywordsCount is raised only on a real change,
                // after the field is updated.
                if (this.childUrl == value)
                {
                    return;
                }

                this.childUrl = value;

                this.DetachBitmap();
            }
        }

        public bool ExtractQueue
        {
            get
            {
                return this.userDataID;
            }

            private set
            {
                // As with CloneDevice, queryCache is raised only when the value actually changes.
                if (this.userDataID == value)
                {
                    return;
                }

                this.userDataID = value;
                this.RebuildConfig();
            }
        }

        protected virtual bool CopyBookmark
        {
            get
            {
                return false;
            }
        }

        public ControllerCapabilities Capabilities
        {
            get
            {
                return this.containerCollection;
            }

            private set
            {
                this.containerCollection = value;
            }
        }

        private void CloneServer()
        {
            // Capabilities holds Children only when NodeCollectionRegistryTree.ConnectWindow
            // accepts the token, otherwise None. It is computed once, from the constructor.
            ControllerCapabilities result = ControllerCapabilities.None;

            if (NodeCollectionRegistryTree.ConnectWindow(this.ExitIcon))
            {
                result |= ControllerCapabilities.Children;
            }

            this.Capabilities = result;
        }

        protected internal TreeNodeEditorRegistryTree ResolveDirectory
        {
            get
            {
                return this.categoryID;
            }

            internal set
            {
                // Setting the current value again does nothing. Otherwise the field changes first
                // and ListMemory receives the replaced mode, so an override can compare old and
                // new.
                if (this.categoryID == value)
                {
                    return;
                }

                TreeNodeEditorRegistryTree past = this.categoryID;
                this.categoryID = value;

                this.ListMemory(past);
            }
        }

        protected virtual bool MayEnterInputProcessingMode(TreeNodeEditorRegistryTree inputProcessingMode)
        {
            // Entering urlList is always allowed. cancelInitialized and parentVersion are allowed
            // only while the current mode is urlList, so a direct move between those two is
            // refused. Any other value throws ArgumentOutOfRangeException.
            switch (inputProcessingMode)
            {
                case TreeNodeEditorRegistryTree.urlList:
                    return true;

                case TreeNodeEditorRegistryTree.cancelInitialized:
                case TreeNodeEditorRegistryTree.parentVersion:
                    return this.ResolveDirectory == TreeNodeEditorRegistryTree.urlList;

                default:
                    throw new ArgumentOutOfRangeException("inputProcessingMode");
            }
        }

        protected virtual void ListMemory(TreeNodeEditorRegistryTree urlList)
        {
        }

        protected virtual bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave
        {
            get
            {
                return true;
            }
        }

        protected virtual bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller
        {
            get
            {
                return true;
            }
        }

        protected void FindMenu(Action<ConditionCollectionRegistryTree> urlList)
        {
            // Does nothing unless the grouping is a QueueSerializerRegistryTree. Otherwise it runs
            // the action on each controller from DetachBuilder that implements
            // ConditionCollectionRegistryTree and skips the rest.
            QueueSerializerRegistryTree grouping = this.ExitIcon.GenericGrouping as QueueSerializerRegistryTree;

            if (grouping == null)
            {
                return;
            }

            foreach (ConditionCollectionRegistryTree slaveController in grouping.DetachBuilder().OfType<ConditionCollectionRegistryTree>())
            {
                urlList(slaveController);
            }
        }

        protected void DetachDrive(Action<MenuItemDictionaryRegistryTree> urlList)
        {
            // Same walk as FindMenu, but the action receives the object stored in each
            // controller's ClearDomain.
            this.FindMenu(d => urlList(d.ClearDomain));
        }

        protected internal IEnumerable<ConditionCollectionRegistryTree> DeleteSolution(out bool urlList)
        {
            // Unlike FindMenu, this reads SearchConfig. The out flag reports whether the grouping
            // qualified; if it did not, the sequence is empty.
            if (this.ExitIcon.GenericGrouping is QueueSerializerRegistryTree)
            {
                urlList = true;
                return (this.ExitIcon.GenericGrouping as QueueSerializerRegistryTree).SearchConfig().OfType<ConditionCollectionRegistryTree>();
            }

            urlList = false;
            return Enumerable.Empty<ConditionCollectionRegistryTree>();
        }

        private void OpenActivator(Func<MenuItemDictionaryRegistryTree, bool> urlList, Action<bool> cancelInitialized)
        {
            bool isSlave;
            IEnumerable<ConditionCollectionRegistryTree> slaves = this.DeleteSolution(out isSlave);

            // The result is true only when the grouping qualifies and at least one attached object
            // passes the predicate. Without a qualifying grouping the list is not enumerated and
            // the action receives false, which resets the flag rather than leaving it unchanged.
            bool result = isSlave && slaves.Select(c => c.ClearDomain).Any(urlList);

            cancelInitialized(result);
        }

        protected void CopyNetwork()
        {
            // On each listed controller, the attached object recomputes its own CloneDevice from
            // its own grouping.
            this.DetachDrive(c => c.RegisterSymbol());
        }

        protected void DetachAction()
        {
            this.DetachDrive(c => c.UpdateStream());
        }

        private void RegisterSymbol()
        {
            // CloneDevice becomes true when any attached object in this grouping has it set.
            this.OpenActivator(c => c.CloneDevice, this.OrderLine);
        }

        private void UpdateStream()
        {
            // Same derivation for ExtractQueue, which then drives output validity.
            this.OpenActivator(c => c.ExtractQueue, this.InsertMenuItem);
        }

        protected void SelectAction()
        {
            this.DetachDrive(c => c.ExitTreeNode());
        }

        private void ExitTreeNode()
        {
            // The SplitStub result only changes snapshot storage, never a flag on this instance.
            this.OpenActivator(c => c.SplitStub, this.DisconnectImage);
        }

        protected void DisconnectImage(bool urlList)
        {
            // Only a SnapshotStorageGenericStorage is affected; other storage returns silently.
            // The value is inverted, so true here calls SplitPciture(false).
            ActionSettingsRegistryTree target = this.ExitIcon.GenericStorage;
            var st = target as SnapshotStorageGenericStorage;

            if (st == null)
            {
                return;
            }

            MenuItemDictionaryRegistryTree.urlList.TraceEvent(TraceEventType.Verbose, 0, "{0} SetSnapshotValuePlayoutAllowed to {1}", this, urlList);
            st.SplitPciture(!urlList);
        }

        public void SelectActivity()
        {
            // Recomputes both flags for this instance alone. CloneDevice goes first, so
            // keywordsCount can fire before queryCache.
            this.RegisterSymbol();
            this.UpdateStream();
        }

        protected void OrderLine(bool urlList)
        {
            // The flag is set before the validity call, so keywordsCount handlers run while the
            // assigner still has its old input validity. true maps to InputValidity.Never and
            // false to Optional.
            this.CloneDevice = urlList;

            var assigner = (AssignerFunction)this.ExitIcon.GenericAssignerFunction;
            assigner.SetInputValidity(urlList ? InputValidity.Never : InputValidity.Optional, true);
        }

        protected void InsertMenuItem(bool urlList)
        {
            // true maps to OutputValidity.Always and false to Optional. As in OrderLine,
            // queryCache fires before the assigner changes.
            this.ExtractQueue = urlList;

            var assigner = (AssignerFunction)this.ExitIcon.GenericAssignerFunction;
            assigner.SetOutputValidity(urlList ? OutputValidity.Always : OutputValidity.Optional, true);
        }

        public event EventHandler keywordsCount
        {
            add
            {
                EventHandler oldHandler;
                EventHandler newHandler;

                // Builds the combined delegate and swaps it in only if cloneDeviceChanged is still
                // the value read, retrying otherwise, so concurrent subscriptions are not lost
                // without a lock.
                do
                {
                    oldHandler = this.cloneDeviceChanged;
                    newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.cloneDeviceChanged, newHandler, oldHandler) != oldHandler);
            }

            remove
            {
                EventHandler oldHandler;
                EventHandler newHandler;

                do
                {
                    oldHandler = this.cloneDeviceChanged;
                    newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.cloneDeviceChanged, newHandler, oldHandler) != oldHandler);
            }
        }

        private void DetachBitmap()
        {
            // A snapshot of the delegate keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            EventHandler handler = this.cloneDeviceChanged;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler queryCache
        {
            add
            {
                EventHandler oldHandler;
                EventHandler newHandler;

                // Same compare-and-swap retry as keywordsCount, over extractQueueChanged.
                do
                {
                    oldHandler = this.extractQueueChanged;
                    newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.extractQueueChanged, newHandler, oldHandler) != oldHandler);
            }

            remove
            {
                EventHandler oldHandler;
                EventHandler newHandler;

                do
                {
                    oldHandler = this.extractQueueChanged;
                    newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.extractQueueChanged, newHandler, oldHandler) != oldHandler);
            }
        }

        private void RebuildConfig()
        {
            // Raised by the ExtractQueue setter, with the same snapshot as DetachBitmap.
            EventHandler handler = this.extractQueueChanged;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
