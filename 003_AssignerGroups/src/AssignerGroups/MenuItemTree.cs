/*
 * Represents one function group as a node in a tree that builds its child nodes on first use.
 * Nested groups become child MenuItemTree nodes and functions become ControlInvoker nodes. The
 * node reads its data through the GroupManager singleton by FunctionGroupId, and caches the group
 * and function counts. It keeps two flags and raises uriInitialized when either one changes. Each
 * parent subscribes to its nested group children, so a change in a child's flags updates the
 * parent's dirty flag and can pass further up the tree.
 */
using System;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
    internal class MenuItemTree : DockingPaneManager, ActionDesigner, StubStack
    {
        private FunctionGroupId _functionGroupId;
        private string _tabLabelKey;
        /// <summary>
        /// Each count is cached on first read, and nothing in this class resets these flags
        /// afterward.
        /// </summary>
        private bool _didCacheNumFunctionGroups;
        private int _numCachedFunctionGroups;
        private bool _didCacheContainedFunctions;
        private int _numCachedFunctions;
        private bool _cachedIsDirty;
        private bool _cachedIsSelected;

        public MenuItemTree(int index, FunctionGroupId id, string code)
            : base(index)
        {
            FunctionGroupId = id;
            SwapPointKey = code;
        }

        public FunctionGroupId FunctionGroupId
        {
            get { return _functionGroupId; }
            private set { _functionGroupId = value; }
        }

        public string SwapPointKey
        {
            get { return _tabLabelKey; }
            private set { _tabLabelKey = value; }
        }

        public int UnregisterDisk
        {
            get { return CountFunctionGroups(); }
        }

        private int CountFunctionGroups()
        {
            if (!_didCacheNumFunctionGroups)
            {
                FunctionGroup functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
                // A group that GroupManager cannot find counts as zero and is still cached, so a
                // later lookup is not retried.
                _numCachedFunctionGroups = (functionGroup != null) ? functionGroup.NumFunctionGroups : 0;
                _didCacheNumFunctionGroups = true;
            }

            return _numCachedFunctionGroups;
        }

        public int SearchPath
        {
            get { return CountFunctions(); }
        }

        private int CountFunctions()
        {
            if (!_didCacheContainedFunctions)
            {
                FunctionGroup functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
                _numCachedFunctions = (functionGroup != null) ? functionGroup.NumFunctions : 0;
                _didCacheContainedFunctions = true;
            }

            return _numCachedFunctions;
        }

        public event EventHandler uriInitialized;

        public bool UnregisterBookmark
        {
            get { return _cachedIsDirty; }

            // The event fires only when the value actually changes, so setting the same value
            // again raises nothing.
            private set
            {
                if (value != _cachedIsDirty)
                {
                    _cachedIsDirty = value;
                    RaiseStateChanged();
                }
            }
        }

        public bool IncreaseDomain
        {
            get { return _cachedIsSelected; }

            private set
            {
                if (value != _cachedIsSelected)
                {
                    _cachedIsSelected = value;
                    RaiseStateChanged();
                }
            }
        }

        /// <summary>
        /// True when this node is dirty or selected; OnChildStateChanged in the parent polls this
        /// on each child.
        /// </summary>
        public bool ConnectNode()
        {
            return _cachedIsDirty || _cachedIsSelected;
        }

        public void SelectMenu()
        {
            // Starting from false means one call can raise uriInitialized twice, first when
            // clearing and then when setting true again.
            IncreaseDomain = false;

            FunctionGroup functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
            if (functionGroup == null)
            {
                IncreaseDomain = true;
            }
            else
            {
                // Flags a mismatch, for example a control group reporting 3 nested groups while
                // this function group reports 4. The |= operator keeps an earlier true result.
                IncreaseDomain |= functionGroup.GetControlGroups().Any(
                    controlGroup => controlGroup.NumControlGroups != functionGroup.NumFunctionGroups);
                IncreaseDomain |= functionGroup.GetControlGroups().Any(
                    controlGroup => controlGroup.NumControls != functionGroup.NumFunctions);
            }

            foreach (ActionDesigner childNode in Children.OfType<ActionDesigner>())
            {
                // Recursion covers the whole subtree that has been built so far, because only
                // children added by ParseChildren are visited.
                childNode.SelectMenu();
            }
        }

        public override GtNodeChildData IncreaseToolbar()
        {
            // Children must be built before the base class assembles the child data.
            ParseChildren();
            return base.IncreaseToolbar();
        }

        public override GroupTreeNodeData DisposeMemory()
        {
            return new GtFuncGroupSimpleNodeData(Guid, FunctionGroupId);
        }

        public override GroupTreeNodeData DisposeTreeNode()
        {
            FunctionGroup functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
            if (functionGroup != null)
            {
                return new GtFuncGroupDetailedNodeData(Guid, functionGroup, SwapPointKey);
            }

            // Falls back to the simple data that holds only the Guid and FunctionGroupId when the
            // group is no longer found.
            return DisposeMemory();
        }

        private void ParseChildren()
        {
            if (HaveParsedChildren)
                return;

            // Clearing first stops a rebuild from adding duplicate children.
            Children.Clear();

            FunctionGroup functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);

            if (functionGroup == null)
            {
                // Returns without setting HaveParsedChildren, so the next call tries to build
                // again.
                return;
            }

            // The counter i matches each nested group with its swap point key by position, for
            // example the third contained group gets the key for index 2.
            int i = 0;
            foreach (FunctionGroupId funcGroupId in functionGroup.GetContainedFunctionGroupIds())
            {
                MenuItemTree childMenuItem = new MenuItemTree(Singleton<PluginSettings>.Instance.OrderVector(), funcGroupId,
                                                     functionGroup.GetSwapPointKeyForIndex(i));
                // Only nested group children are subscribed here; ControlInvoker children do not
                // feed OnChildStateChanged.
                childMenuItem.uriInitialized += OnChildStateChanged;
                Children.Add(childMenuItem);
                i++;
            }

            foreach (NetworkFunctionId funcId in functionGroup.GetFunctionIds())
            {
                Children.Add(new ControlInvoker(Singleton<PluginSettings>.Instance.OrderVector(), funcId));
            }

            HaveParsedChildren = true;
        }

        private void RaiseStateChanged()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call still cannot cause a null invocation.
            EventHandler handler = uriInitialized;
            if (handler != null)
                handler(this, null);
        }

        private void OnChildStateChanged(object sender, EventArgs e)
        {
            // Sets dirty if any child is dirty or selected. If this changes the value, it raises
            // this node's own event, which passes the change up to its parent.
            UnregisterBookmark = Children.OfType<ActionDesigner>().Any(childNode => childNode.ConnectNode());
        }
    }
}
