/*
 * Base for parameter control providers that leaves only UpdateParameterFamily to subclasses and
 * reports no controllers or monitors.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    abstract class SymbolAttribute : IProvidesParameterControl
    {
        public abstract void UpdateParameterFamily(int index, Families family);

        /// <returns><see cref="Enumerable.Empty{TResult}"/></returns>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        /// <returns>Empty <see cref="Dictionary{TKey,TValue}"/></returns>
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            // A new empty dictionary is built on each read, so a caller that changes it changes no
            // shared state.
            get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); }
        }
    }
}
