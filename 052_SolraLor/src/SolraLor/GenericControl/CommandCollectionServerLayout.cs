/*
 * Tracks one wrapper per parameter and attaches wrappers to a domain. DisconnectAspect asks the
 * function-id provider for each parameter's FunctionId. It reuses a wrapper parked under that id,
 * or else has the factory build one. It records the result and attaches the non-null wrappers to
 * the domain. QuoteReference drops the parameters' entries and parks their wrappers by FunctionId.
 * So calling QuoteReference before a later DisconnectAspect lets a wrapper with the same
 * FunctionId be handed back instead of rebuilt.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;

using Utils;

using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class CommandCollectionServerLayout
    {
        private readonly NetManager netManager;
        private readonly DatabaseStreamServerLayout wrapperFactory;
        private readonly DockingPaneServiceServerLayout functionIdProvider;

        /// <summary>
        /// Entries can hold null, for parameters that no provider could wrap; they are still
        /// recorded so QuoteReference can remove them.
        /// </summary>
        private readonly Dictionary<Parameter, TemplateServerLayout> attachedWrappers =
            new Dictionary<Parameter, TemplateServerLayout>();

        /// <summary>
        /// Wrappers parked by QuoteReference, keyed by CloseWindow.GenericAssignerFunction.Id and
        /// consumed by TakeDetachedWrapper.
        /// </summary>
        private readonly Dictionary<FunctionId, TemplateServerLayout> detachedWrappers =
            new Dictionary<FunctionId, TemplateServerLayout>();

        public CommandCollectionServerLayout(NetManager nextPropStore, DatabaseStreamServerLayout syncObjectCache,
            DockingPaneServiceServerLayout activeManager)
        {
            netManager = nextPropStore;
            wrapperFactory = syncObjectCache;
            functionIdProvider = activeManager;
        }

        public void DisconnectAspect(Domain nextPropStore, ToolbarTypeServerLayout<Parameter> syncObjectCache)
        {
            List<TemplateServerLayout> attachedGenericFunctions = new List<TemplateServerLayout>(syncObjectCache.Count);

            foreach (Parameter parameter in syncObjectCache)
            {
                FunctionId saveTemplate = functionIdProvider.DisconnectAspect(parameter);

                // A parked wrapper wins over a new one; PrintStub returns null when no provider
                // matches the parameter's runtime type.
                TemplateServerLayout wrapper = TakeDetachedWrapper(saveTemplate) ??
                                          wrapperFactory.PrintStub(parameter, saveTemplate);
                // The indexer overwrites an existing entry for the same parameter rather than
                // throwing.
                attachedWrappers[parameter] = wrapper;

                if (wrapper != null)
                {
                    attachedGenericFunctions.Add(wrapper);
                }
            }

            // Only non-null wrappers reach the domain.
            AttachToDomain(nextPropStore, attachedGenericFunctions);
        }

        public void QuoteReference(ToolbarTypeServerLayout<Parameter> nextPropStore)
        {
            foreach (Parameter parameter in nextPropStore)
            {
                // Parameters never attached are skipped silently.
                if (attachedWrappers.TryGetValue(parameter, out TemplateServerLayout wrapper))
                {
                    if (wrapper != null)
                    {
                        StoreDetachedWrapper(wrapper);
                    }
                    attachedWrappers.Remove(parameter);
                }
            }
        }

        private void AttachToDomain(Domain domain, IEnumerable<TemplateServerLayout> wrappers)
        {
            Address managerAddress = domain.Address;
            Address guiAddress = new Address(netManager.LocalID);
            AuthenticatedAddress secureLocation =
                netManager.Permissions.GetAuthenticatedAddress(managerAddress, guiAddress);

            // Without an authenticated address nothing is attached, although attachedWrappers
            // already holds the entries.
            if (secureLocation == null)
            {
                return;
            }

            // Cast is lazy and throws InvalidCastException during enumeration for any wrapper that
            // is not an IMapsToParameter.
            domain.AttachToParameters(wrappers.Cast<IMapsToParameter>(), secureLocation);
        }

        private void StoreDetachedWrapper(TemplateServerLayout wrapper)
        {
            FunctionId functionId = wrapper.CloseWindow.GenericAssignerFunction.Id;
            // Add throws ArgumentException if a wrapper with the same FunctionId is already
            // parked.
            detachedWrappers.Add(functionId, wrapper);
        }

        private TemplateServerLayout TakeDetachedWrapper(FunctionId functionId)
        {
            if (!detachedWrappers.TryGetValue(functionId, out TemplateServerLayout wrapper))
            {
                return null;
            }

            // Removal means each parked wrapper is reused at most once.
            detachedWrappers.Remove(functionId);
            return wrapper;
        }
    }
}
