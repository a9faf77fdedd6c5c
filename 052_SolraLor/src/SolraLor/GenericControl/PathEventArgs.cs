using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes;
using Utils;

namespace SolraLor.GenericControl
{
    public class PathEventArgs
    {
        #region Fields

        private readonly NodeResolver nodeResolver;

        private readonly IManagesNetwork networkManager;

        private readonly BuilderTree parameterFunctionBuilders;

        /// <summary>
        /// Stores null converters too, so AttachAssistant can clear entries for parameters that got
        /// no converter.
        /// </summary>
        private readonly Dictionary<Parameter, ClientConverter> routerNameMap =
                    new Dictionary<Parameter, ClientConverter>();

        /// <summary>
        /// Converters released by AttachAssistant, parked under their function id until
        /// RebuildStore claims them.
        /// </summary>
        private readonly Dictionary<FunctionId, ClientConverter> routerServersMap = new Dictionary<FunctionId, ClientConverter>();

        #endregion Fields

        #region Constructors


        public PathEventArgs(IManagesNetwork networkManager,
                                BuilderTree server,
                                NodeResolver client)
        {
            this.networkManager = networkManager;
            parameterFunctionBuilders = server;
            nodeResolver = client;
        }

        #endregion Constructors

        #region Methods


        public void RebuildStore(Domain domain, FormTablePaneSite<Parameter> parameters)
        {
            var displayables = new List<ClientConverter>(parameters.Count);
            foreach (Parameter parameter in parameters)
            {
                FunctionId sessionId = nodeResolver.RebuildStore(parameter);
                // A parked converter with a matching id is used first; CloseConfig removes it, so
                // each parked converter serves only one parameter.
                ClientConverter device = CloseConfig(sessionId) ?? parameterFunctionBuilders.OrderDisk(parameter, sessionId);
                // The indexer overwrites any earlier entry for the same parameter.
                routerNameMap[parameter] = device;
                if (device != null)
                    displayables.Add(device);
            }

            // Only non-null converters are attached to the domain.
            DisconnectServer(domain, displayables);
        }


        public void AttachAssistant(FormTablePaneSite<Parameter> parameters)
        {
            foreach (Parameter parameter in parameters)
            {
                ClientConverter device;
                if (!routerNameMap.TryGetValue(parameter, out device))
                    continue;
                if (device != null)
                    AttachContext(device);
                // The entry is removed whether or not it held a converter, so a second call for
                // the same parameter skips it.
                routerNameMap.Remove(parameter);
            }
        }


        private void DisconnectServer(Domain domain, IEnumerable<ClientConverter> displayables)
        {
            Address functionalityAddress = domain.Address;
            var localAddressee = new Address(networkManager.LocalID);
            // The authenticated address pairs the domain's address with this node's local id.
            AuthenticatedAddress auth = networkManager.Permissions.GetAuthenticatedAddress(functionalityAddress,
                                                                                                    localAddressee);
            // Cast throws InvalidCastException during enumeration if a converter does not
            // implement IMapsToParameter.
            domain.AttachToParameters((displayables.Cast<IMapsToParameter>()), auth);
        }

        private void AttachContext(ClientConverter device)
        {
            // The key comes from the converter's own function, so reuse in RebuildStore only
            // happens when it equals the id NodeResolver builds for the parameter.
            FunctionId sessionId = ((AssignableFunction)device.DeployMenuItem.GenericAssignerFunction).Id;
            // Add throws ArgumentException if a converter with an equal id is already parked.
            routerServersMap.Add(sessionId, device);
        }

        private ClientConverter CloseConfig(FunctionId sessionId)
        {
            ClientConverter displayItem;
            if (!routerServersMap.TryGetValue(sessionId, out displayItem))
                return null;

            routerServersMap.Remove(sessionId);
            return displayItem;
        }

        #endregion Methods
    }
}
