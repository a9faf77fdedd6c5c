/*
 * Extension methods on WCF discovery metadata. One prints an endpoint's address, contracts,
 * extensions, listen URIs, scopes and version to the console. The other tests whether an endpoint
 * advertises a given contract by its unqualified name.
 */
namespace PRIRORA.NetworkUtils
{
    using System;
    using System.Linq;
    using System.ServiceModel.Discovery;

    using PRIRORA.UtilsLib;

    public static class EndpointDiscoveryMetadataHelper
    {
        public static void Show(this EndpointDiscoveryMetadata endpointDiscoveryMetadata, string preamble)
        {
            // Each of the six lines starts with preamble, so callers can pass indentation to nest
            // the output.
            Console.WriteLine(string.Format("{0}Address: \"{1}\"", preamble, endpointDiscoveryMetadata.Address));
            Console.WriteLine(string.Format("{0}Contracts: [{1}]", preamble, endpointDiscoveryMetadata.ContractTypeNames.AsString(false, false, " ")));
            Console.WriteLine(string.Format("{0}Extensions: [{1}]", preamble, endpointDiscoveryMetadata.Extensions.AsString(false, false, " ")));
            Console.WriteLine(string.Format("{0}Listen URIs: [{1}]", preamble, endpointDiscoveryMetadata.ListenUris.AsString(false, false, " ")));
            Console.WriteLine(string.Format("{0}Scopes: [{1}]", preamble, endpointDiscoveryMetadata.Scopes.AsString(false, false, " ")));
            Console.WriteLine(string.Format("{0}Version: {1}", preamble, endpointDiscoveryMetadata.Version));
        }

        public static bool ContainsContract(this EndpointDiscoveryMetadata endpointDiscoveryMetadata, Type contracType)
        {
            // Grab unqualified interface name
            string contractName = contracType.ToString().Split('.').Last();

            // Search for unqualified interface name, its exists in the last part of the string after the ':' character
            foreach (var type in endpointDiscoveryMetadata.ContractTypeNames)
            {
                // Compares only simple names, case-sensitively. For typeof(Ns.IFoo), a contract
                // name "IFoo" or "p:IFoo" matches, so same-named contracts from different
                // namespaces also match.
                if (type.Name.Split(':').Last() == contractName)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
