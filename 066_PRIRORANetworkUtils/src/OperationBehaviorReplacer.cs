/*
 * Abstract base whose single method takes a WCF ContractDescription for subclasses to implement.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using PRIRORA.Severity;


namespace PRIRORA.NetworkUtils
{
    public abstract class OperationBehaviorReplacer
    {
        public abstract void ReplaceOperationContractBehavior(ContractDescription description);
    }
}
