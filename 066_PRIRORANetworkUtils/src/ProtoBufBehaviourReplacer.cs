/*
 * Replaces WCF's DataContractSerializer with protobuf-net serialization on every operation of a
 * contract that has one. The constructor takes the shared RuntimeTypeModel from the
 * ProtoBufTypeModelUtils singleton. ReplaceOperationContractBehavior first makes sure that
 * singleton has folded its extra subtypes into the model, and only then swaps each operation's
 * behaviour.
 */
using System.ServiceModel.Description;
using ProtoBuf.ServiceModel;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
  #region using
  #endregion

  public class ProtoBufBehaviourReplacer : OperationBehaviorReplacer
  {
    private readonly ProtoBuf.Meta.RuntimeTypeModel model;

    public ProtoBufBehaviourReplacer()
    {
      model = PRIRORA.UtilsLib.Singleton<ProtoBufTypeModelUtils>.Instance.Model;
    }

    public override void ReplaceOperationContractBehavior(ContractDescription description)
    {
      // Once the types are included, the singleton rejects further AddExtraSubType and
      // AddExtraBaseType calls, so all registrations must come before this point.
      if (!PRIRORA.UtilsLib.Singleton<ProtoBufTypeModelUtils>.Instance.ExtraTypesIncluded)
      {
        PRIRORA.UtilsLib.Singleton<ProtoBufTypeModelUtils>.Instance.IncludeExtraTypesInModel();
      }
      foreach (OperationDescription operation in description.Operations)
      {
        ReplaceSerializerBehavior(operation);
      }
    }

    private void ReplaceSerializerBehavior(OperationDescription operation)
    {
      DataContractSerializerOperationBehavior existing = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
      if (existing != null)
      {
        operation.Behaviors.Remove(existing);

        var behavior =
          new ProtoOperationBehavior(operation)
          {
            MaxItemsInObjectGraph = existing.MaxItemsInObjectGraph,
            Model = this.model
          };

        operation.Behaviors.Add(behavior);
      }
    }
  }
}
