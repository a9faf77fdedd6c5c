/*
 * Swaps the data-contract serializer for protobuf-net serialization on each operation of a WCF
 * contract, using the shared type model from ProtoBufTypeModelUtils.
 */
using System.ServiceModel.Description;

using ProtoBuf.Meta;
using ProtoBuf.ServiceModel;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Replace DataContractBehaviours with ProtoBufBehaviors in the contract description.
    /// </summary>
    public class ProtoBufBehaviourReplacer : OperationBehaviorReplacer
    {
        /// <summary>
        /// The model reference is captured once here, and every operation behaviour this instance
        /// creates uses it.
        /// </summary>
        public ProtoBufBehaviourReplacer()
        {
            model = Singleton<ProtoBufTypeModelUtils>.Instance.Model;
        }

        /// <summary>
        /// The extra types are included in the model first. After that, AddExtraSubType and
        /// AddExtraBaseType throw, so any extra types have to be registered before the first
        /// contract is processed.
        /// </summary>
        public override void ReplaceOperationContractBehavior(ContractDescription description)
        {
            if (!Singleton<ProtoBufTypeModelUtils>.Instance.ExtraTypesIncluded)
                Singleton<ProtoBufTypeModelUtils>.Instance.IncludeExtraTypesInModel();
            foreach (var operationDescription in description.Operations)
                ProcessOperationDescription(operationDescription);
        }
        /// <summary>
        /// Operations without a DataContractSerializerOperationBehavior are left unchanged. Where
        /// one is replaced, its MaxItemsInObjectGraph limit is carried over to the protobuf
        /// behaviour.
        /// </summary>
        private void ProcessOperationDescription(OperationDescription operationDescription)
        {
            var dataContractSerializerDescription = operationDescription.Behaviors.Find<DataContractSerializerOperationBehavior>();
            if (dataContractSerializerDescription != null)
            {
                operationDescription.Behaviors.Remove(dataContractSerializerDescription);
                var protoOpBehaviour = new ProtoOperationBehavior(operationDescription)
                {
                    MaxItemsInObjectGraph = dataContractSerializerDescription.MaxItemsInObjectGraph,
                    Model = model
                };
                operationDescription.Behaviors.Add(protoOpBehaviour);
            }
        }
        private readonly RuntimeTypeModel model;
    }
}
