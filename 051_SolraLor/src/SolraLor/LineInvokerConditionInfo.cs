using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Convenience base class
    /// </summary>
    internal abstract class LineInvokerConditionInfo :
        IProvidesParameterControl
    {
        /// <summary>
        /// Derived classes supply only UpdateParameterFamily; the rest of the interface reports no
        /// controllers or monitors.
        /// </summary>
        protected LineInvokerConditionInfo()
        {
        }

        #region Implementation of IProvidesParameterControl

        /// <summary>Gets the controllers and monitors of this IProvidesParameterControl</summary>
        /// <param name="slaveIndex">'Ignored'</param>
        /// <returns>An empty IMapsToParameter collection</returns>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        /// <summary>Gets an empty collection of controllers and monitors</summary>
        public Dictionary<Int32, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            // A new empty dictionary is returned on each access, so anything a caller adds is
            // never seen again.
            get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); }
        }

        /// <summary>
        /// Updates the family for all controllers and monitors mapped to the parameter specified by index
        /// </summary>
        /// <param name="index">Index of the parameter of interest</param>
        /// <param name="family">Family to set for mapped tags</param>
        public abstract void UpdateParameterFamily(Int32 index, Families family);

        #endregion
    }
}
