/*
 * Shared MEF export that bundles what DomainHelper needs: the network manager, the parameter
 * control profiler and every imported component factory.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// CreationPolicy.Shared gives one instance per container, and the imports below also demand
    /// shared instances.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class DeviceControlResources
    {
        private readonly IEnvironment activePath;
        private readonly IBuildsDeviceControlComponent[] messageSet;
        private readonly Profiler optionsPosition;

        [ImportingConstructor]
        public DeviceControlResources([Import(RequiredCreationPolicy = CreationPolicy.Shared)] IEnvironment deviceEnvironment
            , [Import(RequiredCreationPolicy = CreationPolicy.Shared)] Profiler parameterControlProfiler
            , [ImportMany] IEnumerable<IBuildsDeviceControlComponent> functionFactories
            )
        {
            activePath = deviceEnvironment;
            optionsPosition = parameterControlProfiler;
            // The factories are copied into an array once, at construction, and FunctionFactories
            // returns that array.
            messageSet = functionFactories.ToArray();
        }

        /// <summary>
        /// Looked up from the environment's services on each access rather than cached.
        /// </summary>
        public IManagesNetwork NetManager => activePath.Services.Get<NetManager>();

        public Profiler ParameterControlProfiler => optionsPosition;

        public IBuildsDeviceControlComponent[] FunctionFactories => messageSet;
    }
}
