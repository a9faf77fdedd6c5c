using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
	/// <summary>
	/// Base implementation of <see cref="IProvidesParameterControl"/> that
	/// provides no controllers or monitors.
	/// </summary>
	internal abstract class SolutionServiceRegistryTree : IProvidesParameterControl
	{
		/// <summary>
		/// Updates the parameter family at the specified index.
		/// </summary>
		/// <param name="index">The index of the parameter family.</param>
		/// <param name="family">The new parameter family.</param>
		public abstract void UpdateParameterFamily(Int32 index, Families family);

		/// <summary>
        /// Gets one or more <see cref="IMapsToParameter"/> objects that map to
        /// controls suitable for controlling parameters of this <see cref="SolutionServiceRegistryTree"/> object.
        /// </summary>
        /// <param name="slaveIndex">The slave index to get traits for.</param>
        /// <returns>
        /// An empty sequence.
        /// </returns>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(Int32 slaveIndex)
        {
            // Empty for any slave index, including negative ones.
            return Enumerable.Empty<IMapsToParameter>();
        }

		/// <summary>
		/// Gets a dictionary mapping slave indexes to one or more <see cref="IMapsToParameter"/> objects that map to
		/// controls suitable for controlling parameters of this <see cref="SolutionServiceRegistryTree"/> object.
		/// </summary>
		public Dictionary<Int32, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
		{
			// A new empty dictionary on each read, so changes made by a caller are never kept.
			get { return new Dictionary<Int32, IEnumerable<IMapsToParameter>>(); }
		}
	}
}
