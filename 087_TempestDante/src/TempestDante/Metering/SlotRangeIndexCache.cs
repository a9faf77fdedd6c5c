using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.TempestDante.Metering;

namespace TempestDante.Metering;

/// <summary>
/// Represents a thread-safe cache that cross-references meter groups to
/// index-based meters and meter group tracking.
/// </summary>
internal sealed class SlotRangeIndexCache {
  /// <summary>
  /// The reader-writer lock used to synchronize reads and writes by multiple
  /// <see cref="Thread"/>s.
  /// </summary>
  private readonly ReaderWriterLockSlim rwLock = new();

  /// <summary>
  /// The hash map that maps individual index-based meters to the
  /// <see cref="SlotRange"/> that owns them.
  /// </summary>
  private readonly Dictionary<int, SlotRange> owners = new();

  /// <summary>
  /// The hash map that tracks every <see cref="SlotRange"/> owned by this
  /// instance and the index-based meters assigned to them.
  /// </summary>
  private readonly Dictionary<SlotRange, int[]> ranges = new();

  /// <summary>
  /// Allocates enough index-based meters to support the specified
  /// <see cref="SlotRange"/>.
  /// </summary>
  /// <param name="range">
  /// The <see cref="SlotRange"/> instance to add to this cache.
  /// </param>
  /// <returns>
  /// <c>false</c> if too few free index-based meters remain; otherwise,
  /// <c>true</c> and the assigned index-based meters are now assigned to the
  /// <see cref="SlotRange.Numbers"/> property of the provided instance.
  /// </returns>
  public bool TryAllocate(SlotRange range) {
    uint count = range.Count;
    var indices = new int[count];
    // The search starts at FirstCandidate, 1, so index 0 is never handed out and IsValid rejects
    // it.
    int index = MeterIndex.FirstCandidate();

    this.rwLock.EnterWriteLock();

    try {
      // Each slot takes the lowest free index at or above the previous one, e.g. with 1 and 2
      // already owned, a count of 3 gets 3, 4, 5.
      for (int h = 0; h < count; h++) {
        while (owners.ContainsKey(index)) {
          index++;
          // Once the search moves past MaxIndex the range does not fit; the indices already
          // claimed in this call are released, so a failed allocation leaves owners unchanged.
          if (!index.IsValid()) {
            for (int k = 0; k < h; k++) owners.Remove(indices[k]);
            return false;
          }
        }

        indices[h] = index;
        // Owners is written one slot at a time, which is why failure must undo the earlier
        // entries.
        owners[index] = range;
      }

      // Ranges and Numbers are set only after every slot is found, so a failed allocation leaves
      // Numbers as it was.
      ranges[range] = indices;
      // Allocating the same range again while it is held replaces its entry in ranges, but the
      // owners entries for its earlier indices stay in place.
      range.Numbers = indices;
    } finally {
      this.rwLock.ExitWriteLock();
    }

    return true;
  }

  /// <summary>
  /// Deallocates a <see cref="SlotRange"/> and removes the index-based meters
  /// assigned to it.
  /// </summary>
  /// <param name="range">
  /// The <see cref="SlotRange"/> to remove from this cache.
  /// </param>
  /// <returns>
  /// <c>false</c> if this cache did not contain the specified <see
  /// cref="SlotRange"/>; otherwise, <c>true</c> and the
  /// <see cref="SlotRange.Numbers"/> property is now empty.
  /// </returns>
  public bool Release(SlotRange range) {
    this.rwLock.EnterWriteLock();

    try {
      if (!ranges.TryGetValue(
        range, out int[]? indices
      )) return false;

      // Both maps are updated under one write lock, so readers never see a range whose indices are
      // half released.
      foreach (int i in indices) owners.Remove(i);
      ranges.Remove(range);
      range.Numbers = Enumerable.Empty<int>();
    } finally {
      this.rwLock.ExitWriteLock();
    }

    return true;
  }

  /// <summary>
  /// Removes all index-based meters from this cache.
  /// </summary>
  public void Clear() {
    rwLock.EnterWriteLock();

    try {
      owners.Clear();
      // Clear empties both maps but leaves the Numbers value on every range that was handed out.
      ranges.Clear();
    } finally {
      rwLock.ExitWriteLock();
    }
  }

  /// <summary>
  /// Returns a list of index-based meters belonging to the specified
  /// <see cref="SlotRange"/>. If the <see cref="SlotRange"/> does not belong
  /// to this cache, return <c>null</c>.
  /// </summary>
  /// <param name="range">
  /// The <see cref="SlotRange"/> to check.
  /// </param>
  /// <returns>
  /// An array of integers as the index-based meters assigned to the specified
  /// <see cref="SlotRange"/>; if this cache does not contain the specified
  /// <see cref="SlotRange"/>, <c>null</c>.
  /// </returns>
  public int[]? GetIndices(SlotRange range) {
    this.rwLock.EnterReadLock();

    try {
      return ranges.TryGetValue(
        range, out int[]? indices
      ) ? indices : null;
    } finally {
      this.rwLock.ExitReadLock();
    }
  }
}
