/*
 * Abstract base whose explicit GetLabellerForFormat throws NotSupportedException for every format,
 * reachable only through the IProvidesFormatLabellers interface.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.SolraLor
{
    abstract class DiskResolverPaneEditor : SolraLor.IProvidesFormatLabellers
    {
        SolraLor.ILabelsFormat SolraLor.IProvidesFormatLabellers.GetLabellerForFormat(FormatId formatId)
        {
            throw new System.NotSupportedException();
        }
    }
}
