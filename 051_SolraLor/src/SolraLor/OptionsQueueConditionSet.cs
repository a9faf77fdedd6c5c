using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Provides a base implementation for parameter control providers that supply no controllers or monitors.
    /// </summary>
    internal abstract class OptionsQueueConditionSet : IProvidesParameterControl
    {
        /// <summary>
        /// The base always reports no controllers or monitors. Only the parameter family update is
        /// left to subclasses.
        /// </summary>
        protected OptionsQueueConditionSet()
        {
        }

        /// <summary>
        /// Gets the parameter controllers and monitors for the specified slave index.
        /// </summary>
        /// <param name="slaveIndex">The index of the slave.</param>
        /// <returns>The collection of coupled controllers and monitors.</returns>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex) => Enumerable.Empty<IMapsToParameter>();

        /// <summary>
        /// Gets all parameter controllers and monitors for the parameter, mapped by index.
        /// </summary>
        /// <returns>The collection of coupled controllers and monitors against index.</returns>
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors => new Dictionary<int, IEnumerable<IMapsToParameter>>();

        /// <summary>
        /// Updates the parameter family for the specified index.
        /// </summary>
        public abstract void UpdateParameterFamily(int index, Families family);
    }
}
