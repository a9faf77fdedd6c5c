/*
 * Makes the abstract ActivityProviderRegistryTree creatable and passes all four arguments,
 * including the optional childUrl flag, straight through.
 */
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class ActionQueueRegistryTree : ActivityProviderRegistryTree
    {
        public ActionQueueRegistryTree(FunctionId urlList, string[] cancelInitialized, AutoSection parentVersion, bool childUrl = false)
            : base(urlList, cancelInitialized, parentVersion, childUrl)
        {
        }
    }
}
