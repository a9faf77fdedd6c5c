using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// <see cref="IProvidesParameterControl"/>-s inherit from this to provide standard functionality.
    /// </summary>
    internal abstract class BitmapInvoker : IProvidesParameterControl
    {
        #region Methods

        /// <summary>
        /// Derived classes must implement this; the base supplies no controllers or monitors.
        /// </summary>
        public abstract void UpdateParameterFamily(
            Int32 index, Families family);

        /// <summary>
        /// Gets the controllers and monitors registered for <paramref name="slaveIndex"/>.
        /// </summary>
        /// <param name="slaveIndex">Slave index.</param>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(
            int slaveIndex)
        {
            // Always empty, whatever the slave index.
            return Enumerable.Empty<IMapsToParameter>();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets all controllers and monitors.
        /// </summary>
        public Dictionary<int, IEnumerable<IMapsToParameter>>
            AllControllersAndMonitors
        {
            get
            {
                // A new empty dictionary on each read, so changes made by callers are never kept.
                return new Dictionary<int, IEnumerable<IMapsToParameter>>();
            }
        }

        #endregion
    }
}
