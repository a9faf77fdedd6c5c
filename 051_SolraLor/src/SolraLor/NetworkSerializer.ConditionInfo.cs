/*
 * Rewires aliasing among the domains of one NetTable in two passes, both run by
 * IncreaseReferenceAndDisconnectNetwork. The first pass resolves each domain's alias through the
 * PaneConditionInfo and records every resolved domain in a shared set. The second pass clears
 * aliasing on domains that are still marked as aliased but were not recorded. Dispose empties the
 * set and releases both references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Networking.Diagnostics;
using PRIRORA.SolraLor.NetTableSwitch.Configuration;
using PRIRORA.SolraLor.Sessions;
using PRIRORA.SolraLor.UserMessaging;
using PRIRORA.SolraLor.WindowManagement;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Composition;

namespace SolraLor
{
    internal sealed class NetworkSerializerConditionInfo : PRIRORA.UtilsLib.Composition.EphemeralObject
    {
        public NetworkSerializerConditionInfo(NetTable activeManager, PaneConditionInfo wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        private static void RemovePathAndDisconnectNetwork(Domain activeManager) {
            activeManager.UpdateAliasingConfiguration(new AliasingConfiguration(activeManager.Address, Domain.NoAlias, Domain.NoAlias));
        }
        public void IncreaseReferenceAndDisconnectNetwork() {
            foreach (var item in activeManager.ReplaceCommandAndDisconnectNetwork)
                SplitActionAndDisconnectNetwork(item);
            // Must run after the loop above, because its filter depends on the set that the loop
            // fills.
            ExitWindowAndDisconnectNetwork();
        }
        /// <summary>
        /// The parameter shadows the NetTable field of the same name. A domain without an alias is
        /// skipped, and if nothing resolves, its aliasing is reset. Otherwise the out flag decides
        /// whether the resolved domain is pointed back at this one or passed to
        /// RemoveFormAndDisconnectNetwork.
        /// </summary>
        private void SplitActionAndDisconnectNetwork(Domain activeManager) {
            Address a = activeManager.Aliasing;
            if (a == Domain.NoAlias)
                return;
            bool b;
            Domain e = wrapperSet.CloneActivatorAndDisconnectNetwork(a, out b);
            if (e == null) {
                RemovePathAndDisconnectNetwork(activeManager);
                return;
            }
            if (b) {
                e.UpdateAliasingConfiguration(new AliasingConfiguration(e.Address, activeManager.Address, Domain.NoAlias));
            }
            else {
                activeManager.RemoveFormAndDisconnectNetwork(e, true);
            }
            // Recording the resolved domain here is what keeps ExitWindowAndDisconnectNetwork from
            // resetting it.
            currentValues.Add(e);
        }
        private void ExitWindowAndDisconnectNetwork() {
            foreach (var item in activeManager.ReplaceCommandAndDisconnectNetwork.Where(domain => domain.AliasedBy != Domain.NoAlias)
                                               .Where((Func<Domain, bool>)NavigateQueueAndDisconnectNetwork))
                item.UpdateAliasingConfiguration(new AliasingConfiguration(item.Address, Domain.NoAlias, Domain.NoAlias));
        }
        /// <summary>
        /// State is cleared only when disposing, and base.Dispose in finally runs even if the
        /// clearing throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing) {
                    currentValues.Clear();
                    wrapperSet = null;
                    activeManager = null;
                }
            }
            finally {
                base.Dispose(disposing);
            }
        }
        private bool NavigateQueueAndDisconnectNetwork(Domain activeManager) {
            return !currentValues.Contains(activeManager);
        }
        private NetTable activeManager;
        private PaneConditionInfo wrapperSet;
        private readonly System.Collections.Generic.HashSet<Domain> currentValues = new System.Collections.Generic.HashSet<Domain>();
    }
}
