using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    ///   The default implementation of a domain index.
    /// </summary>
    internal sealed class ProjectTableConditionInfo : IRedirectsDomains
    {
        /// <summary>
        /// Owns the original-to-redirected mappings; its add and remove events drive parameter
        /// configuration, so every change must go through this index.
        /// </summary>
        readonly DeviceHelperConditionInfo mappings;
        /// <summary>
        /// The lock is passed in rather than created, so several indexes, such as a parent and
        /// child, can share one lock.
        /// </summary>
        readonly System.Threading.ReaderWriterLockSlim syncLock;

        /// <summary>
        ///   Initializes a new instance of the <see cref="ProjectTableConditionInfo" /> class.
        /// </summary>
        /// <param name="source"> The source of the domains. </param>
        /// <param name="syncLock"> The lock guarding access to the index. </param>
        public ProjectTableConditionInfo(NodeStreamConditionInfo source, System.Threading.ReaderWriterLockSlim syncLock)
            :this(new DeviceHelperConditionInfo(source), syncLock)
        {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="ProjectTableConditionInfo" /> class.
        /// </summary>
        /// <param name="source"> The source of the domains. </param>
        /// <param name="syncLock"> The lock guarding access to the index. </param>
        /// <param name="parent"> The index whose mappings are used as the parent. </param>
        public ProjectTableConditionInfo(NodeStreamConditionInfo source, System.Threading.ReaderWriterLockSlim syncLock, ProjectTableConditionInfo parent)
            :this(new DeviceHelperConditionInfo(source, parent.mappings), syncLock)
        {}

        private ProjectTableConditionInfo(DeviceHelperConditionInfo mappings, System.Threading.ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            this.mappings = mappings;
            // Subscribing here means any mapping added, including by the unlocked CheckMenu,
            // immediately pushes the original domain's parameters onto the redirected one.
            this.mappings.windowHeader += OnMappingAdded;
            this.mappings.childContainer += OnMappingRemoved;
        }

        /// <summary>
        /// Shares the domain trace source, so redirection messages appear alongside other domain
        /// tracing.
        /// </summary>
        internal static readonly SeverityTraceSource activeManager = Domain.urlInitialized;

        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirections)
        {
            // A write lock is needed because adding mappings raises events that change domain
            // parameters while readers may be resolving addresses.
            syncLock.EnterWriteLock();
            try
            {
                return mappings.ListPane(redirections);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock; the caller must already hold the write lock on syncLock, or mappings may
        /// change under concurrent readers.
        /// </summary>
        internal List<Address> CheckMenu(Dictionary<Address, Address> redirections)
        {
            return mappings.ListPane(redirections);
        }

        bool IRedirectsDomains.StopRedirection(Address address)
        {
            syncLock.EnterWriteLock();
            try
            {
                return mappings.GenerateContext(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock; the caller must already hold the write lock, as with CheckMenu.
        /// </summary>
        internal bool NavigateLine(Address address)
        {
            return mappings.GenerateContext(address);
        }

        public Domain GetRedirectedDomain(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                return mappings.AddMenu(address);
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            syncLock.EnterReadLock();
            try
            {
                // ToArray runs the lookup while the read lock is held; returning the lazy Select
                // would run it after the lock is released.
                return addresses.Select(mappings.AddMenu).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public Domain GetOriginalDomain(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                return mappings.CloseAspect(address);
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            syncLock.EnterReadLock();
            try
            {
                // Materialised inside the lock for the same reason as GetRedirectedDomains.
                return addresses.Select(mappings.CloseAspect).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        static void ConfigureRedirection(Domain originalDomain, Domain redirectedDomain)
        {
            ProjectTableConditionInfo.activeManager.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", originalDomain, redirectedDomain);
            // When the original domain has no parameters, nothing is associated and the redirected
            // domain keeps whatever it had.
            var parameters = originalDomain.GenerateDeploymentAndDisconnectNetwork;
            if (parameters != null)
                redirectedDomain.AssociateParameters(parameters);
        }

        static void DeconfigureRedirection(Domain redirectedDomain)
        {
            ProjectTableConditionInfo.activeManager.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", redirectedDomain);
            redirectedDomain.ClearParameters();
        }

        #region Mapping events

        /// <summary>
        ///   Configures a redirection between the original and redirected domain.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The original and redirected domain. </param>
        private void OnMappingAdded(object sender, MappingEventArgs e)
        {
            var originalDomain = e.First;
            var redirectedDomain = e.Second;
            ConfigureRedirection(originalDomain, redirectedDomain);
        }

        /// <summary>
        ///   Removes a redirection between the original and redirected domain.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The original and redirected domain. </param>
        private void OnMappingRemoved(object sender, MappingEventArgs e)
        {
            // Only the redirected domain is touched on removal; the original keeps its parameters.
            var redirectedDomain = e.Second;
            DeconfigureRedirection(redirectedDomain);
        }

        #endregion
    }
}
