using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace SolraLor
{
  /// <summary>
  /// Simple class encapsulating a thread-safe hash set of <see cref="Permission"/> objects
  /// that adds support for change tracking.
  /// </summary>
  internal class ProcessManagerActivityService : IEnumerable<Permission>, IHasMutableData
  {
    #region Fields

    /// <summary>
    /// Flag indicating whether or not the contents of the containing instance have
    /// changed since last call to <see cref="ResetDataChanged"/>.
    /// </summary>
    private bool dataChanged;

    /// <summary>
    /// Reader writer lock used to control concurrent read/write access to instance
    /// contents.
    /// </summary>
    private readonly ReaderWriterLockSlim accessLock = new ReaderWriterLockSlim();

    /// <summary>
    /// Underlying <see cref="HashSet{key}"/> instance used to store <see cref="Permission"/>
    /// instances contained within this class.
    /// </summary>
    private readonly HashSet<Permission> permissions = new HashSet<Permission> ();

    #endregion

    #region Constructors

    /// <summary>
    /// Public constructor, distinct instantiation interface.
    /// </summary>
    public ProcessManagerActivityService()
    {
    }

    #endregion

    #region Instance Properties

    /// <summary>
    /// Gets or sets whether or not the contents of the containing instance have changed
    /// since last call to <see cref="ResetDataChanged"/>.
    /// </summary>
    public bool DataChanged { get { return dataChanged; } internal set { dataChanged = value; } }

    #endregion

    #region Instance Methods

    /// <summary>
    /// Resets whether or not the contents of the containing instance have changed
    /// to false.
    /// </summary>
    public void ResetDataChanged()
    {
      // Only this reset clears the flag; add, remove and clear set it, and the flag itself is not
      // guarded by the lock.
      DataChanged = false;
    }

    /// <summary>
    /// Adds the <see cref="Permission"/> instance newPermission specified to the
    /// containing instance.
    /// </summary>
    /// <param name="newPermission"><see cref="Permission"/> instance to add.</param>
    public bool ChangeProcessAndClonePane(Permission newPermission)
    {
      // Callers must not hold a read lock on this instance here; the lock is non-recursive, so
      // upgrading from read to write throws.
      accessLock.EnterWriteLock();
      try
      {
        // A permission is refused when any stored entry already has the same AppliesTo and Target,
        // even if it differs otherwise, so at most one permission exists per pair.
        if ((permissions.ApplyingTo(newPermission.AppliesTo).TargetingDomain(newPermission.Target)
            .Any()) ||
            !(permissions.Add(
              (Permission)newPermission.DeepClone())))
          return false;
        // The flag is set only when the set really changed; a refused add leaves it untouched.
        DataChanged = true; // Indicate that we've changed
        return true;
      }
      finally
      {
        accessLock.ExitWriteLock();
      }
    }
    
    /// <summary>
    /// Removes the <see cref="Permission"/> instance permission specified from the
    /// containing instance.
    /// </summary>
    /// <param name="permission"><see cref="Permission"/> instance to remove.</param>
    public bool UpdateFunctionAndClonePane(Permission permission)
    {
      accessLock.EnterWriteLock();
      try
      {
        // Removal relies on Permission equality, not reference identity, because the stored items
        // are clones rather than the caller's objects.
        if (!permissions.Remove(permission))
          return false;
        DataChanged = true; // Indicate that we've changed
        return true;
      }
      finally
      {
        accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Clears my entire collection.
    /// </summary>
    public bool PrintServerAndClonePane()
    {
      accessLock.EnterWriteLock();
      try
      {
        // Clearing an empty set returns false and leaves DataChanged as it was, so a no-op clear
        // never reports a change.
        if (permissions.Count == 0)
          return false;
        permissions.Clear();
        DataChanged = true;
        return true;
      }
      finally
      {
        accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Returns a new string describing the collection of permissions contained in
    /// this collection.
    /// </summary>
    /// <returns>New string description, starts with newline.</returns>
    public override string ToString()
    {
      // Each entry is preceded by a newline and tab, and the result ends with a newline, so an
      // empty set yields just the line terminator.
      StringBuilder stringBuilder = new StringBuilder();
      // Use sorted ordering (by array order which is defined by permission's applies to Domain instances
      // to avoid reading order dependence upon underlying set.
      foreach (var permission in this.OrderBy(entry => entry.AppliesTo))
      {
        stringBuilder.Append("\n\t");
        stringBuilder.Append(permission);
      }
      stringBuilder.AppendLine();
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns a locked 'read' enumeration of the permissions in this collection.
    /// </summary>
    public IEnumerator<Permission> GetEnumerator()
    {
      // The contents are copied to an array under the read lock, so callers enumerate a snapshot;
      // later writes never invalidate it, and the lock is released before enumeration begins.
      using (accessLock.Read())
        return permissions.ToArray().AsEnumerable().GetEnumerator();
    }

    #endregion

    #region Explicit Interface Implementations


    /// <summary>
    /// Returns locked 'read' enumeration not available on existing collection as of .NET 4.5.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      // The non-generic form delegates so both paths share the same snapshot and locking.
      return GetEnumerator();
    }

    #endregion
  }
}
