/*
 * Holds global tags behind a reader-writer lock, with a uid-keyed dictionary for lookup and a uid
 * list for display order. The mutators create, remove, move or re-flag a tag under the write lock
 * and then set DataChanged. Moves, flag changes and snapshot loads then call SortTags, which
 * regroups the order so top-level tags come before all others. Readers take the read lock and find
 * tags by uid, name or position. A snapshot is the tag array in display order, and loading one
 * replaces both collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

// ReSharper disable ConvertClosureToMethodGroup

namespace SolraLor
{
	sealed class OutlineConverterConditionSet : ISnapshotable<GlobalTag[]>, ISnapshotable, IHasMutableData, ILooksUpGlobalTags
	{
		public GlobalTag[] CurrentSnapshot => FindActionAndPublishAssistant;

		public bool LoadSnapshot(GlobalTag[] snapshot)
		{
			Dictionary<int, GlobalTag> byUidDictionary;
			List<int> uidList;
			try
			{
				// Both collections are built before the lock is taken, so a null snapshot, a null
				// entry or a duplicate Uid fails here and is rethrown as ArgumentException,
				// leaving the current tags untouched.
				byUidDictionary = snapshot.ToDictionary(x => x.Uid, x => x);
				uidList = snapshot.Select(x => x.Uid).ToList();
			}
			catch (Exception e)
			{
				throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", e);
			}
			using (tagsLock.Write())
			{
				tagsByUid = byUidDictionary;
				sortedUids = uidList;
			}
			// The loaded order may put top-level tags after the others; sorting regroups them and
			// can set DataChanged.
			SortTags();
			return true;
		}

		public void ClearSnapshotableData()
		{
			using (tagsLock.Write())
			{
				// DataChanged is left as it is.
				tagsByUid.Clear();
				sortedUids.Clear();
			}
		}

		public OutlineConverterConditionSet(IGeneratesGlobalTagUids uidGenerator)
		{
			IGeneratesIntUids generator = uidGenerator;
			// A null generator falls back to random uid generation.
			this.uidGenerator = generator ?? new RandomIntUidGenerator();
		}

		public GlobalTag[] FindActionAndPublishAssistant
		{
			get
			{
				// If our data is out of synch the following line will throw an exception
				PriroraAssert.Assert(sortedUids.Count == tagsByUid.Count);
				using (tagsLock.Read())
				{
					// Uids are resolved in list order, so the array follows the display order.
					var result = sortedUids.Select(LookUpTag).ToArray();
					PriroraAssert.Assert(PriroraAssert.ForAll(result, tag => tag != null));
					return result;
				}
			}
		}

		public GlobalTag CheckToolbarAndPublishAssistant(string name, string description = "")
		{
			PriroraAssert.Assert(!string.IsNullOrEmpty(name));
			GlobalTag newTag;
			using (tagsLock.Write())
			{
				// Do not create a duplicate
				if (tagsByUid.Values.Any(tag => tag.Name.Equals(name)))
				{
					return null;
				}
				newTag = new GlobalTag(NextUid(), name, description);
				tagsByUid[newTag.Uid] = newTag;
				// The name match above is ordinal and case-sensitive, and the new uid is appended
				// at the end without re-sorting.
				sortedUids.Add(newTag.Uid);
			}
			DataChanged = true;
			return newTag;
		}

		public bool HideComponentAndPublishAssistant(GlobalTag tag)
		{
			PriroraAssert.Assert(tag != null);
			using (tagsLock.Write())
			{
				GlobalTag storedTag;
				// The uid must be present and the stored tag must equal the argument; otherwise
				// nothing is removed and false is returned.
				if (!tagsByUid.TryGetValue(tag.Uid, out storedTag) || !tag.Equals(storedTag))
				{
					return false;
				}
				if (!(tagsByUid.Remove(tag.Uid) && sortedUids.Remove(tag.Uid)))
				{
					PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
				}
			}
			DataChanged = true;
			return true;
		}

		public bool ProcessOptionsAndPublishAssistant(GlobalTag tag, int newIndex)
		{
			PriroraAssert.Assert(tag != null);
			using (tagsLock.Write())
			{
				GlobalTag storedTag;
				if (!tagsByUid.TryGetValue(tag.Uid, out storedTag) || !tag.Equals(storedTag))
				{
					return false;
				}
				int currentIndex = sortedUids.IndexOf(tag.Uid);
				if (currentIndex == newIndex)
				{
					return false;
				}
				if (currentIndex == -1 || !sortedUids.Remove(tag.Uid))
				{
					PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
				}
				// newIndex counts positions after the removal, so it must lie in 0..Count-1 of the
				// original list. SortTags then regroups: with 3 and 7 top-level and 5 not, moving
				// 5 to index 0 gives [5,3,7], which sorting turns back into [3,7,5], and true is
				// still returned.
				sortedUids.Insert(newIndex, tag.Uid);
			}
			SortTags();
			DataChanged = true;
			return true;
		}

		public GlobalTag DeleteActivatorAndPublishAssistant(string name)
		{
			PriroraAssert.Assert(!string.IsNullOrEmpty(name));
			using (tagsLock.Read())
			{
				// Returns the first tag whose name matches exactly, or null when there is none.
				return tagsByUid.Values.FirstOrDefault(tag => tag.Name.Equals(name));
			}
		}

		public GlobalTag GetByUid(int uid)
		{
			using (tagsLock.Read())
			{
				return tagsByUid.TryGetValueOrDefault(uid, null);
			}
		}

		public GlobalTag GenerateDiskAndPublishAssistant(int index)
		{
			using (tagsLock.Read())
			{
				// The position is in display order; indexes outside 0..Count-1 give null instead
				// of throwing.
				if (index >= 0 && index < sortedUids.Count)
				{
					int uid = sortedUids[index];
					return tagsByUid.TryGetValueOrDefault(uid, null);
				}
				return null;
			}
		}

		public bool ClearConnectionAndPublishAssistant(GlobalTag tag, bool isTopLevel)
		{
			// The upgradeable read lets the checks run alongside other readers; only the flag
			// change itself takes the write lock.
			tagsLock.EnterUpgradeableReadLock();
			try
			{
				GlobalTag storedTag;
				if (!tagsByUid.TryGetValue(tag.Uid, out storedTag) || !tag.Equals(storedTag))
				{
					return false;
				}
				if (tag.IsTopLevel == isTopLevel)
				{
					return false;
				}
				using (tagsLock.Write())
				{
					tag.IsTopLevel = isTopLevel;
				}
			}
			finally
			{
				tagsLock.ExitUpgradeableReadLock();
			}
			// Resorting runs after the lock is released, because SortTags takes its own
			// upgradeable lock and the NoRecursion policy would throw on re-entry.
			SortTags();
			DataChanged = true;
			return true;
		}

		private int NextUid()
		{
			// No lock required as NextUid() is only ever called within objects
			// of this class and always within a write lock
			return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
		}

		public bool DataChanged
		{
			get { return dataChanged; }
			private set { dataChanged = value; }
		}

		public void ResetDataChanged()
		{
			DataChanged = false;
		}

		private void SortTags()
		{
			CheckConditionAndPublishAssistant(false, false);
		}

		/// <summary>
		/// Rebuilds the order as all top-level tags followed by all the others, and each group
		/// keeps its relative order unless sorted by name. For example, 5 (not top-level, "b"), 3
		/// (top-level, "z") and 7 (top-level, "a") become [3,7,5], or [7,3,5] with
		/// sortTopLevelByName. Returns true only if the order differs.
		/// </summary>
		public bool CheckConditionAndPublishAssistant(bool sortTopLevelByName, bool sortCategoriesByName)
		{
			tagsLock.EnterUpgradeableReadLock();
			bool sortOrderChanged = false;
			try
			{
				var newSortOrder = new List<int>();
				// GroupBy keeps the first-seen order within each group, and FirstOrDefault on Key
				// yields null for a group with no tags.
				var sorted = sortedUids.Select(LookUpTagForSort).GroupBy(tag => tag.IsTopLevel).ToArray();
				var topLevel = sorted.FirstOrDefault(tags => tags.Key);
				if (topLevel != null)
				{
					if (sortTopLevelByName)
					{
						newSortOrder.AddRange(topLevel.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
					}
					else
					{
						newSortOrder.AddRange(topLevel.Select(tag => tag.Uid));
					}
				}
				var categories = sorted.FirstOrDefault(tags => !tags.Key);
				if (categories != null)
				{
					if (sortCategoriesByName)
					{
						newSortOrder.AddRange(categories.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
					}
					else
					{
						newSortOrder.AddRange(categories.Select(tag => tag.Uid));
					}
				}
				using (tagsLock.Write())
				{
					if (!sortedUids.SequenceEqual(newSortOrder))
					{
						sortedUids = newSortOrder;
						sortOrderChanged = true;
					}
				}
			}
			finally
			{
				tagsLock.ExitUpgradeableReadLock();
			}
			// OR-ing never clears a change recorded earlier.
			DataChanged |= sortOrderChanged;
			return sortOrderChanged;
		}

		/// <summary>
		/// Guards the tag dictionary and the sort order. An upgradeable read lock is used
		/// when the only write is to the sort order
		/// </summary>
		private readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
		private Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();
		private List<int> sortedUids = new List<int>();
		private readonly IGeneratesIntUids uidGenerator;

		private GlobalTag LookUpTag(int uid)
		{
			// Throws KeyNotFoundException if sortedUids holds a uid that is missing from the
			// dictionary.
			return tagsByUid[uid];
		}

		private GlobalTag LookUpTagForSort(int uid)
		{
			return tagsByUid[uid];
		}

		/// <summary>
		/// Has the collection been changed since it was last saved?
		/// </summary>
		private bool dataChanged;
	}
}
