/*
 * Abstract base whose explicit GetLabellerForFormat throws NotSupportedException for every format
 * ID, so it never returns a labeller.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal abstract class PageEditorMemoryResolver : IProvidesFormatLabellers
    {
        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId formatId)
        {
            throw new NotSupportedException();
        }
    }
}
