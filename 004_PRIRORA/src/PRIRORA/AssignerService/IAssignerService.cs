/*
 * Defines the duplex service contract between clients and the assigner service, together with the
 * callback contract clients implement. SessionMode.Required ties the calls to one session. Only
 * AssignerServiceVersion and UpdateSubscription may start that session. One-way operations send no
 * reply, so the caller does not wait and gets no fault back.
 */
using System.ServiceModel;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkTypes;
using ProtoBuf;

namespace PRIRORA.AssignerService
{
    [ServiceContract(Namespace = "http://PrivoLin.example", Name = "TheAssignerService", SessionMode = SessionMode.Required
        , CallbackContract = typeof(IAssignerServiceCallback))]
    [ProtoContract]
    public interface IAssignerService : IDuplexKeepAlive
    {
        /// <summary>
        /// Marked as initiating, so a session can begin with this call. Operations with
        /// IsInitiating false are rejected if called first.
        /// </summary>
        [OperationContract(IsInitiating = true)]
        int AssignerServiceVersion();

        [OperationContract(IsInitiating = false, IsOneWay = true)]
        void SendMessage(string mess);

        [OperationContract(IsInitiating = true)]
        ServerSubscriptionReplyArgs UpdateSubscription(ClientSubscriptionRequestArgs clientArgs);

        [OperationContract(IsInitiating = false)]
        int CreateProxyControl(int clientInstanceId, int functionHandle, FunctionId functionId);

        [OperationContract(IsInitiating = false, IsOneWay = true)]
        void BatchInput(int clientInstanceId, AssignerBatchSend batch);

        [OperationContract(IsInitiating = false)]
        long GetServerTicks(long clientTicks);

        [OperationContract(IsInitiating = false, IsOneWay = true)]
        void TellSeverWereAlive(int clientInstanceId);
    }

    [ServiceContract]
    public interface IAssignerServiceCallback : IKeepAlive
    {
        [OperationContract]
        int AssignerServiceCallbackVersion();

        [OperationContract(IsOneWay = true)]
        void ReturnMessage(string mess);

        [OperationContract(IsOneWay = true)]
        void ReturnProxyDisplayMessage(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, int functionHandle, MsgEventArgs e);

        [OperationContract(IsOneWay = true)]
        void ReturnProxyAllDisplayMessage(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation,
                                                     int functionHandle, MsgEventArgs e);

        /// <summary>
        /// The subscriber's batcher thread sends each list of queued elements through this
        /// operation, one call per list.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReturnBatch(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch);

        [OperationContract(IsOneWay = true)]
        void PleaseResynchronise(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation);
    }
}
