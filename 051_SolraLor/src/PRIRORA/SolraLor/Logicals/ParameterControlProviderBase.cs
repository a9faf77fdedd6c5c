/*
 * Supplies no controllers or monitors: the per-index query returns an empty sequence and the full
 * map is a new empty dictionary on each read, leaving only UpdateParameterFamily for subclasses to
 * implement.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.SolraLor.Logicals
{
    internal abstract class ParameterControlProviderBase : IProvidesParameterControl
    {
        protected ParameterControlProviderBase() { }

        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); }
        }

        public abstract void UpdateParameterFamily(int index, Families family);
    }
}
