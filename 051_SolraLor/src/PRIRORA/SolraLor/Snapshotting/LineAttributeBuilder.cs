/*
 * Stores global tags keyed by integer uid behind a reader/writer lock. Adding a tag rejects a
 * duplicate name and assigns the lowest unused uid. Removing a tag or changing its top-level flag
 * needs a tag equal to the stored one. Those three changes set DataChanged, which snapshot code
 * clears with ResetDataChanged. CurrentSnapshot returns an array copy, and LoadSnapshot swaps in a
 * whole new dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Snapshotting
{
  sealed class LineAttributeBuilder : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
  {
    public LineAttributeBuilder()
    {
      this.tags = new Dictionary<int, GlobalTag>();
    }
    /// <summary>
    /// The values are copied under the read lock, so callers can enumerate the array without
    /// holding the lock.
    /// </summary>
    public GlobalTag[] DeleteAndClearCommand
    {
      get
      {
        GlobalTag[] result;
        using (tagsLock.Read())
          result = tags.Values.ToArray();
        return result;
      }
    }
    /// <summary>
    /// Returns null if any tag already has this exact name (ordinal comparison). The uid is chosen
    /// inside the write lock, so two concurrent adds cannot take the same uid.
    /// </summary>
    public GlobalTag UncheckActivityAndClearCommand(string name, string description = "")
    {
      GlobalTag tag;
      using (tagsLock.Write())
      {
        if (tags.Values.Any(x => x.Name.Equals(name)))
          return null;
        tag = new GlobalTag(GetFreeUid(), name, description);
        tags[tag.Uid] = tag;
      }
      DataChanged = true;
      return tag;
    }
    /// <summary>
    /// Returns false when the uid is unknown or the stored tag is not Equals to the argument;
    /// otherwise it removes the tag and marks data changed.
    /// </summary>
    public bool ReplaceConditionAndClearCommand(GlobalTag tag)
    {
      GlobalTag found;
      using (tagsLock.Write())
        if (!tags.TryGetValue(tag.Uid, out found) || !tag.Equals(found))
          return false;
        else
          tags.Remove(tag.Uid);
      DataChanged = true;
      return true;
    }
    /// <summary>
    /// Returns the first tag with exactly this name, or null.
    /// </summary>
    public GlobalTag ReduceDockingPaneAndClearCommand(string name)
    {
      GlobalTag outTag;
      using (tagsLock.Read())
        outTag = tags.Values.FirstOrDefault(x => x.Name.Equals(name));
      return outTag;
    }
    /// <summary>
    /// Returns null when no tag has this uid.
    /// </summary>
    public GlobalTag GetByUid(int uid)
    {
      GlobalTag result;
      using (tagsLock.Read())
        result = tags.TryGetValueOrDefault(uid, null);
      return result;
    }
    /// <summary>
    /// The upgradeable read lock keeps other writers out between the lookup and the write. The
    /// method returns false when the tag is not stored or already has the requested value.
    /// </summary>
    public bool ClearComponentAndClearCommand(GlobalTag tag, bool isTopLevel)
    {
      tagsLock.EnterUpgradeableReadLock();
      try
      {
        GlobalTag found;
        if (!tags.TryGetValue(tag.Uid, out found) || !tag.Equals(found))
          return false;
        if (tag.IsTopLevel == isTopLevel)
          return false;
        using (tagsLock.Write())
          tag.IsTopLevel = isTopLevel;
      }
      finally { tagsLock.ExitUpgradeableReadLock(); }
      DataChanged = true;
      return true;
    }
    /// <summary>
    /// Scans upward from 1 for the first uid not in use, so keys {1, 2, 4} give 3. It reads the
    /// dictionary without locking, so callers must hold the write lock.
    /// </summary>
    private int GetFreeUid()
    {

      try
      {
        return Enumerable.Range(1, int.MaxValue).First(i => !tags.Keys.Contains(i));
      }
      catch (OverflowException)
      {
        throw new InvalidOperationException("Run out of UID");
      }
    }
    /// <summary>
    /// With NoRecursion a thread cannot re-enter the lock. Upgrading from the upgradeable read to
    /// write in ClearComponentAndClearCommand is still allowed.
    /// </summary>
    private readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
    Dictionary<int, GlobalTag> tags;
    #region ISnapshotable<GlobalTag[]> Members
    bool dataChanged;
    public bool DataChanged { get { return dataChanged; } private set { dataChanged = value; } }
    public void ResetDataChanged()
    {
      DataChanged = false;
    }
    /// <summary>
    /// Clears the object of all its data, making it empty and ready for new usage.
    /// </summary>
    public void ClearSnapshotableData()
    {
      // This does not set DataChanged.
      using (tagsLock.Write())
        tags.Clear();
    }
    /// <summary>
    /// Gets the snapshot of current object, that reflects current state of the object.
    /// </summary>
    public GlobalTag[] CurrentSnapshot { get { return DeleteAndClearCommand; } }
    /// <summary>
    /// Loads the specified snapshot into the current object. Does not provide
    /// any atomicity guarantees, as it is supposed to be executed on empty object only.
    /// </summary>
    /// <remarks>Before invocation, it is required to call <see cref="ClearSnapshotableData"/></remarks>
    public bool LoadSnapshot(GlobalTag[] snapshot)
    {
      Dictionary<int, GlobalTag> newTags;
      try
      {
        // Duplicate uids make ToDictionary throw, and that error is rethrown as an
        // ArgumentException naming the snapshot.
        newTags = snapshot.ToDictionary(t => t.Uid, t => t);
      }
      catch (Exception ex)
      {
        throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", ex);
      }
      // The dictionary is built outside the lock and swapped in whole, so readers see either the
      // old set or the new one.
      using (tagsLock.Write())
        this.tags = newTags;
      return true;
    }
    #endregion
  }
}
