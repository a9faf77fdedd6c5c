using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Provides an interface for a device for accessing its array of controllers and monitors in a physical sense rather
    /// than in a parametric sense.
    /// </summary>
    internal abstract class ParameterControlProviderBase : IProvidesParameterControl
    {
        /// <summary>
        /// Updates the parameter family of the controller/monitor at the given index
        /// </summary>
        /// <param name="index">The controller index in question</param>
        /// <param name="family">The new parameter family for the controller to adopt</param>
        public abstract void UpdateParameterFamily(int index, Families family);

        protected ParameterControlProviderBase() { }

        /// <summary>
        /// Returns an empty sequence for any slaveIndex.
        /// </summary>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        /// <summary>
        /// A new empty dictionary is built on every read, so entries added to it are not kept.
        /// </summary>
        public Dictionary<Int32, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            get { return new Dictionary<Int32, IEnumerable<IMapsToParameter>>(); }
        }
    }
}
