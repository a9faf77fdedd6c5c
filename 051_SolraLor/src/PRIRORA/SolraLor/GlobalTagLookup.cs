/*
 * Builds a fixed uid-to-tag map once from the supplied tags and answers uid lookups through
 * ILooksUpGlobalTags; disposing with managed resources allowed empties the map before base
 * disposal.
 */
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor
{
  using Tag = GlobalTag;

  internal class GlobalTagLookup : DisposableObject, ILooksUpGlobalTags
  {
    private readonly Dictionary<int, Tag> tagsByUid;

    public GlobalTagLookup( IEnumerable<Tag> tags )
    {
      // Duplicate uids make ToDictionary throw, so construction fails rather than keeping either
      // tag.
      tagsByUid = tags.ToDictionary( tag => tag.Uid, tag => tag );
    }

    Tag ILooksUpGlobalTags.GetByUid( int uid )
    {
      return tagsByUid.TryGetValueOrDefault( uid );
    }

    protected override void Dispose( bool canDisposeManagedResources )
    {
      try
      {
        if( canDisposeManagedResources )
          tagsByUid.Clear();
      }
      finally
      {
        base.Dispose( canDisposeManagedResources );
      }
    }
  }
}
