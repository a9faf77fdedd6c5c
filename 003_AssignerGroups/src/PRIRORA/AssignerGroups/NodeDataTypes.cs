/*
 * Serializable snapshots of group-tree nodes, each a GroupTreeNodeData carrying its guid. Simple
 * types hold just an identity for tree listings, while detailed types read extra state when they
 * are constructed. GtNodeChildData bundles a parent guid with its children, and GtNodeDetailedData
 * wraps a detailed node with the tree it belongs to. Function-side and control-side types mirror
 * each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;

namespace PRIRORA.AssignerGroups
{
	/// <summary>
	/// Reply shape for a children request: the parent's guid plus its child nodes. ToList copies
	/// the sequence into a new list, so the enumerable is read once, here, and that list is what
	/// gets serialized.
	/// </summary>
	[DataContract]
	public class GtNodeChildData : GroupTreeNodeData
	{
		public GtNodeChildData(int guid, IEnumerable<GroupTreeNodeData> children)
			: base(guid)
		{
			Children = children.ToList();
		}

		[DataMember]
		public List<GroupTreeNodeData> Children { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Num Children={1}", base.ToString(), Children.Count);
		}
	}

	/// <summary>
	/// Reuses the wrapped node's guid, so the wrapper and its payload share one identity, and
	/// RootNodeType records which tree the payload came from.
	/// </summary>
	[DataContract]
	public class GtNodeDetailedData : GroupTreeNodeData
	{
		public GtNodeDetailedData(RootNodeType rootNodeType, GroupTreeNodeData groupTreeNodeData)
			: base(groupTreeNodeData.Guid)
		{
			RootNodeType = rootNodeType;
			DetailedData = groupTreeNodeData;
		}

		[DataMember]
		public RootNodeType RootNodeType { get; private set; }

		[DataMember]
		public GroupTreeNodeData DetailedData { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, RootNodeType={1}", base.ToString(), RootNodeType);
		}
	}


	/// <summary>
	/// Summary node for the function-group collection: a name plus sets of regularity, regular and
	/// index values. The sets are kept by reference, so changes made to them before serialization
	/// show up in the sent data.
	/// </summary>
	[DataContract]
	public class GtFuncGroupsSimpleNodeData : GroupTreeNodeData
	{
		public GtFuncGroupsSimpleNodeData(int guid, string name, HashSet<AssignerRegularity> regularities, HashSet<int> regulars, HashSet<int> indices)
			: base(guid)
		{
			Name = name;
			Regularities = regularities;
			Regulars = regulars;
			Indices = indices;
		}

		[DataMember]   public string Name { get; private set; }
		[DataMember]   public HashSet<AssignerRegularity> Regularities { get; private set; }
		[DataMember]   public HashSet<int> Regulars { get; private set; }
		[DataMember]   public HashSet<int> Indices { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Name={1}", base.ToString(), Name);
		}

		protected override string GetName()
		{
			return Name;
		}
	}

	/// <summary>
	/// Listing node for one function group; only its FunctionGroupId is sent.
	/// </summary>
	[DataContract]
	public class GtFuncGroupSimpleNodeData : GroupTreeNodeData
	{
		public GtFuncGroupSimpleNodeData(int guid, FunctionGroupId functionGroupId)
			: base(guid)
		{
			FunctionGroupId = functionGroupId;
		}

		[DataMember]
		public FunctionGroupId FunctionGroupId { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Name={1}", base.ToString(), FunctionGroupId.Name);
		}

		protected override string GetName()
		{
			return FunctionGroupId.Name;
		}
	}

	/// <summary>
	/// Detailed view of one function group, read from the FunctionGroup at construction. Control
	/// groups are reduced to their ids in a new list, so only identities are sent, while SwapPoints
	/// holds whatever dictionary GetSwapPoints returns, alongside the caller's SwapPointKey.
	/// </summary>
	[DataContract]
	public class GtFuncGroupDetailedNodeData : GroupTreeNodeData
	{
		public GtFuncGroupDetailedNodeData(int guid, FunctionGroup functionGroup, string swapPointKey)
			: base(guid)
		{
			FunctionGroupId = functionGroup.Id;
			SwapPointKey = swapPointKey;
			SwapPoints = functionGroup.GetSwapPoints();
			ControlGroups = functionGroup.GetControlGroups().Select(controlGroup => controlGroup.Id).ToList();
		}

		[DataMember]   public FunctionGroupId FunctionGroupId { get; private set; }
		[DataMember]   public string SwapPointKey { get; private set; }
		[DataMember]   public Dictionary<string, int> SwapPoints { get; private set; }
		[DataMember]   public List<ControlGroupId> ControlGroups { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Name={1}", base.ToString(), FunctionGroupId.Name);
		}

		protected override string GetName()
		{
			return FunctionGroupId.Name;
		}
	}

	/// <summary>
	/// Listing node for one network function, carrying only its id.
	/// </summary>
	[DataContract]
	public class GtFuncSimpleNodeData : GroupTreeNodeData
	{
		public GtFuncSimpleNodeData(int guid, NetworkFunctionId networkFunctionId)
			: base(guid)
		{
			NetworkFunctionId = networkFunctionId;
		}

		[DataMember]
		public NetworkFunctionId NetworkFunctionId { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Name={1}", base.ToString(), NetworkFunctionId.Name);
		}

		protected override string GetName()
		{
			return NetworkFunctionId.Name;
		}
	}


	/// <summary>
	/// Detailed view of one function, looked up in the assigner by the id's name, regularity,
	/// regular and index.
	/// </summary>
	[DataContract]
	public class GtFuncDetailedNodeData : GroupTreeNodeData
	{
		public GtFuncDetailedNodeData(int guid, NetworkFunctionId networkFunctionId)
			: base(guid)
		{
			NetworkFunctionId = networkFunctionId;

			// The lookup goes through the internal interface on Assigner.TheAssigner; a null
			// result leads to the "Data Not Available" strings below.
			var assignerFunction = ((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(networkFunctionId.Name, networkFunctionId.Regularity, networkFunctionId.Regular, networkFunctionId.Index);

			if (assignerFunction != null)
			{
				AssignedControls     = assignerFunction.GetAssignedControlsString();
				// Null and empty both become "None", so a function whose control string comes back
				// empty shows "None" rather than a blank.
				if (string.IsNullOrEmpty(AssignedControls))
				{
					AssignedControls = "None";
				}
				// With no value displayed yet, "None" is sent instead of calling ToDisplayString
				// on null.
				if (assignerFunction.LastDisplayedValue != null)
				{
					LastDisplayedValue = assignerFunction.LastDisplayedValue.ToDisplayString();
				}
				else
				{
					LastDisplayedValue = "None";
				}
			}
			else
			{
				// A failed lookup gives a marker distinct from "None", which marks a found
				// function with nothing to show.
				AssignedControls = "Data Not Available";
				LastDisplayedValue = "Data Not Available";
			}
		}

		[DataMember]
		public NetworkFunctionId NetworkFunctionId { get; private set; }
		[DataMember]
		public string AssignedControls { get; private set; }
		[DataMember]
		public string LastDisplayedValue { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Name={1}", base.ToString(), NetworkFunctionId.Name);
		}

		protected override string GetName()
		{
			return NetworkFunctionId.Name;
		}
	}


	/// <summary>
	/// Control-side counterpart of the function-group summary: the same name and three sets, also
	/// kept by reference.
	/// </summary>
	[DataContract]
	public class GtContGroupsSimpleNodeData : GroupTreeNodeData
	{
		public GtContGroupsSimpleNodeData(int guid, string name, HashSet<AssignerRegularity> regularities, HashSet<int> regulars, HashSet<int> indices)
			: base(guid)
		{
			Name = name;
			Regularities = regularities;
			Regulars = regulars;
			Indices = indices;
		}

		[DataMember]   public string Name { get; private set; }
		[DataMember]   public HashSet<AssignerRegularity> Regularities { get; private set; }
		[DataMember]   public HashSet<int> Regulars { get; private set; }
		[DataMember]   public HashSet<int> Indices { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Name={1}", base.ToString(), Name);
		}

		protected override string GetName()
		{
			return Name;
		}
	}

	/// <summary>
	/// Listing node for one control group, sending only its ControlGroupId.
	/// </summary>
	[DataContract]
	public class GtContGroupSimpleNodeData : GroupTreeNodeData
	{
		public GtContGroupSimpleNodeData(int guid, ControlGroupId controlGroupId)
			: base(guid)
		{
			ControlGroupId = controlGroupId;
		}

		[DataMember]
		public ControlGroupId ControlGroupId { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Name={1}", base.ToString(), ControlGroupId.Name);
		}

		protected override string GetName()
		{
			return ControlGroupId.Name;
		}
	}


	/// <summary>
	/// Unlike the function listing node, this copies five fields out of NetworkControlId instead of
	/// holding the id, so name, regularity, regular, index and location are separate data members.
	/// </summary>
	[DataContract]
	public class GtContSimpleNodeData : GroupTreeNodeData
	{
		public GtContSimpleNodeData(int guid, NetworkControlId networkControlId)
			: base(guid)
		{
			Name       = networkControlId.Name;
			Regularity = networkControlId.Regularity;
			Regular    = networkControlId.Regular;
			Index      = networkControlId.Index;
			Location   = networkControlId.Location;
		}

		[DataMember]   public string Name { get; private set; }
		[DataMember]   public AssignerRegularity Regularity { get; private set; }
		[DataMember]   public int Regular { get; private set; }
		[DataMember]   public int Index { get; private set; }
		[DataMember]   public AssignerControlLocation Location { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}, Name={1}", base.ToString(), Name);
		}

		protected override string GetName()
		{
			return Name;
		}
	}
}
