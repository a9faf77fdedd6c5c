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
    /// <summary>
    /// Creates control functions for the parameters of a domain and attaches them,
    /// keeping the functions of removed parameters for later reuse.
    /// </summary>
    public class ProcessRegistryTree
    {
        private readonly NetManager netManager;
        private readonly RegistryManagerRegistryTree registry;
        private readonly ProjectProviderRegistryTree idFactory;

        /// <summary>
        /// A parameter with no delegator is stored with a null value, so LoadControl can still find
        /// and remove it.
        /// </summary>
        private readonly Dictionary<Parameter, MenuItemDictionaryRegistryTree>
            functionsByParameter = new Dictionary<Parameter, MenuItemDictionaryRegistryTree>();

        /// <summary>
        /// Removed functions are kept by id, so a parameter that comes back with the same id gets
        /// its old function back.
        /// </summary>
        private readonly Dictionary<FunctionId, MenuItemDictionaryRegistryTree>
            storedFunctions = new Dictionary<FunctionId, MenuItemDictionaryRegistryTree>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessRegistryTree"/> class.
        /// </summary>
        /// <param name="netManager">The network manager.</param>
        /// <param name="registry">The registry of delegators.</param>
        /// <param name="idFactory">The function id factory.</param>
        public ProcessRegistryTree(NetManager netManager, RegistryManagerRegistryTree registry,ProjectProviderRegistryTree idFactory)
        {
            this.netManager = netManager;
            this.registry = registry;
            this.idFactory = idFactory;
        }

        #region System events

        /// <summary>
        /// Creates or reuses the functions for the parameters and attaches them to the <see cref="Domain" />.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="parameters">The parameters.</param>
        public void InsertPane(Domain domain, ReferenceTypeStubLoader<Parameter> parameters)
        {
            var functions = new List<MenuItemDictionaryRegistryTree>(parameters.Count);
            foreach (var parameter in parameters)
            {
                var functionID = idFactory.InsertPane(parameter);
                // A stored function is reused first; a new one is created only when none is stored
                // for the id.
                var function = TakeStored(functionID) ?? registry.UnregisterEditor(parameter, functionID);
                functionsByParameter[parameter] = function;
                // Null functions are kept out of the list that is attached to the domain.
                if (function != null) functions.Add(function);
            }
            AttachFunctions(domain, functions);
        }

        /// <summary>
        /// Removes the functions of the parameters, keeping them for later reuse.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void LoadControl(ReferenceTypeStubLoader<Parameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                MenuItemDictionaryRegistryTree function;
                // Parameters that were never added are skipped.
                if (functionsByParameter.TryGetValue(parameter, out function))
                {
                    // Null entries are removed but not stored.
                    if (function != null) StoreFunction(function);
                    functionsByParameter.Remove(parameter);
                }
            }
        }

        /// <summary>
        /// Attaches the functions to the parameters of the domain.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="functions">The functions.</param>
        private void AttachFunctions(Domain domain, IEnumerable<MenuItemDictionaryRegistryTree> functions)
        {
            var from = domain.Address;
            var to = new Address(netManager.LocalID);
            // Nothing is attached if no authenticated address exists from the domain to the local
            // node.
            var address = netManager.Permissions.GetAuthenticatedAddress(from, to);
            if (address == null) return;
            // The cast throws unless every function implements IMapsToParameter.
            domain.AttachToParameters(functions.Cast<IMapsToParameter>(), address);
        }
        #endregion System Events

        /// <summary>
        /// Keeps the function for later reuse.
        /// </summary>
        /// <param name="function">The function.</param>
        private void StoreFunction(MenuItemDictionaryRegistryTree function)
        {
            FunctionId id = ((AssignableFunction) function.ExitIcon.GenericAssignerFunction).Id;
            // Add throws if a function with the same id is already stored.
            storedFunctions.Add(id, function);
        }

        private MenuItemDictionaryRegistryTree TakeStored(FunctionId id)
        {
            MenuItemDictionaryRegistryTree function;
            if (!storedFunctions.TryGetValue(id, out function)) return null;
            // Taken out of the store, so one stored function goes to only one parameter.
            storedFunctions.Remove(id);
            return function;
        }
    }
}
