/*
 * Manages subhosts under the manager's own host, along with small query helpers over a NetTable.
 * IconContextServerLayout lists existing subhosts, builds their addresses from the current host
 * id, and can create and register a missing subhost on request. EditorServiceServerLayout adds
 * NetTable extensions: one filters groupable items, and two look up domains by address with either
 * direct or nested sub-domains. ToolboxCollectionServerLayout is a shared holder for one NetTable
 * and a lock object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;
using Utils;
using sslio = PRIRORA.SolraLor;

namespace SolraLor
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class IconContextServerLayout : ToolboxTableServerLayout
    {
        private readonly DialogInfoServerLayout _netManager;

        [ImportingConstructor]
        private IconContextServerLayout([Import] DialogInfoServerLayout netManager)
        {
            _netManager = netManager;
        }

        /// <summary>
        /// Gets all subhosts.
        /// </summary>
        public SubHost[] BatchBuildIcon
        {
            get
            {
                // Cast throws InvalidCastException if any sub-domain is not a SubHost.
                return DomainsManager.GetSubDomains(_netManager.CheckMenuItem)
                                     .Cast<SubHost>()
                                     .ToArray();
            }
        }

        public sslio.Address ChangeGroup(sslio.HostID subID)
        {
            // Combines the manager's host id with the given sub-id. ProcessTextFile reads the
            // subhost index back from this same address.
            return new sslio.Address(_netManager.CheckMenuItem.HostID,
                                     subID.Value);
        }

        /// <summary>
        /// If subhost exists at given index already, return it.
        /// Otherwise, if synchronization is requested, synchronizes subhost;
        /// if not, returns null.
        /// </summary>
        /// <param name="subID">Index of subhost to find or synchronize.</param>
        /// <param name="synchronize">Whether to synchronize the subhost if it does not exist.</param>
        /// <returns>Subhost with given index.</returns>
        public SubHost QuoteAddin(sslio.HostID subID, bool synchronize = false)
        {
            sslio.Address ioSubAddress = ChangeGroup(subID);

            var subHost = DomainsManager.GetDomain(ioSubAddress) as SubHost;
            if (subHost != null) return subHost;

            // The lookup failed and creation was not requested, so the result is null.
            if (!synchronize) return null;

            return ProcessTextFile(subID);
        }

        private SubHost ProcessTextFile(sslio.HostID subID)
        {
            ushort index = ChangeGroup(subID).SubHost;
            string name = subID.ToString();
            var newSubHost = new SubHost(_netManager.NavigateDialog, index, name);

            // Registration failure throws rather than returning an unregistered subhost.
            if (!DomainsManager.DisconnectEditor(newSubHost))
                throw new InvalidOperationException();

            return newSubHost;
        }
    }

    internal static class EditorServiceServerLayout
    {
        public static IEnumerable<IGroupable> DeployIcon(this sslio.NetTable obj)
        {
            try
            {
                // The query is deferred, so only exceptions raised while building it are caught,
                // such as obj or DeployProcess being null. Callers then get null instead of a
                // sequence and must check for it.
                return obj.DeployProcess.OfType<IGroupable>()
                          .Where(onlyGroupableWithSet);
            }
            catch (ArgumentNullException)
            {
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        public static Domain[] PrintStub(this sslio.NetTable obj
                                 , sslio.Address address
                                 , PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle dataDirection = 0
                                 , sslio.Signals signals = sslio.Signals.None)
        {
            // Domain lookup that follows only direct SubDomains. DisconnectAspect differs only by
            // using GetNestedDomains.
            return obj.JoinDatabase(address
                                  , g => g.SubDomains
                                  , dataDirection
                                  , signals);
        }

        public static Domain[] DisconnectAspect(this sslio.NetTable obj
                                 , sslio.Address address
                                 , PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle dataDirection = 0
                                 , sslio.Signals signals = sslio.Signals.None)
        {
            return obj.JoinDatabase(address
                                  , g => g.GetNestedDomains()
                                  , dataDirection
                                  , signals);
        }

        private static bool onlyGroupableWithSet(IGroupable x)
        {
            var groupingId = x.GroupingID;
            // Keeps an item only when its GroupingID exists and IsSet is true.
            return groupingId != null && groupingId.IsSet;
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ToolboxCollectionServerLayout
    {
        /// <summary>
        /// One NetTable per shared instance. This class never takes _netTableLock itself, so any
        /// locking around the table is up to its users.
        /// </summary>
        private readonly sslio.NetTable _netTable = new sslio.NetTable();

        private readonly object _netTableLock = new object();

        public sslio.NetTable SearchPartition => _netTable;

        public object DeployIcon => _netTableLock;
    }
}
