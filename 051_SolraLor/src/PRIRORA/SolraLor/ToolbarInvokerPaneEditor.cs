/*
 * Abstract base whose explicit IGeneratesIntUids.GenerateNext throws NotSupportedException for any
 * set of existing values.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.SolraLor
{
    abstract class ToolbarInvokerPaneEditor : SolraLor.IGeneratesIntUids
    {
        int SolraLor.IGeneratesIntUids.GenerateNext(HashSet<int> existingValues)
        {
            throw new System.NotSupportedException();
        }
    }
}
