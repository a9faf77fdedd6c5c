/*
 * Abstract parameter control in which subclasses implement only family updates; it reports no
 * controllers or monitors for any slave index.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
	abstract class ServerFactoryBuilderType: IProvidesParameterControl
	{
		#region IProvidesParameterControl Members

		public abstract void UpdateParameterFamily(int index, Families family);

		public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
		{
			return Enumerable.Empty<IMapsToParameter>();
		}

		public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
		{
			get
			{
				// A new empty dictionary is built on each read, so entries added to it are not
				// kept.
				return new Dictionary<int, IEnumerable<IMapsToParameter>>();
			}
		}

		#endregion
	}
}
