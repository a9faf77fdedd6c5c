using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// A base class to simplify writing logical device manager classes.
    /// </summary>
    internal abstract class BaseLogicalDevicesManager : IProvidesParameterControl
    {
        #region Setup/Takedown
        /// <summary>
        /// Initializes this device manager.
        /// </summary>
        protected BaseLogicalDevicesManager()
        {
        }
        #endregion

        #region Implementation of IProvidesParameterControl

        /// <summary>
        /// Returns all <see cref="IMapsToParameter"/>-derived controller and monitor objects, regardless of slot, per is
        /// intended use.  On this end, it returns an empty set.
        /// </summary>
        /// <param name="slaveIndex">Ignored.  Only here to meet interface contract.</param>
        /// <returns>Always returns an empty set.</returns>
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex) => Enumerable.Empty<IMapsToParameter>();

        /// <summary>
        /// Returns all <see cref="IMapsToParameter"/> controllers and monitors, organized by collection of slave index and
        /// those <see cref="IMapsToParameter"/> objects responsible for that logical device instance slave index.  Given
        /// this logical device manager is auto-configured, we return an empty set here.
        /// </summary>
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors => new Dictionary<int, IEnumerable<IMapsToParameter>>();
        #endregion

        #region Implements ILogicalDevicesManager
        /// <summary>
        /// Called when the effective firmware info of a logical device or processor-expansion module changes.
        /// </summary>
        /// <param name="index">The associated logical device index.</param>
        /// <param name="family">The associated logical device family.</param>
        public abstract void UpdateParameterFamily(int index, Families family);
        #endregion

        #region PrivateData
        #endregion
    }
}
