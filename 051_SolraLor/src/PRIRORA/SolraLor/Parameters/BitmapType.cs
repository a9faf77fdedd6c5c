/*
 * An abstract parameter-control provider that exposes no controllers or monitors: every index
 * gives an empty sequence and the full map is empty, so subclasses only supply
 * UpdateParameterFamily.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Parameters
{
    abstract class BitmapType : IProvidesParameterControl
    {
        public IEnumerable<IMapsToParameter>
        GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            // A new empty dictionary is built on each read, so a caller that fills it does not
            // change what later reads return.
            get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); }
        }

        public abstract void UpdateParameterFamily(int index, Families family);
    }
}
