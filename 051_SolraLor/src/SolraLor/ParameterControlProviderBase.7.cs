/*
 * Base for parameter control providers that expose no controllers or monitors. Both queries return
 * empty results, and subclasses only need to implement UpdateParameterFamily.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    #pragma warning disable 659
    #pragma warning disable 661

    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal abstract class ParameterControlProviderBase : IProvidesParameterControl
    {
        public abstract void UpdateParameterFamily(int index, Families family);

        protected ParameterControlProviderBase()
        {
        }

        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            // slaveIndex is ignored, so every index gives an empty sequence.
            return Enumerable.Empty<IMapsToParameter>();
        }

        /// <summary>
        /// A new empty dictionary is built on each read, so entries a caller adds are not kept.
        /// </summary>
        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors => new Dictionary<int, IEnumerable<IMapsToParameter>>();
    }
}
