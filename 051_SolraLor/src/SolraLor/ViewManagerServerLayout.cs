/*
 * Parameter-control provider with nothing to provide. Every slave index yields an empty sequence,
 * and AllControllersAndMonitors returns a new empty dictionary on each read.
 */
using System.Collections.Generic;
using System.Linq;
using sslio = PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal abstract class ViewManagerServerLayout : sslio.IProvidesParameterControl
    {
        #region Methods
        public IEnumerable<sslio.IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<sslio.IMapsToParameter>();
        }

        public Dictionary<int, IEnumerable<sslio.IMapsToParameter>> AllControllersAndMonitors => new Dictionary<int, IEnumerable<sslio.IMapsToParameter>>();
        #endregion
    }
}
