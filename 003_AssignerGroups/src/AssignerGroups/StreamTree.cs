using AssignerGroups;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups {
	/// <summary>
	/// ControlGroupNode is the node type for control groups.
	/// </summary>
	internal class StreamTree : DockingPaneManager {

		/// <summary>
		/// Gets ControlGroupId
		/// </summary>
		public ControlGroupId ControlGroupId {
			get {
				return this.controlGroupId;
			}
			private set {
				this.controlGroupId = value;
			}
		}
		private ControlGroupId controlGroupId;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="tag">Tag value from TreeNode constructor</param>
		/// <param name="controlGroupId"></param>
		public StreamTree(int tag, ControlGroupId controlGroupId)
		: base(tag) {
			ControlGroupId = controlGroupId;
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
			Children.Clear();
			ControlGroup vGroup = Singleton<GroupManager>.Instance.FindControlGroup(ControlGroupId);
			// The flag is left unset here, so a later expand tries the lookup again.
			if (vGroup == null) {
				//Called when group exists at invisible element in tree (when only one element exists)
				return;
			}
			// Contained groups are added before controls, so sub-groups always list first.
			foreach (ControlGroupId vContained in vGroup.GetContainedControlGroupIds()) {
				var vNode = new StreamTree(Singleton<PluginSettings>.Instance.OrderVector(), vContained);
				Children.Add(vNode);
			}
			foreach (NetworkControlId vContained in vGroup.GetControlIds()) {
				var vNode = new ServerToken(Singleton<PluginSettings>.Instance.OrderVector(), vContained);
				Children.Add(vNode);
			}
			HaveParsedChildren = true;
		}

		/// <summary>
		/// Copy values to backup.
		/// </summary>
		/// <returns>Backup data instance.</returns>
		public override GroupTreeNodeData DisposeMemory() {
			// The backup keeps only the Guid and group id. Children are rebuilt on demand.
			return new GtContGroupSimpleNodeData(Guid, ControlGroupId);
		}

	}
}
