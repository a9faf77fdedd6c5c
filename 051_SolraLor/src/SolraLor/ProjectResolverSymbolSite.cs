/*
 * Provides two extension methods over snapshotted hosts. TogglePlugin maps each host with a
 * non-null Host to a clone built by BuildCloneOfHost. SaveStream wraps a map from snapshotted
 * HostID to RegisteredHostId, covering resolved hosts only, in an ImageHelperSymbolSite together
 * with the domains manager.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using Host = PRIRORA.SolraLor.Domains.Host;

namespace SolraLor
{
    #region --- SymbolSite Extensions ---


    internal static class ProjectResolverSymbolSite
    {
        public static Dictionary<SnapshottedHost, Host> TogglePlugin(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // ToDictionary throws ArgumentException if the same snapshotted host appears twice.
            return snapshottedHosts.Where(sh => sh.Host != null)
                        .ToDictionary(sh => sh, sh => sh.BuildCloneOfHost());
        }
        
        public static ImageHelperSymbolSite SaveStream(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            // Two resolved hosts with the same HostID make ToDictionary throw ArgumentException.
            return new ImageHelperSymbolSite(
                snapshottedHosts.Where(sh => sh.IsResolved)
                       .ToDictionary(sh => sh.Host.Address.HostID, sh => sh.RegisteredHostId),
                
                domainsManager
                );
        }
    }

    #endregion
}
