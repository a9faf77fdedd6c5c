using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.GenericControl.Grouping;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.GenericControl
{
    /// <summary>
    /// Helps with automatically controlling parameters.
    /// </summary>
    public class ParameterRangeController
    {
        #region Private Fields

        private readonly FunctionIdFactory functionIdFactory;

        /// <summary>
        /// Maps each connected parameter to its controller; the stored controller may be null when
        /// no factory matched.
        /// </summary>
        private readonly Dictionary<Parameter, ParameterController> parameterLinks =
            new Dictionary<Parameter, ParameterController>();

        /// <summary>
        /// Holds controllers released by disconnect, keyed by function id, so a later connect of
        /// the same function reuses them instead of building new ones.
        /// </summary>
        private readonly Dictionary<FunctionId, ParameterController> functionControllers =
            new Dictionary<FunctionId, ParameterController>();

        #endregion

        #region Constuctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterRangeController"/> class.
        /// </summary>
        /// <param name="functionIdFactory">Function id factory used to match FunctionIds to parameters.</param>
        public ParameterRangeController(FunctionIdFactory functionIdFactory)
        {
            PriroraAssert.Assert(functionIdFactory != null);
            this.functionIdFactory = functionIdFactory;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the parameter controller that is controlling the given parameter.
        /// </summary>
        /// <param name="parameter">Parameter whose controller to fetch.</param>
        /// <returns>Parameter Controller controlling the given parameter if this object is controlling it, otherwise returns null./</returns>
        public ParameterController GetParameterControllerForParameter(Parameter parameter)
        {
            if (parameterLinks.ContainsKey(parameter))
            {
                return parameterLinks[parameter];
            }
            return null;
        }

        /// <summary>
        /// Goes through and matches parameters with functions, and controls group the matching functions with the matching parameters.
        /// All parameters and functions need to be contained on this surface.
        /// <remarks>
        /// This method maps the controllers to the parameters in a transaction on the given domain.
        /// </remarks>
        /// </summary>
        /// <param name="parameterisedNetDomain">Domain on which the parameters reside.</param>
        /// <param name="parameters">Parameters being controlled.</param>
        public void ConnectParameters(Domain parameterisedNetDomain, ReadOnlyDistinctCollection<Parameter> parameters)
        {
            var controllers = new List<ParameterController>(parameters.Count);
            foreach (var parameter in parameters)
            {
                var functionId = functionIdFactory.BuildFunctionId(parameter);
                // A pooled controller is taken and removed first; a new one is built only if none
                // was pooled.
                var controller = TakeControllerForFunctionId(functionId) ?? Profiler.Instance.BuildController(parameter, functionId);

                // A null controller is still recorded, so GetParameterControllerForParameter
                // returns null for it.
                parameterLinks[parameter] = controller;
                if (controller != null)
                {
                    controllers.Add(controller);
                }
            }
            LinkParameterControllersToTransaction(parameterisedNetDomain, controllers);
        }

        /// <summary>
        /// Removes any instances of this <see cref="ParameterRangeController"/> as a controller for the parameters.
        /// </summary>
        /// <param name="parameters">Parameters from which to detach this controller, if it is attached to them</param>
        public void DisconnectParameters(ReadOnlyDistinctCollection<Parameter> parameters)
        {
            PriroraAssert.Assert(parameters != null);
            
            foreach (var parameter in parameters)
            {
                ParameterController paramController;
                if (!parameterLinks.TryGetValue(parameter, out paramController))
                {
                    continue;
                }

                // A parameter connected with no controller has nothing to detach or pool.
                if (paramController != null)
                {
                    parameter.Detach((IMapsToParameter)paramController);
                    // Returns the controller to the pool; Dictionary.Add throws if one is already
                    // pooled for the same function id.
                    ConnectParameterInstance(paramController);
                }
                parameterLinks.Remove(parameter);
            }
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Takes the parameters in this controller and groups them with their matching functions,
        /// using them in a transaction to communicate the mappings.
        /// </summary>
        private void LinkParameterControllersToTransaction(Domain parameterisedDomain, IEnumerable<ParameterController> controllers)
        {
            PriroraAssert.Assert(controllers != null, "controllers is null");
            PriroraAssert.Assert(PriroraAssert.ForAll(controllers, function => function != null), "One or more controllers is null");
            PriroraAssert.Assert(parameterisedDomain != null, "parameterisedDomain is null");

            var netManager = NetManager.Instance;
            var parameterisedAddress = parameterisedDomain.Address;
            var localAddress = new Address(netManager.LocalId);

            var mapping = netManager.Permissions.GetAuthenticatedAddress(parameterisedAddress, localAddress);
            // Without an authenticated address for the local node, no controller is mapped, but
            // the links recorded in parameterLinks remain.
            if (mapping == null)
            {
                return;
            }

            // Mapping happens in one transaction whose disposal closes it.
            using (var paramTransaction = new DomainParametersMapper(parameterisedDomain))
            {
                paramTransaction.MapParameters(controllers.Cast<IMapsToParameter>(), mapping);
            }  
        }

        /// <summary>
        /// Adds a controller for its function id to the lookup table so it can be matched with a parameter.
        /// </summary>
        /// <param name="controller">Controller to add for linking with a parameter.</param>
        private void ConnectParameterInstance(ParameterController controller)
        {
            PriroraAssert.Assert(controller != null);

            var functionId = controller.GenericFunction.GenericAssignerFunction.Id;
            functionControllers.Add(functionId, controller);
        }

        /// <summary>
        /// Retrieves a controller based on its function id and removes it from this ParameterGroupingController.
        /// </summary>
        /// <param name="functionId">Function id the controller is linked to.</param>
        /// <returns>Controller for the given function id.</returns>
        private ParameterController TakeControllerForFunctionId(FunctionId functionId)
        {
            PriroraAssert.Assert(functionId != null);

            ParameterController retVal;

            if (!functionControllers.TryGetValue(functionId, out retVal))
            {
                return null;
            }

            // Taking removes the entry, so each pooled controller is reused at most once.
            functionControllers.Remove(functionId);
            return retVal;
        }
        #endregion
    }
}
