using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
    /// <summary>
    /// A UI tree node representing one or multiple aggregated plugin groups
    /// </summary>
    class PluginService :
        DockingPaneManager, ActionDesigner, StubStack
    {
        public PluginService(int useBookmark, IEnumerable<FunctionGroupId> groupIds) : base(useBookmark)
        {
            Init(groupIds);
        }
        /// <summary>
        /// Get all FunctionGroupIds that are aggregated in this node.
        /// </summary>
        public List<FunctionGroupId> FunctionGroupIds
        {
            get { return _functionGroupIds; }
            private set { _functionGroupIds = value; }
        }

        /// <summary>
        /// Get the name of the group
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        /// <summary>
        /// Get a value indicating which <see cref="AssignerRegularity"/>
        /// is shared by all aggregated plugin groups.
        /// </summary>
        public HashSet<AssignerRegularity> Regularities
        {
            get { return _regularities; }
            private set { _regularities = value; }
        }

        /// <summary>
        /// Get a value indicating if a common parent function
        /// is shared among all aggregated <see cref="FunctionGroupId"/>s.
        /// </summary>
        public HashSet<int> Regulars
        {
            get { return _regulars; }
            private set { _regulars = value; }
        }

        /// <summary>
        /// Get the index of the node (relevant only when representing a single function group id).
        /// </summary>
        public HashSet<int> Indices
        {
            get { return _indices; }
            private set { _indices = value; }
        }
        /// <summary>
        /// Get the index of the node used to order child nodes and group using different properties.
        /// </summary>
        public int UnregisterDisk
        {
            get { return GetGroupIndex(); }
        }

        private int GetGroupIndex()
        {
            // The value is cached after the first call and never reset, so later changes to the
            // children are not reflected here.
            if (_groupIndexResolved) return _groupIndex;

            // Children are built on demand; without expanding first, Children could still be empty
            // and the index would wrongly fall back to 0.
            ExpandNode();
            var nodes = Children.OfType<StubStack>().ToList();
            if (nodes.Count > 0)
            {
                // The most common child index wins; on a tie, OrderByDescending is stable, so the
                // index met first among the children is used. With child indices 2, 2, 5 the
                // result is 2.
                _groupIndex = nodes.Select(p => p.UnregisterDisk) // Get group index for each child node
                    .GroupBy(p => p) // Group by their respective group index (0, 1, 2,...)
                    .OrderByDescending(p => p.Count()) // Order group assignments by number of occurences of that group
                    .First() // Take the group-index of the most common group
                    .Key; // Take its group-index
            }
            else
            {
                // A node with no child nodes of this kind reports 0, and every other node treats 0
                // as a real index when it counts.
                _groupIndex = 0;
            }

            _groupIndexResolved = true;
            return _groupIndex;
        }

        /// <summary>
        /// Get the column index of the node (relevant only when representing a single function group id).
        /// </summary>
        public int SearchPath
        {
            get { return GetColumnIndex(); }
        }

        private int GetColumnIndex()
        {
            // Cached like the group index and never invalidated.
            if (_columnIndexResolved) return _columnIndex;

            ExpandNode();
            var nodes = Children.OfType<StubStack>().ToList();
            if (nodes.Count > 0)
            {
                // Same rule as the group index: the most frequent child column index wins, and
                // ties go to the child met first.
                _columnIndex = nodes.Select(p => p.SearchPath) // Get the column index for each child node
                    .GroupBy(p => p) // Group by their respective column index
                    .OrderByDescending(p => p.Count()) // Order group assignments by number of occurences of that column index
                    .First() // Take the most common column-index 
                    .Key; // Take its column-index
            }
            else
            {
                _columnIndex = 0;
            }

            _columnIndexResolved = true;
            return _columnIndex;
        }
        /// <summary>
        /// Raised when data in the tree changed and needs a potential refresh of the tree.
        /// </summary>
        public event EventHandler uriInitialized;

        /// <summary>
        /// Get or set a value indicating if a parent node
        /// should try to override the name, color etc (title related properties).
        /// </summary>
        public bool IncreaseDomain
        {
            get { return _overrideTitle; }
            set
            {
                // The early return keeps a repeated set from raising a change notice; without it,
                // setting the same value would pass notices up the parent chain each time.
                if (value == _overrideTitle) return;
                _overrideTitle = value;
                OnDataChanged();
            }
        }
        
        /// <summary>
        /// Get or set a value indicating if the node has nested state categroes.
        /// </summary>
        public bool UnregisterBookmark
        {
            get { return _hasNestedStates; }
            private set
            {
                // Same guard as above: only a real change is passed up to the parent.
                if (value == _hasNestedStates) return;
                _hasNestedStates = value;
                OnDataChanged();
            }
        }

        /// <summary>
        /// Determines whether this instance can connect node.
        /// </summary>
        /// <returns><c>true</c> if this instance can connect node; otherwise, <c>false</c>.</returns>
        public bool ConnectNode()
        {
            // A node counts as needing attention if its own title can be overridden or if any
            // child below it does.
            return _overrideTitle || _hasNestedStates;
        }

        /// <summary>
        /// Recomputes whether the child nodes differ in their indices, for this node and its child nodes.
        /// </summary>
        public void SelectMenu()
        {
            // Reset first because the checks below only OR in true; a stale true would otherwise
            // survive a recompute.
            IncreaseDomain = false;
            ExpandNode();
            var nodes = Children.OfType<StubStack>().ToList();

            // With zero or one child nothing can differ, so the flag stays false.
            if (nodes.Count > 1)
            {
                var groupIndex = nodes[0].UnregisterDisk;
                // Reading UnregisterDisk on a child expands that child and fixes its cached index,
                // so this forces the whole subtree to be built.
                IncreaseDomain |= nodes.Any(c => c.UnregisterDisk != groupIndex);

                var columnIndex = nodes[0].SearchPath;
                IncreaseDomain |= nodes.Any(c => c.SearchPath != columnIndex);
            }

            // Recurses into every child that supports it, so one call on the root refreshes the
            // whole tree.
            foreach (var child in Children.OfType<ActionDesigner>())
                child.SelectMenu();
        }
        /// <summary>
        /// Get the node title for displaying in the node list.
        /// </summary>
        public override GtNodeChildData IncreaseToolbar()
        {
            // Expands before building the title so the child-derived values the base class may
            // read are ready.
            ExpandNode();
            return base.IncreaseToolbar();
        }

        /// <summary>
        /// Returns the <see cref="GroupTreeNodeData"/> representing this instance.
        /// </summary>
        /// <returns></returns>
        public override GroupTreeNodeData DisposeMemory()
        {
            return new GtFuncGroupsSimpleNodeData(
                Guid,
                Name,
                Regularities,
                Regulars,
                Indices);
        }

        /// <summary>
        /// Initializes the node based on the specified function group IDs.
        /// </summary>
        /// <param name="groupIds">The function group id objects</param>
        private void Init(IEnumerable<FunctionGroupId> groupIds)
        {
            // Setup singular group for leaf node that represents a function object
            _functionGroupIds = groupIds.ToList();
            // Starts as the leaf mode; each later check only replaces it while it is still the
            // leaf mode, so the first property that differs decides.
            UnfoldPoint = UnfoldMode.UnfoldLeafNodeFunctions;

            // An empty input leaves Regularities, Regulars and Indices null, and DisposeMemory
            // then passes those nulls on.
            if (_functionGroupIds.Count == 0)
            {
                Name = "*none*";
                return;
            }


            var firstGroup = _functionGroupIds.First();

            // Set name for group
            if (_functionGroupIds.All(p => p.Name == firstGroup.Name))
                Name = firstGroup.Name;
            else
            {
                // Differing names always take priority, so this assignment does not check the
                // current mode.
                Name = "*multiple*";
                UnfoldPoint = UnfoldMode.UnfoldNodeNames;
            }

            // Set type for node aggregation
            if (_functionGroupIds.All(p => p.Regularity == firstGroup.Regularity))
            {
                Regularities = new HashSet<AssignerRegularity> {
                        firstGroup.Regularity
                    };
            }
            else
            {
                Regularities = new HashSet<AssignerRegularity>(
                    _functionGroupIds.Select(p => p.Regularity));

                // Only the first differing property chosen in Init decides how the node unfolds;
                // the name check runs first, so a node whose names and types both differ still
                // splits by name, and the children split again on their own.
                if (UnfoldPoint == UnfoldMode.UnfoldLeafNodeFunctions)
                    UnfoldPoint = UnfoldMode.UnfoldNodeTypes;
            }

            // Set parent type for node aggregation
            if (_functionGroupIds.All(p => p.Regular == firstGroup.Regular))
            {
                Regulars = new HashSet<int> { firstGroup.Regular };
            }
            else
            {
                Regulars = new HashSet<int>(
                    _functionGroupIds.Select(p => p.Regular));

                if (UnfoldPoint == UnfoldMode.UnfoldLeafNodeFunctions)
                    UnfoldPoint = UnfoldMode.UnfoldNodeParents;
            }

            // Set index for aggregated node
            if (_functionGroupIds.All(p => p.Index == firstGroup.Index))
            {
                Indices = new HashSet<int> { firstGroup.Index };
            }
            else
            {
                Indices = new HashSet<int>(
                    _functionGroupIds.Select(p => p.Index));
                // Index is checked last, so splitting by index happens only when name, type and
                // parent type all agree.
                if (UnfoldPoint == UnfoldMode.UnfoldLeafNodeFunctions)
                    UnfoldPoint = UnfoldMode.UnfoldNodeIndices;
            }
        }

        /// <summary>
        /// Expands the node based on UnfoldPoint
        /// </summary>
        private void ExpandNode()
        {
            // Expansion runs only while HaveParsedChildren is false; in the leaf mode no case
            // matches and no children are added.
            if (HaveParsedChildren)
                return; // Node has already been expanded

            switch (UnfoldPoint)
            {
                case UnfoldMode.UnfoldNodeNames: // Node represents groups with different names, but same type(s) = create new node for each name
                    Children.Clear();
                    var names = new HashSet<string>(
                        _functionGroupIds.Select(p => p.Name)).ToList();
                    // Sorting gives the child nodes a fixed order by name, whatever order the
                    // input ids came in.
                    names.Sort();
                    foreach (var funcGroups in names.Select(GetGroupsByName)) // create one node per name
                    {
                        // A single matching group becomes a leaf node; two or more get a new
                        // aggregate node, which splits again on the next property that differs.
                        if (funcGroups.Count == 1)
                        {
                            var node = new MenuItemTree(Singleton<PluginSettings>.Instance.OrderVector(), funcGroups[0], string.Empty);
                            // Every child's change notice is wired to this node so nested-state
                            // changes travel up the tree.
                            node.uriInitialized += OnChildDataChanged;
                            Children.Add(node);
                        }
                        else
                        {
                            var child = new PluginService(Singleton<PluginSettings>.Instance.OrderVector(), funcGroups);
                            child.uriInitialized += OnChildDataChanged;
                            Children.Add(child);
                        }
                    }
                    break;
                case UnfoldMode.UnfoldNodeTypes: // Node represents groups with different types, but same name = create new node for each type
                    Children.Clear();
                    var types = new HashSet<AssignerRegularity>(
                        _functionGroupIds.Select(p => p.Regularity)).ToList();
                    types.Sort();
                    foreach (var funcGroups in types.Select(GetGroupsByType)) // create one node per type
                    {
                        if (funcGroups.Count == 1)
                        {
                            var node = new MenuItemTree(Singleton<PluginSettings>.Instance.OrderVector(), funcGroups[0], string.Empty);
                            node.uriInitialized += OnChildDataChanged;
                            Children.Add(node);
                        }
                        else
                        {
                            var child = new PluginService(Singleton<PluginSettings>.Instance.OrderVector(), funcGroups);
                            child.uriInitialized += OnChildDataChanged;
                            Children.Add(child);
                        }
                    }
                    break;
                case UnfoldMode.UnfoldNodeParents: // Node represents groups with different parent types, but same name = create new node for each parent type
                    Children.Clear();
                    var parentTypes = new HashSet<int>(
                        _functionGroupIds.Select(p => p.Regular)).ToList();
                    parentTypes.Sort();
                    foreach (var funcGroups in parentTypes.Select(GetGroupsByParentType)) // create one node per parent type
                    {
                        if (funcGroups.Count == 1)
                        {
                            var node = new MenuItemTree(Singleton<PluginSettings>.Instance.OrderVector(), funcGroups[0], string.Empty);
                            node.uriInitialized += OnChildDataChanged;
                            Children.Add(node);
                        }
                        else
                        {
                            var child = new PluginService(Singleton<PluginSettings>.Instance.OrderVector(), funcGroups);
                            child.uriInitialized += OnChildDataChanged;
                            Children.Add(child);
                        }
                    }
                    break;
                case UnfoldMode.UnfoldNodeIndices: // Node represents groups with different indices = create one node per group, ordered by index
                    Children.Clear();
                    var fgs = new SortedList<int, FunctionGroupId>(
                        _functionGroupIds.Count);

                    foreach (var fg in _functionGroupIds)
                    {
                        // SortedList.Add throws ArgumentException on a duplicate key, so this
                        // branch needs every aggregated group to have a distinct Index; two groups
                        // that share an index but differ in nothing else would make expansion
                        // fail.
                        fgs.Add(fg.Index, fg);
                    }
                    foreach (var field in fgs)
                    {
                        var gtFuncNode = new MenuItemTree(Singleton<PluginSettings>.Instance.OrderVector(),
                                field.Value, string.Empty);
                        gtFuncNode.uriInitialized += OnChildDataChanged;
                        Children.Add(gtFuncNode);
                    }
                    break;
            }
        }

        private void OnChildDataChanged(object sender, EventArgs e)
        {
            // Recomputed from all children on every notice rather than toggled, so it stays right
            // whichever child changed.
            UnregisterBookmark = Children.OfType<ActionDesigner>().Any(p => p.ConnectNode());
        }

        private void OnDataChanged()
        {
            // Passes null as the event arguments rather than EventArgs.Empty, so handlers must not
            // read them.
            uriInitialized?.Invoke(this, null);
        }

        private UnfoldMode UnfoldPoint { get; set; } = UnfoldMode.UnfoldLeafNodeFunctions;

        private enum UnfoldMode
        {
            UnfoldLeafNodeFunctions,
            UnfoldNodeNames,
            UnfoldNodeTypes,
            UnfoldNodeParents,
            UnfoldNodeIndices
        }
        List<FunctionGroupId> GetGroupsByName(string name)
        {
            return _functionGroupIds.Where(p => p.Name == name).ToList();
        }
        List<FunctionGroupId> GetGroupsByType(AssignerRegularity type)
        {
            return _functionGroupIds.Where(p => p.Regularity == type).ToList();
        }
        List<FunctionGroupId> GetGroupsByParentType(int parentType)
        {
            return _functionGroupIds.Where(p => p.Regular == parentType).ToList();
        }
        private List<FunctionGroupId> _functionGroupIds;
        private string _name;
        HashSet<AssignerRegularity> _regularities;
        HashSet<int> _regulars;
        HashSet<int> _indices;
        private bool _groupIndexResolved;
        private int _groupIndex;
        private bool _columnIndexResolved;
        private int _columnIndex;

        private bool _overrideTitle;
        private bool _hasNestedStates;
    }
}
