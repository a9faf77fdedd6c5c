/*
 * Keeps a lock-guarded set of permissions that records whether it has changed, plus a
 * parameter-mapper base whose attach, detach and refresh hooks all decline. Each writer holds the
 * write lock for the whole check-and-change step and sets DataChanged only when the set really
 * changes. Readers enumerate a copy taken under the read lock, and ToString builds its text from
 * that copy. DataChanged stays true until ResetDataChanged is called, whatever happens to the set
 * in between.
 */
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable UnusedParameter.Local

#nullable enable

namespace SolraLor
{

    // ReSharper disable once InconsistentNaming
    internal class PermissionCollection : System.Collections.Generic.IEnumerable<Permission>, IHasMutableData
    {
        #region Private fields

        /// <summary>
        /// Guards every read and write of permissions; each collection has its own lock.
        /// </summary>
        private readonly System.Threading.ReaderWriterLockSlim
            permissionsLock = new System.Threading.ReaderWriterLockSlim();

        private readonly System.Collections.Generic.HashSet<Permission>
            permissions = new System.Collections.Generic.HashSet<Permission>();

        #endregion
        #region Private fields

        /// <summary>
        /// Set to true by each successful add, remove or clear; only ResetDataChanged or the
        /// internal setter clears it.
        /// </summary>
        private bool dataChanged;

        #endregion
        #region Construction


        // ReSharper disable once InconsistentNaming
        public PermissionCollection() { }

        #endregion
        #region Public properties

        public bool DataChanged
        {
            get => dataChanged;
            internal set => dataChanged = value;
        }

        #endregion
        #region Public methods

        public void ResetDataChanged() => DataChanged = false;

        /// <summary>
        /// Returns false and changes nothing when a stored permission already applies to
        /// permission.AppliesTo and targets permission.Target, or when the set rejects the clone as
        /// a duplicate. The duplicate check and the insert run under one write lock, so two
        /// concurrent adds of the same pair cannot both succeed. The set keeps the DeepClone
        /// result, not the caller's instance.
        /// </summary>
        public bool AddPermission(Permission permission)
        {
            permissionsLock.EnterWriteLock();

            try
            {
                if (
                    permissions.ApplyingTo(permission.AppliesTo)
                        .TargetingDomain(permission.Target).Any() ||
                    !permissions.Add((Permission) permission.DeepClone()) )
                {
                    return false;
                }

                DataChanged = true;

                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The set holds clones, so a match here depends on Permission's Equals and GetHashCode,
        /// not on this being the same object that was passed to AddPermission.
        /// </summary>
        public bool RemovePermission(Permission permission)
        {
            permissionsLock.EnterWriteLock();

            try
            {
                if (!permissions.Remove(permission))
                {
                    return false;
                }

                DataChanged = true;

                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        // ReSharper disable once InconsistentNaming
        public bool ClearPermissions()
        {
            permissionsLock.EnterWriteLock();

            try
            {
                // Clearing an already empty set is not a change, so DataChanged is left alone and
                // false is returned.
                if (permissions.Count == 0)
                {
                    return false;
                }

                permissions.Clear();

                DataChanged = true;

                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Sorts a snapshot by AppliesTo and puts each permission after a newline and a tab, ending
        /// with a line break; an empty collection yields just the line break.
        /// </summary>
        public override string ToString() => this.OrderBy(permission => permission.AppliesTo)
            .Aggregate(new System.Text.StringBuilder(),
            (builder, permission) => builder.Append("\n\t").Append(permission)).AppendLine().ToString();

        #endregion
        #region IEnumerable<Permission> Members

        public System.Collections.Generic.IEnumerator<Permission> GetEnumerator()
        {
            using (permissionsLock.Read())
            {
                // Copies the set to an array while the read lock is held, so the lock is released
                // before enumeration starts and later writes cannot disturb a running loop.
                return permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        #endregion
        #region IEnumerable Members

        // ReSharper disable once InconsistentNaming
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
            ((System.Collections.Generic.IEnumerable<Permission>) this).GetEnumerator();

        #endregion
    }



    // ReSharper disable once InconsistentNaming
    internal abstract class ParameterMapperBase : IMapsToParameter
    {
        #region IMapsToParameter Members

        /// <summary>
        /// Every hook below returns false and MappingKey throws NotSupportedException, so a derived
        /// class only has to supply Parameter.
        /// </summary>
        public ParameterMappingKey MappingKey => throw new System.NotSupportedException();

        public bool BeginAttaching(Parameter attachingParameter) => false;

        public bool EndAttaching(Parameter attachingParameter) => false;

        public bool BeginDetaching(Parameter detachingParameter) => false;

        public bool EndDetaching(Parameter detachingParameter) => false;

        public bool BeginRefreshingAttachment(Parameter refreshingParameter) => false;

        public bool EndRefreshingAttachment(Parameter refreshingParameter) => false;

        public abstract Parameter Parameter { get; }

        #endregion
    }
}
