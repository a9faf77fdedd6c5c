using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Parameters;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable UnusedParameter.Local

#nullable enable

namespace SolraLor
{
    // ReSharper disable once InconsistentNaming
    internal abstract class ParameterControlProviderBase : IProvidesParameterControl
    {
        #region Construction


        // ReSharper disable once InconsistentNaming
        protected ParameterControlProviderBase() { }

        #endregion
        #region IProvidesParameterControl Members

        /// <summary>
        /// A new empty dictionary is returned on every read, so entries added to it are never kept.
        /// </summary>
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors =>
            new Dictionary<int, IEnumerable<IMapsToParameter>>();

        /// <summary>
        /// No slave index has any controllers or monitors here; every index gets an empty sequence.
        /// </summary>
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex) =>
            Enumerable.Empty<IMapsToParameter>();

        public abstract void UpdateParameterFamily(int index, Families family);

        #endregion
    }
}
