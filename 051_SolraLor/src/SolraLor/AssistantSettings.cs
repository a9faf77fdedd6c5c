/*
 * Gives subclasses an IProvidesParameterControl base with no controllers or monitors; only
 * UpdateParameterFamily is left to implement.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
	internal abstract class AssistantSettings : IProvidesParameterControl
	{
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            // Each read builds a new empty dictionary, so additions made by callers are not kept.
            get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); }
        }
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

		public abstract void UpdateParameterFamily(int index, Families family);                              
	}
}
