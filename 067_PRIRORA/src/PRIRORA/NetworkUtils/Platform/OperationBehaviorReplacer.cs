using System.ServiceModel.Description;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Replace DataContractBehaviours with ProtoBufBehaviors in the contract description.
    /// </summary>
    public abstract class OperationBehaviorReplacer
    {
        /// <summary>
        /// Implementations change the given description in place; nothing is returned.
        /// </summary>
        public abstract void ReplaceOperationContractBehavior(ContractDescription description);
    }
}
