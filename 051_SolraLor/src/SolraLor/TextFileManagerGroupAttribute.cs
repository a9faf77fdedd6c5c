/*
 * Redirects addresses to other addresses over a pair mapping guarded by a reader-writer lock that
 * the caller supplies. Starting or stopping redirection takes the write lock. The getters take the
 * read lock and resolve either forward to the redirected domain or backward to the original. When
 * the mapping accepts a pair, the source domain's parameters are associated with the target; when
 * a pair is removed, the target's parameters are cleared. Through StartRedirection and
 * StopRedirection, these handlers run inside the write lock.
 */
#region

using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

#endregion

namespace SolraLor
{
    internal sealed partial class TextFileManagerGroupAttribute : IRedirectsDomains
    {
        private readonly PartitionScopeGroupAttribute mapping;
        private readonly ReaderWriterLockSlim rwLock;

        public TextFileManagerGroupAttribute(ServerStackGroupAttribute domains,
            ReaderWriterLockSlim rwLock)
            : this(new PartitionScopeGroupAttribute(domains), rwLock)
        {
        }

        /// <summary>
        /// Starts with a copy of other's pairs. No events are raised for the copied pairs, so
        /// ConfigureRedirection is not run again for them.
        /// </summary>
        public TextFileManagerGroupAttribute(ServerStackGroupAttribute domains,
            ReaderWriterLockSlim rwLock,
            TextFileManagerGroupAttribute other)
            : this(new PartitionScopeGroupAttribute(domains, other.mapping), rwLock)
        {
        }

        private TextFileManagerGroupAttribute(PartitionScopeGroupAttribute mapping,
            ReaderWriterLockSlim rwLock)
        {
            this.rwLock = rwLock;
            this.mapping = mapping;
            this.mapping.lockList += HandleMapped;
            this.mapping.namesHeader += HandleUnmapped;
        }

        internal static readonly SeverityTraceSource handlerCount = Domain.managerCache;

        /// <summary>
        /// Returns the source addresses whose redirection was refused; the other pairs are applied
        /// even when some fail.
        /// </summary>
        System.Collections.Generic.List<Address> IRedirectsDomains.StartRedirection(System.Collections.Generic.Dictionary<Address, Address> mappings)
        {
            rwLock.EnterWriteLock();
            try
            {
                return mapping.ShowActivator(mappings);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Does the same as StartRedirection without taking the lock, so the caller must keep other
        /// threads out.
        /// </summary>
        internal System.Collections.Generic.List<Address> ShowTreeNode(System.Collections.Generic.Dictionary<Address, Address> mappings)
        {
            return mapping.ShowActivator(mappings);
        }

        bool IRedirectsDomains.StopRedirection(Address address)
        {
            rwLock.EnterWriteLock();
            try
            {
                return mapping.OrderDialog(address);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        internal bool RemoveDrive(Address address)
        {
            return mapping.OrderDialog(address);
        }

        /// <summary>
        /// An address that is not redirected resolves to its own domain.
        /// </summary>
        public Domain GetRedirectedDomain(Address address)
        {
            rwLock.EnterReadLock();
            try
            {
                return mapping.ResolvePartition(address);
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The results keep the order of addresses, and all lookups happen under a single read
        /// lock, so no mapping change can land between them.
        /// </summary>
        public Domain[] GetRedirectedDomains(System.Collections.Generic.IEnumerable<Address> addresses)
        {
            rwLock.EnterReadLock();
            try
            {
                return addresses.Select(mapping.ResolvePartition).ToArray();
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        public Domain GetOriginalDomain(Address address)
        {
            rwLock.EnterReadLock();
            try
            {
                return mapping.ShowAssembly(address);
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        public Domain[] GetOriginalDomains(System.Collections.Generic.IEnumerable<Address> addresses)
        {
            rwLock.EnterReadLock();
            try
            {
                return addresses.Select(mapping.ShowAssembly).ToArray();
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        private static void ConfigureRedirection(Domain source, Domain target)
        {
            handlerCount.TraceEvent(TraceEventType.Verbose, 0, 
                "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);
            // When the source has no parameters, nothing is associated and the target is left
            // untouched.
            var parameters = source.CheckSolutionAndClearServer;
            if (parameters != null)
            {
                target.AssociateParameters(parameters);
            }
        }

        private static void DeconfigureRedirection(Domain domain)
        {
            handlerCount.TraceEvent(TraceEventType.Verbose, 0, 
                "Deconfiguring redirection of parameters of \"{0}\" ", domain);
            domain.ClearParameters();
        }

        private void HandleMapped(object sender, MappingEventArgs e)
        {
            var source = e.First;
            var target = e.Second;
            ConfigureRedirection(source, target);
        }

        /// <summary>
        /// Only the target is cleared, because it is the domain that received the source's
        /// parameters in HandleMapped.
        /// </summary>
        private void HandleUnmapped(object sender, MappingEventArgs e)
        {
            DeconfigureRedirection(e.Second);
        }
    }
}
