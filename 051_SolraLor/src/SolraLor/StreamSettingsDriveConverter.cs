using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor {
    /// <summary>
    /// Handles domain aliasing modifications and delegates to the SolraLor Package.
    /// </summary>
    internal sealed  class StreamSettingsDriveConverter : DisposableObject {
        /// <summary>
        /// The net table whose domains are aliased.
        /// </summary>
        private NetTable m_netTable;

        /// <summary>
        /// The tree node factory to use as an active factory.
        /// </summary>
        private TreeNodeFactoryDriveConverter m_formFactory;

        /// <summary>
        /// The aliased domains to make sure they don't get disaliased.
        /// </summary>
        private HashSet<Domain> m_aliasedDomains = new HashSet<Domain>();

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamSettingsDriveConverter"/> class.
        /// </summary>
        /// <param name="ioPackage">The net table whose domains are aliased.</param>
        /// <param name="treeNodeFactory">The tree node factory to use as an active factory.</param>
        public StreamSettingsDriveConverter(NetTable ioPackage, TreeNodeFactoryDriveConverter treeNodeFactory) {
            this.m_netTable = ioPackage;
            this.m_formFactory = treeNodeFactory;
        }

        private static void ClearAliasing(Domain domain) {
            // Both alias links are set to NoAlias, detaching the domain.
            domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
        }

        /// <summary>
        /// Algorithm to determine io aliasing metadata.
        /// </summary>
        public void DeletePluginAndAddCommand() {
            // alias every domain in the table.
            foreach (Domain currenyDomain in this.m_netTable.AllDomains) {
                // Every domain is aliased first, so the set of aliased domains is complete before
                // the fix pass uses it.
                this.AliasDomain(currenyDomain);
            }
            // remaining domains are fine go through and fix.
            this.FixRemainingDomains();
        }

        /// <summary>
        /// Aliases the specified current domain.
        /// </summary>
        /// <param name="domain">the current domain.</param>
        private void AliasDomain(Domain domain) {
            Address aliasAddress = domain.Aliasing;
            // Domains with no alias are skipped and stay out of the aliased set.
            if (aliasAddress == Domain.NoAlias) {
                return;
            }

            bool hostAliasInitializationRequired;
            Domain hostAliasDomain = this.m_formFactory.OpenResourceAndAddCommand(aliasAddress, out hostAliasInitializationRequired);
            // If the alias target cannot be resolved, the domain loses its alias instead of
            // keeping a dangling one.
            if (hostAliasDomain == null) {
                //this is a serious issue.
                StreamSettingsDriveConverter.ClearAliasing(domain);
                return;
            }

            // we have the hostAlias for the domain.
            // now make the current domain is on the same side of that alias for idempotency.
            if (hostAliasInitializationRequired) {
                // hostAlias initialised to discover relation ship.
                hostAliasDomain.UpdateAliasingConfiguration(new AliasingConfiguration(hostAliasDomain.Address, domain.Address, Domain.NoAlias));
            } else {
                domain.CloseNetworkAndAddCommand(hostAliasDomain, true);
            }

            // Recording the target protects it from being cleared in the fix pass.
            this.m_aliasedDomains.Add(hostAliasDomain);
        }

        /// <summary>
        /// remaining domains are fine go through and fix.
        /// </summary>
        private void FixRemainingDomains() {
            // remaining domains are fine go through and fix.
            foreach (Domain domainToFix in this.m_netTable.AllDomains.Where(domain => domain.AliasedBy != Domain.NoAlias).Where(this.ShouldFix)) {
                domainToFix.UpdateAliasingConfiguration(new AliasingConfiguration(domainToFix.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        /// <summary>
        /// Dispose the instance.
        /// </summary>
        /// <param name="canDisposeManagedResources">A flag indicating if managed resources should be disposed.</param>
        protected override void Dispose(bool canDisposeManagedResources) {
            try {
                if (canDisposeManagedResources) {
                    // The references are dropped so a disposed instance holds no table or factory.
                    m_aliasedDomains.Clear();
                    this.m_formFactory = null;
                    this.m_netTable = null;
                }
            } finally {
                // The base dispose runs even if the cleanup throws.
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// Decide if this io should be fixed.
        /// </summary>
        /// <param name="currentDomain">The current io.</param>
        /// <returns>True if the io should be fixed, false otherwise.</returns>
        private bool ShouldFix(Domain currentDomain) {
            return !this.m_aliasedDomains.Contains(currentDomain);
        }
    }
}
