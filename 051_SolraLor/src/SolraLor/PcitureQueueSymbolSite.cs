/*
 * Base for parameter control providers that expose no controllers or monitors; subclasses only
 * implement UpdateParameterFamily.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal abstract class PcitureQueueSymbolSite : IProvidesParameterControl
    {
        public abstract void UpdateParameterFamily(int index, Families family);

        #region Implementation of IProvidesParameterControl

        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            get
            {
                // Each read builds a new empty dictionary, so a caller's changes to it are not
                // kept.
                return new Dictionary<int, IEnumerable<IMapsToParameter>>();
            }
        }

        #endregion
    }
}
