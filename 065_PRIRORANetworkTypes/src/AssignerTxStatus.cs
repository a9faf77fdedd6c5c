/*
 * Transmission status values for an assigner, kept with fixed numbers under an Obsolete mark.
 */
using System;

namespace PRIRORA.NetworkTypes
{
   [Obsolete( "This is no longer used but might exist in old showfiles." )]
    public enum AssignerTxStatus
    {
        Unknown = 0,
        Batched = 1,
        FailedToBatch = 2,
        BatchTxOk = 3,
        BatchTxFailed = 4
    }
}
