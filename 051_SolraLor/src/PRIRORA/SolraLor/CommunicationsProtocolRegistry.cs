/*
 * Keeps the constructed protocols in one set guarded by a reader-writer lock, so that lookups by
 * name can run from several threads while registrations are serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    public class CommunicationsProtocolRegistry : Singleton<CommunicationsProtocolRegistry>
    {
        private readonly HashSet<CommunicationsProtocol> m_protocols = new HashSet<CommunicationsProtocol>();
        private readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim();

        /// <summary>
        /// The duplicate check and the add happen under a single write lock, so two threads cannot
        /// register the same name. A duplicate name throws InvalidOperationException, and finally
        /// releases the lock.
        /// </summary>
        public void Register(CommunicationsProtocol protocol)
        {
            PriroraAssert.Assert(protocol != null);

            m_lock.EnterWriteLock();
            try
            {
                if (m_protocols.Contains(protocol) || m_protocols.Any(clause => clause.Name==protocol.Name))
                {
                    throw new InvalidOperationException($"Protocol {protocol} has already been registered");
                }

                m_protocols.Add(protocol);
            }
            finally
            {
                m_lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns null when no protocol has that name. Lookups share the read lock and can run
        /// concurrently.
        /// </summary>
        public CommunicationsProtocol GetProtocol(string name)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));

            m_lock.EnterReadLock();
            try
            {
                return m_protocols.FirstOrDefault(clause => clause.Name == name);
            }
            finally
            {
                m_lock.ExitReadLock();
            }
        }
    }
}
