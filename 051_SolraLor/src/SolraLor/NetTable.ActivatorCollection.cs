using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Provides convenience methods on top of <see cref="NetTable" />.
	/// </summary>
	static class ActivatorCollection
	{
		/// <summary>
		///     Returns those components in the table that have non-null, set grouping IDs.
		/// </summary>
		public static IEnumerable<IGroupable> SplitToolbox(this NetTable table)
		{
            // The filter runs lazily, so exceptions from Hosts or a host's GroupingID can surface
            // during enumeration, outside these catch blocks; only failures while building the
            // query are caught here.
            try
            {
                return table.Hosts.OfType<IGroupable>().Where(static (IGroupable groupable) =>
                {
                    // A grouping ID counts only when it exists and reports IsSet; hosts that are
                    // not IGroupable are dropped by OfType first.
                    var groupingId = groupable.GroupingID;
                    return groupingId != null && groupingId.IsSet;
                });
            }
            catch (ArgumentNullException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
            catch (NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
		}

	    /// <summary>
	    /// <para>Clones the direct sub-domains of the container at the specified location.</para>
	    /// </summary>
	    public static Domain[] SplitClient(this NetTable table, Address address, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.ElementPlacement, Signals signals = Signals.None)
	    {
            // Only the container's direct SubDomains are cloned; ioStyle and signals pass through
            // to CloneVector unchanged.
            return table.CloneVector(address, static (IContainsDomains container) => container.SubDomains, ioStyle, signals);
        }

	    /// <summary> 
	    /// <para>Clones all nested domains of the container at the specified location.</para>
	    /// </summary>
	    public static Domain[] UncheckGroup(this NetTable table, Address address, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.ElementPlacement, Signals signals = Signals.None)
	    {
            // Same as SplitClient, but GetNestedDomains reaches domains at every depth, not just
            // the first level.
            return table.CloneVector(address, static (IContainsDomains container) => container.GetNestedDomains(), ioStyle, signals);
	    }
	}
}
