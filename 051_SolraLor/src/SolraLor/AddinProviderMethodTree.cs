/*
 * Implements the uid generator contract explicitly so that calling GenerateNext through the
 * interface always throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace SolraLor {
  internal abstract class AddinProviderMethodTree : PRIRORA.SolraLor.IGeneratesIntUids {
      protected AddinProviderMethodTree() {}

  int PRIRORA.SolraLor.IGeneratesIntUids.GenerateNext(HashSet<int> outputCollection) => throw new NotSupportedException();
  }
}
