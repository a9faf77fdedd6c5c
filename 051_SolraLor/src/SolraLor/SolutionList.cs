/*
 * Keeps a set of permissions behind a reader-writer lock and sets DataChanged on each actual
 * change until ResetDataChanged clears it. Adding, removing and clearing take the write lock and
 * return false when nothing changed; enumeration takes the read lock and hands out a copied array,
 * so callers iterate without holding the lock.
 */
namespace SolraLor;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

/// <summary>
/// A thread-safe Permission collection.
/// </summary>
internal class SolutionList : IEnumerable<Permission>, IHasMutableData
{
    private bool dataChanged;
    private readonly ReaderWriterLockSlim syncLock = new();
    private readonly HashSet<Permission> permissions = new();

    /// <summary>
    /// Initializes a new instance of the PermissionCollection class.
    /// </summary>
    public SolutionList()
    { }

    public bool DataChanged { get => dataChanged; internal set => dataChanged = value; }

    public void ResetDataChanged() =>
        DataChanged = false;

    public bool CheckReference(Permission permission)
    {
        syncLock.EnterWriteLock();
        try
        {
            // A permission is refused when an existing entry already matches its AppliesTo and
            // Target through ApplyingTo and TargetingDomain; otherwise the result of DeepClone is
            // stored, not the caller's object.
            if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() ||
                !permissions.Add((Permission)permission.DeepClone()))
            {
                return false;
            }

            DataChanged = true;
            return true;
        }
        finally
        {
            syncLock.ExitWriteLock();
        }
    }

    public bool CloseDatabase(Permission permission)
    {
        syncLock.EnterWriteLock();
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
            syncLock.ExitWriteLock();
        }
    }

    public bool CloseTextFile()
    {
        syncLock.EnterWriteLock();
        try
        {
            // An empty set returns false and leaves DataChanged untouched.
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
            syncLock.ExitWriteLock();
        }
    }

    public override string ToString()
    {
        StringBuilder result = new();

        // Goes through GetEnumerator, so the text is built from a snapshot taken under the read
        // lock; each entry gets its own newline-and-tab prefix.
        foreach (Permission permission in this.OrderBy(static entry => entry.AppliesTo))
        {
            _ = result.Append("\n\t");
            _ = result.Append(permission);
        }

        result.AppendLine();
        return result.ToString();
    }

    public IEnumerator<Permission> GetEnumerator()
    {
        using (syncLock.Read())
        {
            // ToArray copies the set before the read lock is released, so later writes do not
            // affect this enumerator.
            return permissions.ToArray().AsEnumerable().GetEnumerator();
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
