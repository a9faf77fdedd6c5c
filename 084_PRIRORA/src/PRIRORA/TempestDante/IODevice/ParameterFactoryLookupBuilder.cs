using System.ComponentModel.Composition;
using PRIRORA.IODevice.Control;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Supplies standard lookups for all standard parameters.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IServerBootstrapComponent))]
    public class ParameterFactoryLookupBuilder : ServerBootstrapComponent
    {
        /// <summary>
        /// Builds a set of lookups for all standard parameters.
        /// </summary>
        public ParameterFactoryLookupBuilder()
        {
            // Lookups are registered once, when composition creates this shared bootstrap part.
            ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups(new ParameterFactoryLookup[]
            {
                new FanDriver.FanParameterFactoryLookup(),
                new PsuDriver.PsuParameterFactoryLookup(),
                new TemperatureSensorDriver.TemperatureSensorParameterFactoryLookup()
            });
        }
    }
}
