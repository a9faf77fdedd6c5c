/*
 * Holds a set of permissions behind a reader-writer lock and flags when the set changes. Writes
 * take the write lock and set DataChanged only when they actually alter the set. Reads enumerate
 * an array copied under the read lock, so callers iterate a snapshot without holding the lock.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

internal class PermissionCollection : IEnumerable<Permission>, IHasMutableData
{
  /// <summary>
  /// This flag is read and written outside the lock.
  /// </summary>
  private bool dataChanged;

  private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();

  private readonly HashSet<Permission> permissions = new HashSet<Permission>();

  public PermissionCollection()
  {
  }

  public bool DataChanged
  {
    get
    {
      return this.dataChanged;
    }
    internal set
    {
      this.dataChanged = value;
    }
  }

  public void ResetDataChanged()
  {
    this.DataChanged = false;
  }

  public bool Add(Permission permission)
  {
    this.permissionsLock.EnterWriteLock();
    try
    {
      // A permission is refused when the ApplyingTo and TargetingDomain filters find an existing
      // entry for its AppliesTo and Target. Otherwise its DeepClone is stored instead of the
      // passed object.
      if (this.permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any<Permission>() || !this.permissions.Add((Permission) permission.DeepClone()))
        return false;
      this.DataChanged = true;
      return true;
    }
    finally
    {
      this.permissionsLock.ExitWriteLock();
    }
  }

  public bool Remove(Permission permission)
  {
    this.permissionsLock.EnterWriteLock();
    try
    {
      // Stored items are clones, so removal depends on the set's equality for Permission rather
      // than on being the same instance.
      if (!this.permissions.Remove(permission))
        return false;
      this.DataChanged = true;
      return true;
    }
    finally
    {
      this.permissionsLock.ExitWriteLock();
    }
  }

  public bool Clear()
  {
    this.permissionsLock.EnterWriteLock();
    try
    {
      // Clearing an already empty set returns false and leaves the flag unchanged.
      if (this.permissions.Count == 0)
        return false;
      this.permissions.Clear();
      this.DataChanged = true;
      return true;
    }
    finally
    {
      this.permissionsLock.ExitWriteLock();
    }
  }

  public override string ToString()
  {
    StringBuilder stringBuilder = new StringBuilder();
    // Enumeration goes through GetEnumerator, so this formats a sorted snapshot. Each entry is
    // prefixed with a newline and a tab, and a single line break ends the text.
    foreach (Permission permission in this.OrderBy<Permission, Address>((Permission item) => item.AppliesTo))
    {
      stringBuilder.Append("\n\t");
      stringBuilder.Append(permission);
    }
    stringBuilder.AppendLine();
    return stringBuilder.ToString();
  }

  public IEnumerator<Permission> GetEnumerator()
  {
    IEnumerator<Permission> enumerator;
    using (this.permissionsLock.Read())
    {
      enumerator = this.permissions.ToArray<Permission>().AsEnumerable<Permission>().GetEnumerator();
    }
    return enumerator;
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return this.GetEnumerator();
  }
}
}
