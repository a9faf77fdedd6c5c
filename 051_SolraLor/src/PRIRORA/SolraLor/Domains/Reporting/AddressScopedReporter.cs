using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Domains.Reporting
{
    /// <summary>
    /// This class is used for reporting over domains and subdomains only.
    /// </summary>
    /// <example>
    /// Consumers then subclass <see cref="AddressScopedReporter"/>.
    /// 
    /// They should observe and respond to <see cref="HandleDomainAddedUnderScope"/> and <see cref="HandleDomainRemovedFromScope(Domain)"/>.
    /// The class can also be used as a Predicate for filtering a collection by address scope using LINQ methods such as
    /// scopedDomainCollection.Where(reporter.AddressIsUnderScope).ToList().
    /// </example>
    /// <example>
    /// 
    /// To achieve nested scope such as an IO to monitor its internal tags.
    /// 
    /// One can do one of two things, sub-class a AddressScopedReporter and have it observe the specific Slot and its parent Subchassis
    /// for signals come and go to provide the proper report. 
    /// Or sub-class a AddressScopedReporter and have it observe the parent host while filtering the reporting events by a tightened
    /// address scope(using LINQ methods such as scopedDomainCollection.Where(reporter.AddressIsUnderScope).ToList()) 
    /// and do the adjustment at registration.
    /// </example>
    public abstract class AddressScopedReporter : IDisposable
    {
        /// <summary>
        /// The domains manager
        /// </summary>
        private DomainsManager domainsManager;
        /// <summary>
        /// The scoping address
        /// </summary>
        private readonly Address scopingAddress;
        
        /// <summary>
        /// Handles a new domain being registered for the address scope being monitored
        /// </summary>
        /// <param name="inScopeDomain">The domain which is added to the domains manager that is under the monitored address scope.</param>
        protected abstract void HandleDomainAddedUnderScope(Domain inScopeDomain);
        /// <summary>
        /// Handles a domain being unregistered from the domains manager that was under the address scope being monitored.
        /// </summary>
        /// <param name="outOfScopeDomain">The domain which is about to be removed from the Domains Manager and which was in scope prior.</param>
        protected abstract void HandleDomainRemovedFromScope(Domain outOfScopeDomain);

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressScopedReporter" /> class.
        /// </summary>
        /// <param name="domainsManager">The domains manager.</param>
        /// <param name="scopingAddress">The scoping address.</param>
        protected AddressScopedReporter(DomainsManager domainsManager, Address scopingAddress)
        {
            DomainsManager = domainsManager;
            this.scopingAddress = scopingAddress;
            // Both handlers stay attached to the manager until Dispose(true) runs, and the
            // manager's event keeps this reporter reachable until then.
            domainsManager.DomainRegistered += DomainsManagerDomainRegistered;
            domainsManager.DomainToBeDeregistered += DomainsManagerAboutToDomainDeregistered;
        }
        /// <summary>
        /// Gets or sets the domains manager.
        /// </summary>
        /// <value>
        /// The domains manager.
        /// </value>
        public DomainsManager DomainsManager
        {
            get { return domainsManager; }
            private set { domainsManager = value; }
        }
        /// <summary>
        /// Gets the scoping address.
        /// </summary>
        /// <value>
        /// The scoping address.
        /// </value>
        public Address ScopingAddress
        {
            get { return scopingAddress; }
        }

        /// <summary>
        /// Determines whether an address is within the address scope of this reporter.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        ///   <c>true</c> if address is in scope; otherwise, <c>false</c>.
        /// </returns>
        public bool AddressIsUnderScope(Address address)
        {
            // An address counts as in scope when it equals ScopingAddress or nests beneath it.
            return ScopingAddress.EqualsOrNests(address);
        }

        protected IEnumerable<Domain> AllDomainsUnderScope
        {
            get
            {
                // When no domain exists exactly at the scoping address, nothing is yielded, even
                // if nested domains are registered.
                var domain = DomainsManager.GetDomain(ScopingAddress);
                if (domain != null)
                {
                    yield return domain;
                    // IoStyle.Both and Signals.None pass no style or signal filter into
                    // GetNestedDomains.
                    foreach (var subDomain in DomainsManager.GetNestedDomains(ScopingAddress, NetworkTypes.RoutingAssignerArgs.IoStyle.Both, Signals.None))
                    {
                        yield return subDomain;
                    }
                }
            }
        }

        private void DomainsManagerDomainRegistered(object sender, RegistrationEventArgs<Address> e)
        {
            if (AddressIsUnderScope(e.Item))
            {
                // The domain is read back from the manager at event time, so the handler receives
                // whatever GetDomain returns then, which may be null.
                HandleDomainAddedUnderScope(DomainsManager.GetDomain(e.Item));
            }
        }

        private void DomainsManagerAboutToDomainDeregistered(object sender, RegistrationEventArgs<Address> e)
        {
            if (AddressIsUnderScope(e.Item))
            {
                // Raised before deregistration, while the domain can still be fetched from the
                // manager.
                HandleDomainRemovedFromScope(DomainsManager.GetDomain(e.Item));
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Cleans up the instance's resources.
        /// </summary>
        /// <param name="disposing">
        /// Set to true if this method should clean up
        /// all resources.  Set to false only if this method is called
        /// from the destructor because the object is being garbage collected.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //dispose managed code here.
                var manager = DomainsManager;
                // Clearing DomainsManager after detaching makes a second Dispose call do nothing.
                if (manager != null)
                {
                    manager.DomainRegistered -= DomainsManagerDomainRegistered;
                    manager.DomainToBeDeregistered -= DomainsManagerAboutToDomainDeregistered;
                    DomainsManager = null;
                }
            }
        }
    }
}
