using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Provides a base class for parameter control providers that expose no controllers or monitors.
    /// </summary>
    internal abstract class ParameterControlProviderBase : IProvidesParameterControl
    {
        /// <summary>
        /// The slave index is ignored; the result is always empty.
        /// </summary>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            // A new empty dictionary is returned on each read, so entries added to it are lost.
            get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); }
        }

        public abstract void UpdateParameterFamily(int index, Families family);
    }
}
