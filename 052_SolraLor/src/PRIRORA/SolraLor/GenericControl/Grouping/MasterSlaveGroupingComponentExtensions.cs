using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor.GenericControl.Grouping
{
    /// <summary>
    /// Provides convenience methods for getting masters and slaves of a <see cref="IMasterSlaveGroupingComponent"/>
    /// </summary>
    public static class MasterSlaveGroupingComponentExtensions
    {
        /// <summary>
        /// Gets the master or masters of a <see cref="IMasterSlaveGroupingComponent" />.
        /// </summary>
        /// <typeparam name="T"><see cref="IMasterSlaveGroupingComponent"/> subtype of grouping-related component</typeparam>
        /// <param name="component">Component whose master or masters to get</param>
        /// <returns>Masters of the component</returns>
        public static IEnumerable<T> GetMasters<T>(this T component)
            where T : IMasterSlaveGroupingComponent
        {
            var provider = component.MasterSlaveGroupingProvider;
            // A component with no grouping provider has no masters, so an empty sequence comes
            // back instead of null.
            return provider == null
               ? Enumerable.Empty<T>()
               : provider.GetMasters<T>();
        }

        /// <summary>
        /// Gets the slaves of a <see cref="IMasterSlaveGroupingComponent" />.
        /// </summary>
        /// <typeparam name="T"><see cref="IMasterSlaveGroupingComponent"/> subtype of grouping-related component</typeparam>
        /// <param name="component">Component whose slaves to get</param>
        /// <returns>Slaves of the component</returns>
        public static IEnumerable<T> GetSlaves<T>(this T component) 
            where T : IMasterSlaveGroupingComponent
        {
            var provider = component.MasterSlaveGroupingProvider;
            // As with masters, a missing provider yields an empty sequence of slaves.
            return provider == null
               ? Enumerable.Empty<T>()
               : provider.GetSlaves<T>();
        }
    }
}
