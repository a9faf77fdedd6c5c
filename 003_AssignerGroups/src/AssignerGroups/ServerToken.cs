using System;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;

namespace AssignerGroups {
	/// <summary>
	/// Tree node for a single control.
	/// </summary>
	internal class ServerToken : DockingPaneManager {

		/// <summary>
		/// Gets NetworkControlId.
		/// </summary>
		public NetworkControlId NetworkControlId {
			get {
				return this.networkControlId;
			}
			private set {
				this.networkControlId = value;
			}
		}
		private NetworkControlId networkControlId;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="tag">Tag value from TreeNode constructor</param>
		/// <param name="controlId"></param>
		public ServerToken(int tag, NetworkControlId controlId)
		: base(tag) {
			// The private setter keeps the id fixed after construction. DisposeMemory relies on
			// it.
			NetworkControlId = controlId;
		}

		/// <summary>
		/// Copy values to backup.
		/// </summary>
		/// <returns>Backup data instance.</returns>
		public override GroupTreeNodeData DisposeMemory() {
			// The backup holds only the node Guid and the control id, enough to identify the node
			// again.
			return new GtContSimpleNodeData(Guid, NetworkControlId);
		}
	}
}
