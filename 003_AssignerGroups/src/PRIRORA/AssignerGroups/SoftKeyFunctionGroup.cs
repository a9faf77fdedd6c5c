using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.AssignerGroups
{
	/// <summary>
	/// Group of SoftKeyFunctionButtons
	/// </summary>
	public class SoftKeyFunctionGroup: FunctionGroup, IReplaceFunction
	{
		/// <summary>
		/// Function used to insert actual button functions
		/// </summary>
		private const string softKeyPlaceholderName = "SoftKey()";

		#region members
		/// <summary>
		/// Replacement functions by placeholder index
		/// </summary>
		private readonly Dictionary<int, NetworkFunctionId> replacementIds = new Dictionary<int, NetworkFunctionId>();

		/// <summary>
		/// Label functions by index
		/// </summary>
		private readonly Dictionary<int, ReadonlyStringAssignerFunction> labelFunctionsByIndex = new Dictionary<int, ReadonlyStringAssignerFunction>();

		/// <summary>
		/// Lock protecting the replacements and the label functions
		/// </summary>
		private readonly Object syncRoot = new Object();
		#endregion members

		#region constructors

		/// <summary>
		/// Wraps an existing group id; the group starts with no replacements or label functions, so
		/// every placeholder maps to the blank function until ReplaceFunction is called.
		/// </summary>
		public SoftKeyFunctionGroup(FunctionGroupId groupId)
			: base(groupId) { }

		/// <summary>
		/// Convenience form that builds the FunctionGroupId from its four parts.
		/// </summary>
		public SoftKeyFunctionGroup(string name, AssignerRegularity regularity, int regular, int index)
			: this(new FunctionGroupId(name, regularity, regular, index)) { }

		#endregion constructors

		/// <summary>
		/// The blank function used when no replacement is set for a placeholder
		/// </summary>
		private static readonly NetworkFunctionId blankFunctionId = new NetworkFunctionId(
			CommonFunctionIds.NoFunctionId,
			AssignerFunctionLocation.SLCDisplay);

		/// <summary>
		/// Legends of the soft key label functions
		/// </summary>
		private static readonly string[] softKeyLabelLegends = { "SoftKeyLabelLegend" };

		/// <summary>
		/// Map placeholder functions to their replacement, or to the blank function
		/// </summary>
		/// <param name="functionIdFromGroup"></param>
		protected override NetworkFunctionId MapFunctionId(NetworkFunctionId functionIdFromGroup)
		{
			// The lock only guards the replacement lookup; functions that are not placeholders
			// skip the dictionary and are returned unchanged below.
			lock (syncRoot)
			{
				// See if the function is a placeholder
				if (functionIdFromGroup.Name.Equals(softKeyPlaceholderName, StringComparison.Ordinal))
				{
					// Use the replacement for the index if there is one
					if (replacementIds.ContainsKey(functionIdFromGroup.Index))
						return replacementIds[functionIdFromGroup.Index];

					// Otherwise use the blank function
					return blankFunctionId;
				}
			}
			// Anything not named exactly "SoftKey()" (ordinal, case-sensitive) passes through as
			// it was defined in the group.
			return functionIdFromGroup;
		}

		/// <summary>
		/// Add a function to display a button function
		/// </summary>
		/// <param name="index">index ident to be added</param>
		public void AddPlaceholderFunction(int index)
			=> AddFunction(softKeyPlaceholderName, AssignerRegularity.ConnectedPanel, 0, index, AssignerFunctionLocation.SLCDisplay);

		/// <summary>
		/// Add a function to display software label legend
		/// </summary>
		/// <param name="index">index ident to be added</param>
		public void AddSoftKeyLabelFunction(int index)
		{
			// Ensure that there is a cached soft key panel legend assigner
			ReadonlyStringAssignerFunction labelFunction;
			// The label function is created once per index and reused, so calling this again for
			// the same index adds the same label id rather than a new one.
			lock (syncRoot)
			{
				// The name combines the group name, "SoftKeyLabel" and the index, so index 3 in
				// group "Pan" gives "PanSoftKeyLabel3"; two groups with the same name and index
				// would produce the same label name.
				if (!labelFunctionsByIndex.TryGetValue(index, out labelFunction))
				{
					// Create a label function named from the group and the index
					labelFunction = new ReadonlyStringAssignerFunction(
						Id.Name + "SoftKeyLabel" + index,
						Id.Regularity,
						Id.Regular,
						Id.Index,
						string.Empty,
						softKeyLabelLegends);

					// Cache it for use in rename
					labelFunctionsByIndex.Add(index, labelFunction);
				}
			}

			// Add the label function to the group
			AddFunction(new NetworkFunctionId(labelFunction.Id, AssignerFunctionLocation.SLCDisplay));
		}

		/// <summary>
		/// Find the function in the group with the matching index, replace with the supplied new id
		/// </summary>
		/// <param name="index">The index to use for finding the id</param>
		/// <param name="newId">The id to place in the group</param>
		/// <param name="reapplyFunctions">Should all contained groups be updated with function</param>
		public void ReplaceFunction(int index, NetworkFunctionId newId, bool reapplyFunctions = true)
		{
			// The group content lock is taken before syncRoot, the same order Clear uses; taking
			// them in the other order elsewhere could deadlock.
			lock (GroupManager.GroupContentLock)
			{
				// A null id removes the replacement, so that placeholder falls back to the blank
				// function on the next apply.
				lock (syncRoot)
				{
					// Create or remove a replacement
					if (newId is null)
						replacementIds.Remove(index);
					else
						replacementIds[index] = newId;
				}
				// Update all control groups
				if (reapplyFunctions)
					ApplyContainedFunctionsToAllControlGroups();
			}
		}

		/// <summary>
		/// Change the label displayed for the function of index
		/// </summary>
		/// <param name="index">The index of the function to rename</param>
		/// <param name="functionLabel">The new label to display</param>
		public void RenameFunction(int index, string functionLabel)
		{
			// Find the cached soft key panel legend assigner
			ReadonlyStringAssignerFunction labelFunction;
			// Only the lookup is locked; SendValue runs outside so the lock is not held during the
			// send. An index with no label function is ignored silently.
			lock (syncRoot)
				labelFunctionsByIndex.TryGetValue(index, out labelFunction);

			// IF there is one
			if (labelFunction != null)
				// Send the new label
				labelFunction.SendValue(functionLabel);
		}

		/// <summary>
		/// Remove all the replacements, reverting back to the original group contents
		/// </summary>
		public void Clear()
		{
			// Collected under the lock so the legends can be blanked after both locks are
			// released.
			ReadonlyStringAssignerFunction[] labels;

			// Lock order matches ReplaceFunction: the group content lock first, then syncRoot.
			lock (GroupManager.GroupContentLock)
			{
				// Label functions stay cached; only their displayed text is emptied, so
				// RenameFunction still works after Clear.
				lock (syncRoot)
				{
					// Remove all soft key changes
					replacementIds.Clear();

					// Take a copy of the current legends and zero them after the lock
					labels = labelFunctionsByIndex.Values.ToArray();
				}
				// Ensure that everything is updated
				ApplyContainedFunctionsToAllControlGroups();
			}

			// Blank off all the legends
			foreach (ReadonlyStringAssignerFunction label in labels)
				label.SendValue(string.Empty);
		}
	}
}
