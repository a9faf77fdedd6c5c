using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.SolraLor.GenericControl.GenericFunctions;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.GenericControl
{
    /// <summary>
    /// Profiles parameter control object to link with surface parameters.
    /// </summary>
    public class Profiler
    {
        private readonly Dictionary<Type, ParameterControllerFactory> factoryDictionary =
            new Dictionary<Type, ParameterControllerFactory>();

        /// <summary>
        /// Servers as a factory class that holds ParameterProfilerBase objects. Has the ability to return the associated controller type for a give Parameter.
        /// Prevents the user from having to create a controller object that has to be manually instantiated. This class automatically determines it.
        /// </summary>
        private Profiler()
        {
        }

        /// <summary>
        /// Lazy gives thread-safe creation of the single instance on first use.
        /// </summary>
        private static readonly Lazy<Profiler> Profilers = new Lazy<Profiler>(() => new Profiler());

        /// <summary>
        /// Gets the singleton instance of Profiler.
        /// If the instance has not been created, it will create it.
        /// </summary>
        public static Profiler Instance
        {
            get { return Profilers.Value; }
        }

        /// <summary>
        /// Registers a collection of ParameterProfilers which will help create a ParameterController for a Parameter.
        /// </summary>
        /// <param name="factories">The profilers to be registered with the Profiler as a collection.</param>
        public void RegisterParameterControllerFactories(params ParameterControllerFactory[] factories)
        {
            factories.ForEach(RegisterParameterControllerFactory);
        }

        /// <summary>
        /// Registers a ParameterProfilers which will help create a ParameterController for a Parameter.
        /// </summary>
        /// <param name="factory">The profiler to be registered with the Profiler.</param>
        public void RegisterParameterControllerFactory(ParameterControllerFactory factory)
        {
            // Only one factory per parameter type; registering the same type twice makes
            // Dictionary.Add throw.
            factoryDictionary.Add(factory.ControlledParameterType, factory);
        }

        /// <summary>
        /// Finds the appropriate ParameterController for a given parameter. The function is the function that the ParameterController will connect to.
        /// </summary>
        /// <param name="parameter">Parameter for which to find the ParameterController associated with it.</param>
        /// <param name="functionId">Function id that the ParameterController would be paired with.</param>
        /// <returns>Returns ParameterController with no parameter attached.</returns>
        public ParameterController BuildController(Parameter parameter, FunctionId functionId)
        {
            PriroraAssert.Assert(parameter != null);
            PriroraAssert.Assert(functionId != null);

            ParameterControllerFactory controllerFactory;

            // The lookup uses the exact runtime type, so a parameter of a derived type does not
            // match a factory registered for its base type.
            if (!factoryDictionary.TryGetValue(parameter.GetType(), out controllerFactory))
            {
                return null;
            }

            return controllerFactory.BuildParameterController(parameter, functionId);
        }
    }
}
