/*
 * Declares the operations a subscriber-handling implementation provides: registering subscribers
 * and removing them by client instance ID, injecting display messages for a server location,
 * creating and expiring proxy controls, handling batched input and display, making an assignment
 * for a client and sending status messages.
 */
using System.ServiceModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerService
{
    public interface IAssignerLibSpecific
    {
        void AddSubscriberInstance(AssignerServiceSubscriberInfo assignerServiceSubscriberInfo);

        void RemoveSubscriberInstance(int clientInstanceId);

        void InjectProxyDisplayMessage(ServerLocation serverLocation, int functionHandle, MsgEventArgs m);

        void InjectProxyAllDisplayMessage(ServerLocation serverLocation, int functionHandle, MsgEventArgs m);

        int CreateProxyControl(int clientInstanceId, int functionHandle, FunctionId functionId);

        void ExpireProxyControl(int clientInstanceId, int controlHandle, int functionHandle, FunctionId functionId);

        void HandleBatchInput(int clientInstanceId, AssignerBatchSend batch);

        void HandleBatchDisplay(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch);

        void MakeAssigmentForClient(int clientInstanceId, ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation);

        void SendStatusMessage(MsgEventArgs message);
    }
}
