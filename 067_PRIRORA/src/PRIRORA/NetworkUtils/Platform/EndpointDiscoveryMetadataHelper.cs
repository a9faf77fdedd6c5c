/*
 * Adds extension methods on WCF discovery metadata. Show prints each metadata field to the
 * console, and ContainsContract checks whether a contract type appears among the advertised
 * contract names.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Xml.Linq;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    public static class EndpointDiscoveryMetadataHelper
    {
        public static void Show(this EndpointDiscoveryMetadata endpointDiscoveryMetadata, string preamble)
        {
            Console.WriteLine($"{preamble}Address: \"{endpointDiscoveryMetadata.Address}\"");
            Console.WriteLine(preamble + "Contracts: [" + endpointDiscoveryMetadata.ContractTypeNames.AsString(false, false, " ") + "]");
            Console.WriteLine(preamble + "Extensions: [" + endpointDiscoveryMetadata.Extensions.AsString(false, false, " ") + "]");
            Console.WriteLine(preamble + "Listen URIs: [" + endpointDiscoveryMetadata.ListenUris.AsString(false, false, " ") + "]");
            Console.WriteLine(preamble + "Scopes: [" + endpointDiscoveryMetadata.Scopes.AsString(false, false, " ") + "]");
            Console.WriteLine($"{preamble}Version: {endpointDiscoveryMetadata.Version}");
        }

        /// <summary>
        /// The comparison uses only the last segment on each side: the text after the final '.' of
        /// the type's full name, and the text after the final ':' of each qualified name. For
        /// example, type A.B.IFoo gives "IFoo", which matches a name "ns:IFoo" and also a plain
        /// "IFoo". Namespaces are ignored, so two contracts with the same short name cannot be told
        /// apart.
        /// </summary>
        public static bool ContainsContract(this EndpointDiscoveryMetadata endpointDiscoveryMetadata, Type contracType)
        {
            var typeName = contracType.ToString().Split('.').Last();
            foreach (var xmlQualifiedName in endpointDiscoveryMetadata.ContractTypeNames)
            {
                if (xmlQualifiedName.Name.Split(':').Last() == typeName)
                    return true;
            }
            return false;
        }
    }
}
