/*
 * Guards an address-to-address mapping with a reader-writer lock. Registering and deregistering
 * take the write lock and hand the work to the mapping object. Lookup takes the read lock and
 * tries the forward direction first, then the reverse. The lock is supplied by the caller, so
 * several objects can share it.
 */
#region

using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;

#endregion

namespace SolraLor
{
    internal sealed partial class AssistantManagerGroupAttribute : IRegistersAffinities
    {
        private readonly PartitionScopeGroupAttribute mapping;
        private readonly ReaderWriterLockSlim rwLock;

        public AssistantManagerGroupAttribute(ServerStackGroupAttribute domains, ReaderWriterLockSlim rwLock) :
            this(new PartitionScopeGroupAttribute(domains), rwLock)
        {
        }

        /// <summary>
        /// Starts from a copy of other's forward and reverse maps but resolves domains through the
        /// new domains argument.
        /// </summary>
        public AssistantManagerGroupAttribute(ServerStackGroupAttribute domains, ReaderWriterLockSlim rwLock,
            AssistantManagerGroupAttribute other)
            : this(new PartitionScopeGroupAttribute(domains, other.mapping), rwLock)
        {
        }

        private AssistantManagerGroupAttribute(PartitionScopeGroupAttribute mapping,
            ReaderWriterLockSlim rwLock)
        {
            this.rwLock = rwLock;
            this.mapping = mapping;
            this.mapping.lockList += HandleMapped;
            this.mapping.namesHeader += HandleUnmapped;
        }


        bool IRegistersAffinities.Register(Address source, Address target)
        {
            rwLock.EnterWriteLock();
            try
            {
                return RemoveDrive(source, target);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock itself, so the caller must already keep other threads away from the maps.
        /// </summary>
        internal bool RemoveDrive(Address source, Address target)
        {
            return mapping.AllocateXmlFile(source, target);
        }

        bool IRegistersAffinities.Deregister(Address address)
        {
            rwLock.EnterWriteLock();
            try
            {
                return AllocateXmlFile(address);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        internal bool AllocateXmlFile(Address address)
        {
            return mapping.OrderDialog(address);
        }

        /// <summary>
        /// If address is paired as a source, the forward lookup yields its target's domain; if it
        /// is paired as a target, the reverse lookup yields its source's domain.
        /// </summary>
        public Domain Lookup(Address address)
        {
            rwLock.EnterReadLock();
            try
            {
                //. first in the forwards chain
                var domain = mapping.ResolvePartition(address);
                // A result whose Address equals the query means the address is not paired in this
                // direction. In that case the reverse map is tried next; if that also gives
                // nothing or the queried address, null is returned.
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }
                //. second in the backwards chain
                domain = mapping.ShowAssembly(address);
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }
                return null;
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }
    }
}
