/*
 * Turns a list of control group ids into one tree node that shows what they share and splits them
 * into children on the first field that differs. The constructor works out the shared Name, the
 * sets of Regularities, Regulars and Indices, and the split mode. On first expansion ParseChildren
 * builds the children. Each group of several ids becomes a nested DialogLayout, which splits again
 * on a later field.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups {
	/// <summary>
	/// GroupNamesNode is the node type for name of control groups with identical names.
	/// </summary>
	internal class DialogLayout : DockingPaneManager {
		/// <summary>
		/// Field that ParseChildren splits on. InitializeGroups checks the fields in the order
		/// listed here; None means every id agrees on all four fields or there are no ids.
		/// </summary>
		private enum SplitKind {
			None,
			ByName,
			ByRegularity,
			ByRegular,
			ByIndex
		}

		/// <summary>
		/// Gets the control group ids
		/// </summary>
		public List<ControlGroupId> ControlGroupIds {
			get {
				return this.controlGroupIds;
			}
			private set {
				this.controlGroupIds = value;
			}
		}
		private List<ControlGroupId> controlGroupIds;

		/// <summary>
		/// Gets the name
		/// </summary>
		public string Name {
			get {
				return this.name;
			}
			private set {
				this.name = value;
			}
		}
		private string name;

		/// <summary>
		/// Gets the regularities
		/// </summary>
		public HashSet<AssignerRegularity> Regularities {
			get {
				return this.regularities;
			}
			private set {
				this.regularities = value;
			}
		}
		private HashSet<AssignerRegularity> regularities;

		/// <summary>
		/// Gets the regulars
		/// </summary>
		public HashSet<int> Regulars {
			get {
				return this.regulars;
			}
			private set {
				this.regulars = value;
			}
		}
		private HashSet<int> regulars;

		/// <summary>
		/// Gets the indices
		/// </summary>
		public HashSet<int> Indices {
			get {
				return this.indices;
			}
			private set {
				this.indices = value;
			}
		}
		private HashSet<int> indices;

		/// <summary>
		/// Set only by InitializeGroups, to the earliest of name, regularity, regular and index
		/// whose values differ among the ids.
		/// </summary>
		private SplitKind splitMode;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="tag">Tag value from TreeNode constructor</param>
		/// <param name="controlGroupIds">Name of control groups</param>
		public DialogLayout(int tag, IEnumerable<ControlGroupId> controlGroupIds)
		: base(tag) {
			InitializeGroups(controlGroupIds);
		}
		private SplitKind SplitMode {
			get {
				return this.splitMode;
			}
			set {
				this.splitMode = value;
			}
		}

		/// <summary>
		/// Example: two ids with the same name and regularity, regulars 2 and 3, and index 0 give
		/// the shared Name, one regularity, Regulars {2, 3}, Indices {0} and SplitMode ByRegular.
		/// </summary>
		private void InitializeGroups(IEnumerable<ControlGroupId> controlGroupIds) {
			ControlGroupIds = controlGroupIds.ToList();
			SplitMode = SplitKind.None;
			// With no ids, Name is a marker, the mode stays None, and Regularities, Regulars and
			// Indices stay null.
			if (ControlGroupIds.Count == 0) {
				Name = "*none*";
				return;
			}

			// The first id is the reference; a field counts as shared only if every id matches it.
			var vCurrent = ControlGroupIds.First();
			if (ControlGroupIds.All(g => g.Name == vCurrent.Name)) {
				Name = vCurrent.Name;
			} else {
				Name = "*multiple*";
				SplitMode = SplitKind.ByName;
			}

			if (ControlGroupIds.All(g => g.Regularity == vCurrent.Regularity)) {
				Regularities = new HashSet<AssignerRegularity>() { vCurrent.Regularity };
			} else {
				Regularities = new HashSet<AssignerRegularity>(ControlGroupIds.Select(g => g.Regularity));
				// A split already chosen by an earlier field is kept, so the mode is always the
				// earliest field that differs.
				if (SplitMode == SplitKind.None) {
					SplitMode = SplitKind.ByRegularity;
				}
			}

			if (ControlGroupIds.All(g => g.Regular == vCurrent.Regular)) {
				Regulars = new HashSet<int>() { vCurrent.Regular };
			} else {
				Regulars = new HashSet<int>(ControlGroupIds.Select(g => g.Regular));
				if (SplitMode == SplitKind.None) {
					SplitMode = SplitKind.ByRegular;
				}
			}

			if (ControlGroupIds.All(g => g.Index == vCurrent.Index)) {
				Indices = new HashSet<int>() { vCurrent.Index };
			} else {
				Indices = new HashSet<int>(ControlGroupIds.Select(g => g.Index));
				if (SplitMode == SplitKind.None) {
					SplitMode = SplitKind.ByIndex;
				}
			}
		}

		/// <summary>
		/// Called before expanding a node.
		/// </summary>
		public override GtNodeChildData IncreaseToolbar() {
			ParseChildren();
			return base.IncreaseToolbar();
		}
		private void ParseChildren() {
			//get data for children nodes only once
			if (HaveParsedChildren) return;
			// With SplitMode None nothing is cleared or added, but the parsed flag is still set
			// below.
			switch (SplitMode) {
				case SplitKind.ByName:
					//separate by different name:
					Children.Clear();
					// Distinct names in sorted order. A name held by a single id becomes a
					// StreamTree; a name held by several becomes a nested DialogLayout, which
					// splits within that group on its next differing field.
					var vNames = new HashSet<string>(ControlGroupIds.Select(g => g.Name)).ToList();
					vNames.Sort();
					foreach (var vIds in vNames.Select(GetIdsByName)) {
						if (vIds.Count == 1) {
							var vGroup = new StreamTree(Singleton<PluginSettings>.Instance.OrderVector(), vIds[0]);
							Children.Add(vGroup);
						} else {
							var vChild = new DialogLayout(Singleton<PluginSettings>.Instance.OrderVector(), vIds);
							Children.Add(vChild);
						}
					}
					break;
				case SplitKind.ByRegularity:
					//separate by different regularity:
					Children.Clear();
					// Same pattern as ByName, keyed on regularity, since names are already shared
					// here.
					var vRegulars = new HashSet<AssignerRegularity>(ControlGroupIds.Select(g => g.Regularity)).ToList();
					vRegulars.Sort();
					foreach (var vIds in vRegulars.Select(GetIdsByRegularity)) {
						if (vIds.Count == 1) {
							var vChild = new StreamTree(Singleton<PluginSettings>.Instance.OrderVector(), vIds[0]);
							Children.Add(vChild);
						} else {
							var vGroup = new DialogLayout(Singleton<PluginSettings>.Instance.OrderVector(), vIds);
							Children.Add(vGroup);
						}
					}
					break;
				case SplitKind.ByRegular:
					//separate by different regular:
					Children.Clear();
					var vRowCounts = new HashSet<int>(ControlGroupIds.Select(g => g.Regular)).ToList();
					vRowCounts.Sort();
					foreach (var vIds in vRowCounts.Select(GetIdsByRegular)) {
						if (vIds.Count == 1) {
							var vChild = new StreamTree(Singleton<PluginSettings>.Instance.OrderVector(), vIds[0]);
							Children.Add(vChild);
						} else {
							var vGroup = new DialogLayout(Singleton<PluginSettings>.Instance.OrderVector(), vIds);
							Children.Add(vGroup);
						}
					}
					break;
				case SplitKind.ByIndex:
					//separate by different index:
					Children.Clear();
					// Name, regularity and regular are shared here, so each id gets its own
					// StreamTree, ordered by Index. SortedList.Add throws ArgumentException if two
					// ids have the same Index.
					var vIndices = new SortedList<int, ControlGroupId>(ControlGroupIds.Count);
					foreach (var vIndex in ControlGroupIds) {
						vIndices.Add(vIndex.Index, vIndex);
					}
					foreach (var vId in vIndices) {
						var vChild = new StreamTree(Singleton<PluginSettings>.Instance.OrderVector(), vId.Value);
						Children.Add(vChild);
					}
					break;
				default:
					break;
			}
			// Later expansions reuse the children built here.
			HaveParsedChildren = true;
		}

		private List<ControlGroupId> GetIdsByName(string name) {
			return ControlGroupIds.Where(g => g.Name == name).ToList();
		}
		private List<ControlGroupId> GetIdsByRegularity(AssignerRegularity regularity) {
			return ControlGroupIds.Where(g => g.Regularity == regularity).ToList();
		}
		private List<ControlGroupId> GetIdsByRegular(int regular) {
			return ControlGroupIds.Where(g => g.Regular == regular).ToList();
		}

		/// <summary>
		/// Copy values to backup.
		/// </summary>
		/// <returns>Backup data instance.</returns>
		public override GroupTreeNodeData DisposeMemory() {
			return new GtContGroupsSimpleNodeData(Guid, Name, Regularities, Regulars, Indices);
		}

	}
}
