/*
 * Extension methods on NetTable: one lists hosts with a set grouping id, the other two forward
 * domain searches to CleanAssistantAndFindStore with different child selectors.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Groups;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    internal static class PcitureListActivityQueue
    {
        public static IEnumerable<IGroupable> PublishDeployment(this NetTable queryHeader)
        {
            try
            {
                // The filter is lazy: hosts are tested only when the result is enumerated, after
                // this method returns, keeping IGroupable hosts whose GroupingID is non-null and
                // set.
                return queryHeader.Hosts.OfType<IGroupable>().Where(target =>
                                                                 {
                                                                     GroupingID id = target.GroupingID;
                                                                     return id != (GroupingID)null && id.IsSet;
                                                                 });
            }
            catch (ArgumentNullException)
            {
                // Reached if the table or its host list is null while the query is built; callers
                // then get null, not an empty sequence.
                PriroraAssert.Assert(false);
                return null;
            }
            catch (NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
        }

        public static Domain[] FindStore(this NetTable queryHeader, Address currentKeywords, RoutingAssignerArgs.IoStyle firstUserData = default(RoutingAssignerArgs.IoStyle), Signals timerMap = Signals.None)
        {
            // Children are taken from each domain's SubDomains; style and signals default to the
            // default IoStyle and Signals.None.
            return queryHeader.CleanAssistantAndFindStore(currentKeywords, target => target.SubDomains, firstUserData, timerMap);
        }

        public static Domain[] BuildAssistant(this NetTable queryHeader, Address currentKeywords, RoutingAssignerArgs.IoStyle firstUserData = default(RoutingAssignerArgs.IoStyle), Signals timerMap = Signals.None)
        {
            // Same call as FindStore, but children come from GetNestedDomains().
            return queryHeader.CleanAssistantAndFindStore(currentKeywords, target => target.GetNestedDomains(), firstUserData, timerMap);
        }
    }
}
