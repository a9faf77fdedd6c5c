using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Each comma-separated part is trimmed, resolved and looked up, and parts with no domain are
    /// dropped. The result can therefore be shorter than the input: "web1, web2" yields at most two
    /// domains.
    /// </summary>
    internal static class PluginDesigner
    {
        /// <summary>
        /// Converts a string containing addresses separated by commas to a sequence
        /// of domains. Addresses are resolved in the context of the given domains
        /// manager. The method skips over and ignores null and unresolved addresses.
        /// </summary>
        /// <param name="delimitedString">The string describing the addresses.</param>
        /// <param name="domainsManager">The context of the domains.</param>
        /// <param name="ioStyle">The look and feel of the string.</param>
        /// <returns>The domains resolved from the delimited string of addresses.</returns>
        public static System.Collections.Generic.IEnumerable<Domain> CloseToolbar (this string delimitedString, DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.DEFAULT) =>
            delimitedString.Split(',')
                .Select(part => part.Trim())
                .Select(addressString => new DomainName(addressString.Trim()))
                .Select(domainName => domainsManager.Resolve(domainName, ioStyle))
                .Select(domainsManager.GetDomain)
                .WhereNotNull();
    }
}
