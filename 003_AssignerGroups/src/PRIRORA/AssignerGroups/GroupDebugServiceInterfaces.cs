/*
 * Duplex WCF contract for browsing the group trees. A client subscribes, then requests a root
 * node, a node's children or its details, naming the tree by RootNodeType and the node by guid.
 * Requests return nothing; data comes back over the callback contract as node data or as status
 * text.
 */
using System.ServiceModel;
using PRIRORA.NetworkUtils;

namespace PRIRORA.AssignerGroups
{
	[ServiceContract]
	public interface IGroupDebugCallbackService
	{
		[OperationContract]
		int GetVersion();

		[OperationContract]
		void HandleNodeData(GroupTreeNodeData nodeData);

		[OperationContract]
		void HandleStatusData(string statusData);
	}


	[ServiceContract(Namespace = "http://PRIRORA.AssignerGroupDebugService",
		CallbackContract = typeof(IGroupDebugCallbackService))]
	public interface IGroupDebugService : IKeepAlive
	{
		[OperationContract]
		int GetVersion();

		[OperationContract]
		void Subscribe();

		[OperationContract]
		void Unsubscribe();

		[OperationContract]
		void RequestRootNode(RootNodeType rootNodeType);

		[OperationContract]
		void RequestChildrenOf(RootNodeType rootNodeType, int nodeGuid);

		[OperationContract]
		void RequestDetailedData(RootNodeType rootNodeType, int nodeGuid);
	}


	public enum RootNodeType
	{
		Function,
		Control
	}
}
