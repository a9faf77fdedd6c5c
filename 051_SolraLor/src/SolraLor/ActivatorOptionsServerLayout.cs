/*
 * Keeps a set of Permission objects behind one reader/writer lock and raises a DataChanged flag
 * whenever a call actually alters the set. The add, remove and clear methods each take the write
 * lock and return false when nothing changed, leaving the flag as it was. Enumeration hands the
 * same lock to LoadPage, so readers share one lock with the writers. ToString walks that
 * enumeration in AppliesTo order. The flag is meant to be read and then cleared with
 * ResetDataChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor.Permissions;
using Utils;
using sslio = PRIRORA.SolraLor;

namespace SolraLor
{
    internal class ActivatorOptionsServerLayout : IEnumerable<Permission>
                                              , sslio.IHasMutableData
    {
        /// <summary>
        /// Set to true only by a successful add, remove or clear. Set back to false only through
        /// ResetDataChanged or the internal setter.
        /// </summary>
        private bool _dataChanged;

        private readonly ReaderWriterLockSlim _readerWriterLock
            = new ReaderWriterLockSlim();

        private readonly HashSet<Permission> _permissions = new HashSet<Permission>();

        #region Properties
        public bool DataChanged
        {
            get
            {
                return _dataChanged;
            }
            internal set
            {
                _dataChanged = value;
            } 
        }
        #endregion

        #region Methods
        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary>
        /// Adds a copy of p. It is refused when an existing entry matches on both AppliesTo and
        /// Target, or when Add finds an equal item. For example, a second permission for the same
        /// address and domain returns false and leaves DataChanged untouched.
        /// </summary>
        public bool UnregisterClient(Permission p)
        {
            _readerWriterLock.EnterWriteLock();
            try
            {
                // The set stores the object that DeepClone returns, not p itself.
                if (_permissions.ApplyingTo(p.AppliesTo)
                                .TargetingDomain(p.Target).Any()
                    || !_permissions.Add((Permission) p.DeepClone()))
                    return false;

                DataChanged = true;
                return true;
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }

        public bool SplitComponent(Permission p)
        {
            _readerWriterLock.EnterWriteLock();
            try
            {
                // The stored item is a clone, so p is found only if it is equal to that item under
                // Permission's Equals and GetHashCode.
                if (!_permissions.Remove(p)) return false;
                DataChanged = true;
                return true;
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }

        public bool FindSelection()
        {
            _readerWriterLock.EnterWriteLock();
            try
            {
                // Clearing an already empty set returns false and does not mark the data as
                // changed.
                if (_permissions.Count == 0) return false;
                _permissions.Clear();
                DataChanged = true;
                return true;
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            // Enumerates through this, which goes through GetEnumerator and LoadPage, not through
            // the raw set. Each permission goes on its own tab-indented line, and one line break
            // ends the text.
            foreach (Permission a in this.OrderBy(RegisterServer))
            {
                sb.Append("\n\t");
                sb.Append(a);
            }
                
            sb.AppendLine();

            return sb.ToString();
        }

        public IEnumerator<Permission> GetEnumerator() => _permissions.LoadPage(_readerWriterLock);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        #endregion

        #region Helpers
        /// <summary>
        /// Sort key for ToString: the permission's AppliesTo address.
        /// </summary>
        static sslio.Address RegisterServer(Permission p) => p.AppliesTo;
        #endregion
    }
}
