using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Extension methods for <see cref="NetTable"/>.
    /// </summary>
    static class DiskContext
    {
        /// <summary>
        /// Gets the groupable hosts whose grouping ID is set.
        /// </summary>
        public static IEnumerable<IGroupable> GetGroupedHosts(this NetTable sourceCaptions)
        {
            // The query is deferred, so these handlers only cover reading Hosts and building the
            // query, not exceptions raised later while it is enumerated.
            try
            {
                return sourceCaptions.Hosts.OfType<IGroupable>()
										   .Where(groupable => groupable.GroupingID != null && groupable.GroupingID.IsSet);
            }
            catch (System.ArgumentNullException)
            {
                // After the assertion, null is returned, so callers must handle a null sequence as
                // well as an empty one.
                PriroraAssert.Assert(false);
                return null;
            }
            catch (System.NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
        }
        
		/// <summary>
		/// Gets the domains reached from the specified starting domain,
		/// following the sub-domains of each domain.
		/// </summary>
		/// <returns>The domains found</returns>
		[SuppressMessage(
			"Microsoft.Design",
			"CA1062:Validate arguments of public methods",
			MessageId = "0",
			Justification = "Spurious warning - cannot be null because extension method")]
		public static Domain[] SelectSubDomains(this NetTable sourceCaptions,
										Address startingDomainAddress,
										RoutingAssignerArgs.IoStyle options = default(RoutingAssignerArgs.IoStyle),
										Signals settings = Signals.None)
		{
			// The selector tells DetachVector which links to follow from the starting domain;
			// options and settings are passed through unchanged.
			return sourceCaptions.DetachVector(
				startingDomainAddress,
				domain => domain.SubDomains,
				options,
				settings);
		}
		
		/// <summary>
		/// Gets the domains reached from the specified starting domain,
		/// following the nested domains of each domain.
		/// </summary>
		/// <returns>The domains found</returns>
		[SuppressMessage(
			"Microsoft.Design",
			"CA1062:Validate arguments of public methods",
			MessageId = "0",
			Justification = "Spurious warning - cannot be null because extension method")]
		public static Domain[] SelectNestedDomains(this NetTable sourceCaptions,
										 Address startingDomainAddress,
										 RoutingAssignerArgs.IoStyle options = default(RoutingAssignerArgs.IoStyle),
										 Signals settings = Signals.None)
		{
			// Same walk as SelectSubDomains, but it follows GetNestedDomains instead of the
			// SubDomains property.
			return sourceCaptions.DetachVector(
				startingDomainAddress,
				domain => domain.GetNestedDomains(),
				options,
				settings);
		}
    }
}
