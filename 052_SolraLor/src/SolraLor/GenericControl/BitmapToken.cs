/*
 * Binds each parameter of a domain to a component resolver and keeps released resolvers so they
 * can be reused. SortPlugin asks the ConditionLoader for a FunctionId for each parameter. It then
 * takes a previously released resolver with that id, or has the MethodDesigner build one. The
 * non-null resolvers are attached to the domain under the local node's authenticated address.
 * UncheckAction drops parameters and parks their resolvers keyed by each resolver's own function
 * id, so a later SortPlugin can pick a resolver back up by that id.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes;
using Utils;

namespace SolraLor.GenericControl
{
    public class BitmapToken
    {
        /// <summary>
        /// Holds an entry for every bound parameter, including null when no factory matched, so
        /// UncheckAction can still find and remove it.
        /// </summary>
        readonly Dictionary<Parameter, ComponentResolver> proxiesByParameter =
            new Dictionary<Parameter, ComponentResolver>();

        /// <summary>
        /// Released resolvers waiting for reuse; each one is removed again when TakeReleasedProxy
        /// claims it.
        /// </summary>
        readonly Dictionary<FunctionId, ComponentResolver> releasedProxies =
            new Dictionary<FunctionId, ComponentResolver>();

        readonly IManagesNetwork network;
        readonly MethodDesigner designer;
        readonly ConditionLoader loader;

        public BitmapToken(IManagesNetwork network, MethodDesigner designer, ConditionLoader loader)
        {
            this.network = network;
            this.designer = designer;
            this.loader = loader;
        }

        public void SortPlugin(Domain domain, WindowFactoryAspectToken<Parameter> parameters)
        {
            var list = new List<ComponentResolver>(parameters.Count);

            foreach (Parameter u in parameters)
            {
                FunctionId v = loader.SortPlugin(u);
                // Reuse is tried before building; a null from the designer means no factory exists
                // for the parameter's type.
                ComponentResolver w = TakeReleasedProxy(v) ?? designer.BatchBuildTemplate(u, v);
                proxiesByParameter[u] = w;
                if (w != null)
                    list.Add(w);
            }

            AttachToDomain(domain, list);
        }

        public void UncheckAction(WindowFactoryAspectToken<Parameter> parameters)
        {
            foreach (Parameter u in parameters)
            {
                ComponentResolver proxy;
                if (proxiesByParameter.TryGetValue(u, out proxy))
                {
                    if (proxy != null)
                        ReleaseProxy(proxy);
                    proxiesByParameter.Remove(u);
                }
            }
        }

        void AttachToDomain(Domain domain, IEnumerable<ComponentResolver> proxies)
        {
            Address ownerId = domain.Address;
            var local = new Address(network.LocalID);

            AuthenticatedAddress u = network.Permissions.GetAuthenticatedAddress(ownerId, local);
            domain.AttachToParameters(proxies.Cast<IMapsToParameter>(), u);
        }

        void ReleaseProxy(ComponentResolver proxy)
        {
            FunctionId vi = proxy.Exit.GenericAssignerFunction.Id;
            // Add throws if a resolver with the same id is already parked here.
            releasedProxies.Add(vi, proxy);
        }

        ComponentResolver TakeReleasedProxy(FunctionId id)
        {
            ComponentResolver proxy;

            if (!releasedProxies.TryGetValue(id, out proxy))
                return null;

            releasedProxies.Remove(id);

            return proxy;
        }
    }
}
