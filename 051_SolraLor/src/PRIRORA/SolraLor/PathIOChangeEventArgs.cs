/*
 * Event data pairing the previous and new PairedIO; both are settable and may be null.
 */
using System;

namespace PRIRORA.SolraLor
{
  public sealed class PathIOChangeEventArgs : EventArgs
  {
    public PathIOChangeEventArgs()
    {
    }

    public PairedIO OldPathIO { get; set; }

    public PairedIO NewPathIO { get; set; }
  }
}
