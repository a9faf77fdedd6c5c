/*
 * Extension methods on NetTable that fetch domains and groupable hosts. The two domain methods
 * differ only in the selector they pass to ToggleResource. One passes each domain's SubDomains and
 * the other its GetNestedDomains() result, with the IoStyle and Signals arguments passed through
 * and defaulting to None. CloseToolbar returns the table's hosts that implement IGroupable and
 * whose GroupingID is non-null and set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
namespace PRIRORA.SolraLor {
    internal static class Activity {
        public static PRIRORA.SolraLor.Domains.Domain[] ProcessContext(this PRIRORA.SolraLor.NetTable currentKeywords, PRIRORA.SolraLor.Address activeUserData, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle categoryInstance = RoutingAssignerArgs.IoStyle.None, PRIRORA.SolraLor.Signals currentSyncObject = Signals.None) {
            return currentKeywords.ToggleResource(activeUserData, domain => domain.SubDomains, categoryInstance, currentSyncObject);
        }
        public static PRIRORA.SolraLor.Domains.Domain[] ReplaceMemory(this PRIRORA.SolraLor.NetTable currentKeywords, PRIRORA.SolraLor.Address activeUserData, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle categoryInstance = RoutingAssignerArgs.IoStyle.None, PRIRORA.SolraLor.Signals currentSyncObject = Signals.None) {
            return currentKeywords.ToggleResource(activeUserData, domain => domain.GetNestedDomains(), categoryInstance, currentSyncObject);
        }
        public static IEnumerable<IGroupable> CloseToolbar(this PRIRORA.SolraLor.NetTable currentKeywords) {
            try {
                return currentKeywords.Hosts.OfType<IGroupable>().Where(host => {
                    var groupingId = host.GroupingID;
                    return groupingId != null && groupingId.IsSet;
                });
            } catch(ArgumentNullException) {
                // A null Hosts sequence makes OfType throw ArgumentNullException, and a null table
                // gives NullReferenceException; either case fails the assertion and returns null
                // instead of a sequence.
                PriroraAssert.Assert(false);
                return null;
            } catch(NullReferenceException) {
                PriroraAssert.Assert(false);
                return null;
            }
        }
    }
}
