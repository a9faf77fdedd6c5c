using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
	/// <summary>
	/// Abstract base class for implementing device property pages to serve as custom parameter UI providers.
	/// </summary>
	internal abstract class ParameterControlProviderBase: IProvidesParameterControl
	{
		/// <summary>
		/// Updates the parameter family at the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="family"></param>
		public abstract void UpdateParameterFamily(int index, PRIRORA.SolraLor.Parameters.Families family);

		protected ParameterControlProviderBase()
		{
		}

		/// <summary>
		/// Default implementation returns an empty sequence.
		/// </summary>
		public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
		{
			return Enumerable.Empty<IMapsToParameter>();
		}

		/// <summary>
		/// Default implementation returns empty instances.
		/// </summary>
		public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors => new Dictionary<int, IEnumerable<IMapsToParameter>>();
	}
}
