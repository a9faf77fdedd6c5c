using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Base for parameter control providers that offer no controllers or monitors.
    /// </summary>
    internal abstract class MethodSite : IProvidesParameterControl
    {
        /// <summary>
        /// A new empty dictionary is built on each read, so adding entries to it does not persist.
        /// </summary>
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); }
        }

        /// <summary>
        /// Returns an empty sequence for any slave index, including negative ones, never null.
        /// </summary>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }
    }
}
