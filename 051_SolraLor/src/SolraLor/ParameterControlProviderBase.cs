/*
 * Supplies an empty set of controllers and monitors for any slave index, and leaves only
 * UpdateParameterFamily to subclasses.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib.Collections;

namespace SolraLor {
    internal abstract class ParameterControlProviderBase : IProvidesParameterControl {
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors( int slaveIndex ) {
            return Enumerable.Empty<IMapsToParameter>();
        }

        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors {
            get {
                // Returns a new, empty dictionary on every read, so entries added by a caller are
                // not kept.
                return new Dictionary<int, IEnumerable<IMapsToParameter>>();
            }
        }

        public abstract void UpdateParameterFamily( int index, Families family );
    }
}
