/*
 * Keeps global tags in a uid-keyed dictionary plus a separate uid list that fixes their display
 * order, with both guarded by one reader-writer lock. Add, Remove, Move and SetTopLevel change
 * them under the write lock and set DataChanged on success; callers clear it with
 * ResetDataChanged. Move, SetTopLevel and LoadSnapshot then call Regroup, which puts top-level
 * tags ahead of the rest without otherwise changing their order. Snapshots are the ordered tag
 * array, and loading one replaces both collections at once.
 */
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace PRIRORA.SolraLor
{
  using Tag = GlobalTag;

  internal sealed class GlobalTagRegistry : ISnapshotable<Tag[]>, ILooksUpGlobalTags
  {
    /// <summary>
    /// With NoRecursion, a thread holding the write lock cannot take another lock mode, so Regroup
    /// must run only after the write block has been left.
    /// </summary>
    private readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim( LockRecursionPolicy.NoRecursion );

    private Dictionary<int, Tag> tagsByUid = new Dictionary<int, Tag>();

    private readonly IGeneratesIntUids uidGenerator;

    /// <summary>
    /// Every uid here must be a key in tagsByUid, because ResolveTag indexes the dictionary
    /// directly.
    /// </summary>
    private List<int> orderedUids = new List<int>();

    private bool dataChanged;

    public GlobalTagRegistry( IGeneratesGlobalTagUids tagUidGenerator )
    {
      IGeneratesIntUids generator = tagUidGenerator;
      // A null generator falls back to random uids.
      uidGenerator = generator ?? new RandomIntUidGenerator();
    }

    public Tag[] Tags
    {
      get
      {
        using( tagsLock.Read() )
        {
          // ToArray runs the lazy Select while the read lock is still held.
          return orderedUids.Select( ResolveTag ).ToArray();
        }
      }
    }

    public Tag Add( string name, string description = "" )
    {
      Tag tag;

      using( tagsLock.Write() )
      {
        // Names must be unique under case-sensitive string equality; a duplicate returns null and
        // leaves DataChanged untouched.
        if( tagsByUid.Values.Any( x => x.Name.Equals( name ) ) )
          return null;

        // The new tag is appended at the end of the order and is not regrouped.
        tag = new Tag( GenerateUid(), name, description );
        tagsByUid[tag.Uid] = tag;
        orderedUids.Add( tag.Uid );
      }

      DataChanged = true;
      return tag;
    }

    public bool Remove( Tag tag )
    {
      using( tagsLock.Write() )
      {
        Tag existingTag;

        // Besides a matching uid, the stored tag must equal the caller's, so a stale tag with a
        // reused uid is rejected.
        if( !tagsByUid.TryGetValue( tag.Uid, out existingTag ) ||
            !tag.Equals( existingTag ) )
        {
          return false;
        }

        if( tagsByUid.Remove( tag.Uid ) )
          orderedUids.Remove( tag.Uid );
      }

      DataChanged = true;
      return true;
    }

    public bool Move( Tag tag, int index )
    {
      using( tagsLock.Write() )
      {
        Tag existingTag;
        if( !tagsByUid.TryGetValue( tag.Uid, out existingTag ) ||
            !tag.Equals( existingTag ) )
        {
          return false;
        }

        // The index counts positions after the tag is removed: Move(A, 2) on [A,B,C] gives [B,C]
        // and then [B,C,A]. An index past the shortened list makes Insert throw.
        int currentIndex = orderedUids.IndexOf( tag.Uid );

        if( currentIndex == index )
          return false;

        if( currentIndex != -1 )
          orderedUids.Remove( tag.Uid );

        orderedUids.Insert( index, tag.Uid );
      }

      // Regroup can undo part of the move: moving T1 to 2 in [T1,T2,N1] gives [T2,N1,T1], which
      // becomes [T2,T1,N1].
      Regroup();
      DataChanged = true;
      return true;
    }

    [SuppressMessage( "Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Write-only in this class only" )]
    public bool DataChanged
    {
      get
      {
        return dataChanged;
      }

      private set
      {
        dataChanged = value;
      }
    }

    public Tag GetByName( string name )
    {
      using( tagsLock.Read() )
      {
        return tagsByUid.Values.FirstOrDefault( x => x.Name.Equals( name ) );
      }
    }

    public Tag GetByUid( int uid )
    {
      using( tagsLock.Read() )
      {
        return tagsByUid.TryGetValueOrDefault( uid ); // Will return null for non-existent key
      }
    }

    public Tag GetByIndex( int index )
    {
      using( tagsLock.Read() )
      {
        // An out-of-range index returns null instead of throwing.
        if( index >= 0 && index < orderedUids.Count )
        {
          int uid = orderedUids[index];
          return tagsByUid.TryGetValueOrDefault( uid );
        }

        return null;
      }
    }

    public bool SetTopLevel( Tag tag, bool isTopLevel )
    {
      // The upgradeable lock lets the checks run alongside readers and upgrades to write only when
      // the flag actually changes.
      tagsLock.EnterUpgradeableReadLock();

      try
      {
        Tag existingTag;
        if( !tagsByUid.TryGetValue( tag.Uid, out existingTag ) ||
            !tag.Equals( existingTag ) )
        {
          return false;
        }

        if( tag.IsTopLevel == isTopLevel )
          return false;

        using( tagsLock.Write() )
        {
          tag.IsTopLevel = isTopLevel;
        }
      }
      finally
      {
        tagsLock.ExitUpgradeableReadLock();
      }

      // Regrouping moves the tag into the block matching its new status.
      Regroup();
      DataChanged = true;
      return true;
    }

    public void ResetDataChanged()
    {
      DataChanged = false;
    }

    /// <summary>
    /// Unlike the other mutators, this leaves DataChanged unchanged.
    /// </summary>
    public void ClearSnapshotableData()
    {
      using( tagsLock.Write() )
      {
        tagsByUid.Clear();
        orderedUids.Clear();
      }
    }

    public Tag[] CurrentSnapshot
    {
      get
      {
        return Tags;
      }
    }

    [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "snapshot isn't null because SolraLor.LoadSnapshot checks it before calling this method." )]
    public bool LoadSnapshot( Tag[] snapshot )
    {
      Dictionary<int, Tag> loadedTagsByUid;
      List<int> loadedUids;

      try
      {
        // Duplicate uids or null entries throw here and are rethrown as ArgumentException before
        // any field is replaced, so a bad snapshot leaves the current data intact.
        loadedTagsByUid = snapshot.ToDictionary( tag => tag.Uid, tag => tag );
        loadedUids = snapshot.Select( tag => tag.Uid ).ToList();
      }
      catch( System.Exception ex )
      {
        throw new System.ArgumentException( "Tags snapshot is invalid and so can not be loaded", "snapshot", ex );
      }

      using( tagsLock.Write() )
      {
        tagsByUid = loadedTagsByUid;
        orderedUids = loadedUids;
      }

      // Regroup puts an ungrouped snapshot in order and sets DataChanged if it moves anything.
      Regroup();
      return true;
    }

    private void Regroup()
    {
      Reorder( sortTopLevelByName: false, sortOthersByName: false );
    }

    /// <summary>
    /// Splits the order into top-level and other tags, keeping the existing order unless name
    /// sorting is requested. For example, [N1, T1 "z", N2, T2 "y"] with only sortTopLevelByName
    /// gives [T2, T1, N1, N2]. Returns true only when the order really changed.
    /// </summary>
    public bool Reorder( bool sortTopLevelByName, bool sortOthersByName )
    {
      tagsLock.EnterUpgradeableReadLock();
      bool orderChanged = false;

      try
      {
        var reorderedUids = new List<int>();

        var groups =
          orderedUids.Select( ResolveTagForGrouping ).GroupBy( x => x.IsTopLevel ).ToArray();

        IGrouping<bool, Tag> topLevelTags = groups.FirstOrDefault( x => x.Key );
        if( topLevelTags != null )
        {
          if( sortTopLevelByName )
            reorderedUids.AddRange( topLevelTags.OrderBy( x => x.Name ).Select( x => x.Uid ) );
          else
            reorderedUids.AddRange( topLevelTags.Select( x => x.Uid ) );
        }

        IGrouping<bool, Tag> otherTags = groups.FirstOrDefault( x => !x.Key );
        if( otherTags != null )
        {
          if( sortOthersByName )
            reorderedUids.AddRange( otherTags.OrderBy( x => x.Name ).Select( x => x.Uid ) );
          else
            reorderedUids.AddRange( otherTags.Select( x => x.Uid ) );
        }

        // Apply the changes if anything has been affected
        using( tagsLock.Write() )
        {
          // Assigning only when the sequence differs keeps an unchanged regroup from marking data
          // as changed.
          if( !orderedUids.SequenceEqual( reorderedUids ) )
          {
            orderedUids = reorderedUids;
            orderChanged = true;
          }
        }
      }
      finally
      {
        tagsLock.ExitUpgradeableReadLock();
      }

      // The OR keeps an earlier true flag when this call moved nothing.
      DataChanged |= orderChanged;
      return orderChanged;
    }

    private Tag ResolveTag( int uid )
    {
      return tagsByUid[uid];
    }

    private Tag ResolveTagForGrouping( int uid )
    {
      return tagsByUid[uid];
    }

    private int GenerateUid()
    {
      // Passes a copy of the current uids so the generator can avoid collisions. This runs under
      // Add's write lock.
      return uidGenerator.GenerateNext( new HashSet<int>( tagsByUid.Keys ) );
    }
  }
}
