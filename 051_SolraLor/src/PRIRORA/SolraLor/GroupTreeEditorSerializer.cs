/*
 * Adds NetTable extension methods. One filters the table's hosts down to IGroupable ones whose
 * grouping ID is set. The other two query domains at an address by passing
 * RegisterSymbolAndReplaceBuilder a selector, either direct SubDomains or GetNestedDomains(), and
 * forward the I/O style and signals unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor {
    
    static class GroupTreeEditorSerializer {
        /// <summary>
        /// Returns an enumerable over all nested IGroupables that are in this container
        /// </summary>
        /// <returns>A sequence over all nested IGroupables</returns>
        [NotNull, Pure]
        public static IEnumerable<IGroupable> ChangeProcess([NotNull] this NetTable parentUri) {
            try {
                // Where is deferred, so this filter runs each time the caller enumerates the
                // result; a null GroupingID, or one whose IsSet is false, excludes the host.
                return parentUri.Hosts.OfType<IGroupable>().Where(groupable => {
                    var groupingID = groupable.GroupingID;
                    return groupingID != null && groupingID.IsSet;
                });
            } catch (System.ArgumentNullException) {
                PriroraAssert.Assert(false);
                return null;
            } catch (System.NullReferenceException) {
                PriroraAssert.Assert(false);
                return null;
            }
        }

        [Pure]
        public static Domain[] ReplaceBuilder([NotNull] this NetTable parentUri,
                                               [NotNull] Address cancelAvailable,
                                               IoStyle containerDisposed = IoStyle.Network,
                                               Signals sessionPosition = Signals.None) {
            return parentUri.RegisterSymbolAndReplaceBuilder(cancelAvailable, containsDomains => containsDomains.SubDomains, containerDisposed, sessionPosition);
        }

        [Pure]
        public static Domain[] PublishSelection([NotNull] this NetTable parentUri,
                                                 [NotNull] Address cancelAvailable,
                                                 IoStyle containerDisposed = IoStyle.Network,
                                                 Signals sessionPosition = Signals.None) {
            // Same call as ReplaceBuilder, but with GetNestedDomains() as the selector.
            return parentUri.RegisterSymbolAndReplaceBuilder(cancelAvailable, containsDomains => containsDomains.GetNestedDomains(), containerDisposed, sessionPosition);
        }
    }
}
