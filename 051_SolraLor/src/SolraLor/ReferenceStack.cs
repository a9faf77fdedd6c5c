/*
 * Abstract IProvidesParameterControl base that reports no controllers or monitors for any slave
 * index.
 */
using System.Collections.Generic;
using System.Linq;
using Utils;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal abstract class ReferenceStack : IProvidesParameterControl
    {
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        /// <summary>
        /// Builds a new empty dictionary on each read, so a caller that changes it does not affect
        /// later reads.
        /// </summary>
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors { get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); } }
    }
}
