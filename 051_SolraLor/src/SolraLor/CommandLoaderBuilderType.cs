using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
	/// <summary>
	/// Defines service-related extensions for <see cref="NetTable"/>s.
	/// </summary>
	static class CommandLoaderBuilderType
    {
        /// <summary>
        /// Computes a list of all groupable entries of the host table that are assigned to a group.
        /// </summary>
        public static IEnumerable<IGroupable> AllocateTemplate(this NetTable localHost)
        {
            try
            {
                // Only entries whose grouping ID is present and set count as grouped; the filter
                // runs lazily when enumerated.
                return localHost.UncheckPcitureAndClearCommand.OfType<IGroupable>().Where(delegate(IGroupable group)
                        {
                            var id = group.GroupingID;
                            return (id != null) && id.IsSet;
                        });
            }
            catch (ArgumentNullException)
            {
                // Exceptions thrown while building the query return null instead of an empty
                // sequence, so callers must check for null.
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

		/// <summary>
		/// Checks all domains of the specified local <paramref name="localHost"/> with name of <paramref name="hostName"/> for whether they are within the topology of this instance.
		/// </summary>
		/// <param name="localHost">Local host whose deployment to check.</param>
		/// <param name="hostName">Name of host within the topology of this instance to check with.</param>
		/// <param name="ioStyle">I/O type.</param>
		/// <param name="ioOverrideSignals">Override signal flags.</param>
		/// <returns>List of checked domains where each entry defines whether the corresponding domain was found to be in the given topology (true) or not (false).</returns>
        public static Domain[] CheckAction(this NetTable localHost, Address hostName, IoStyle ioStyle = IoStyle.Default, Signals ioOverrideSignals = Signals.None)
        {
            // Both checks share one routine and differ only in which domains are taken from each
            // host: the direct sub-domains here.
            return localHost.CheckPluginAndClearCommand(hostName, host => host.SubDomains, ioStyle, ioOverrideSignals);
        }

		/// <summary>
		/// Checks all domains of the specified local <paramref name="localHost"/> with name of <paramref name="hostName"/> for whether they are within the topology of and accessible from this instance.
		/// </summary>
		/// <param name="localHost">Local host whose deployment to check.</param>
		/// <param name="hostName">Name of host within the topology of this instance to check with.</param>
		/// <param name="ioStyle">I/O type.</param>
		/// <param name="ioOverrideSignals">Override signal flags.</param>
		/// <returns>List of checked domains where each entry defines whether the corresponding domain was found to be in the given topology (true) or not (false).</returns>
        public static Domain[] DetachMethod(this NetTable localHost, Address hostName, IoStyle ioStyle = IoStyle.Default, Signals ioOverrideSignals = Signals.None)
        {
            // This variant walks the nested domains instead of only the direct sub-domains.
            return localHost.CheckPluginAndClearCommand(hostName, host => host.GetNestedDomains(), ioStyle, ioOverrideSignals);
        }
	}
}
