using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace AssignerGroups {
	/// <summary>
	/// Tree node for a single function.
	/// </summary>
	internal class ControlInvoker : DockingPaneManager {

		/// <summary>
		/// Gets NetworkFunctionId.
		/// </summary>
		public NetworkFunctionId NetworkFunctionId {
			get {
				return this.networkFunctionId;
			}
			private set {
				this.networkFunctionId = value;
			}
		}
		private NetworkFunctionId networkFunctionId;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="tag">Tag value from TreeNode constructor</param>
		/// <param name="functionId"></param>
		public ControlInvoker(int tag, NetworkFunctionId functionId)
		: base(tag) {
			// The private setter keeps the function id fixed after construction, and both backups
			// rely on it.
			NetworkFunctionId = functionId;
		}

		/// <summary>
		/// Copy values to backup.
		/// </summary>
		/// <returns>Backup data instance.</returns>
		public override GroupTreeNodeData DisposeMemory() {
			// The plain backup holds only the Guid and the function id.
			return new GtFuncSimpleNodeData(Guid, NetworkFunctionId);
		}

		/// <summary>
		/// Copy detailed values to backup.
		/// </summary>
		/// <returns>Backup data instance.</returns>
		public override GroupTreeNodeData DisposeTreeNode() {
			// This override returns the detailed backup type for the same Guid and id.
			return new GtFuncDetailedNodeData(Guid, NetworkFunctionId);
		}
	}
}
