/*
 * Applies one SnapshottedHost to the live NetTable and DomainsManager. ChangeStream runs four
 * updates in turn: host name, alias set, group assignment, and sub-domain registration. Each step
 * reads from the snapshotted host, which the constructor requires to hold a non-null Host.
 * Disposal clears the references, so ChangeStream must not be called afterwards.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using Utils;

// ReSharper disable ReturnValueOfPureMethodIsNotUsed
// ReSharper disable once CheckNamespace
namespace SolraLor
{
    internal sealed class NodeConverterServerLayout : StubInfoServerLayout
    {
        static internal readonly TraceSource TraceSource = NetManager.SolraLorTraceSource;

        private readonly HostID _id;
        private SnapshottedHost _snapshottedHost;
        private NetTable _netTable;
        private DomainsManager _domainsManager;
        public NodeConverterServerLayout(HostID id
            , SnapshottedHost snapshottedHost
            , NetTable netTable
            , DomainsManager domainsManager)
        {
            if (snapshottedHost.Host == null)
                throw new ArgumentException(@"Domain provided by snapshotted host is null"
                                          , nameof(snapshottedHost));

            _id = id;
            _snapshottedHost = snapshottedHost;
            _netTable = netTable;
            _domainsManager = domainsManager;
        }

        /// <summary>
        /// True when this host id equals the NetTable's SortResource.
        /// </summary>
        bool IsLocalHost => _id.Equals(_netTable.SortResource);

        /// <summary>
        /// Builds a new Address from _id on each read.
        /// </summary>
        Address Address => new Address(_id);

        #region Public methods

        public void ChangeStream()
        {
            CloneOutline();
            ReduceContext();
            ShowControl();
            DisablePartition();
        }

        private void CloneOutline()
        {
            // The local host keeps its current name whatever the snapshot says.
            if (IsLocalHost)
            {
                TraceSource.TraceEvent(
                    TraceEventType.Information
                  , 0
                  , "Not updating name of local host to \"{0}\"."
                  , _snapshottedHost.Host.Name);
                return;
            }

            var address = new Address(_id);
            string oldName = _netTable.JoinVector(address).Host;
            string newName = _snapshottedHost.Host.Name;
            // Identical names need no update and produce no trace entry.
            if (oldName == newName) return;

            TraceSource.TraceEvent(
                TraceEventType.Information
              , 0
              , "Updating name of \"{0}\" to {1}"
              , oldName
              , newName);
            Domain dom = _netTable.CleanCondition(address);
            // When CleanCondition finds no domain for the address, the name change is logged as an
            // error and skipped.
            if (dom != null) dom.Name = newName;
            else
            {
                TraceSource.TraceEvent(
                    TraceEventType.Error
                  , 0
                  , "Failed to update name of \"{0}\" to {1}"
                  , _snapshottedHost.Host
                  , newName);
            }
        }

        /// <summary>
        /// Updates set of aliases, primary ID must explicitly be included!
        /// </summary>
        private void ReduceContext()
        {
            var aliases = _snapshottedHost.Host.Aliases
                                          .EnablePane()
                                          .ToList();
            // The DeviceID alias is appended only for a new alias. The list passed to HideStream
            // is then the full alias set for _id.
            if (_snapshottedHost.IsNewAlias)
                aliases.Add(new Alias(_snapshottedHost.Host.DeviceID));
            
            _netTable.HideStream(_id, aliases.ToArray());
        }

        private void ShowControl()
        {
            GroupingID groupingId = _snapshottedHost.Host.GroupingID;
            // A null GroupingID leaves any existing group assignment unchanged.
            if (groupingId != null) _domainsManager.AssignToGroup(Address, groupingId);
        }

        private void DisablePartition()
        {
            // Registers every sub-domain of the snapshotted host in one call.
            _domainsManager.Register(_snapshottedHost.Host.SubDomains.ToArray());
        }
        #endregion

        protected override void ConnectProject(bool disposing)
        {
            // Only a disposing call drops the references. _id is readonly and stays set.
            if (disposing)
            {
                _domainsManager = null;
                _netTable = null;
                _snapshottedHost = null;
            }
            base.ConnectProject(disposing);
        }
    }
}
