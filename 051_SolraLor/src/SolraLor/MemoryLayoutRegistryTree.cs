/*
 * Abstract base implementing IProvidesFormatLabellers explicitly; asking it for a labeller for any
 * format id throws NotSupportedException instead of returning one.
 */
using System;

using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;


namespace SolraLor
{
    internal abstract class MemoryLayoutRegistryTree : IProvidesFormatLabellers
    {
        //
        // Constructors
        //
        protected MemoryLayoutRegistryTree() { }

        // IProvidesFormatLabellers //

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat( FormatId formatId )
        { throw new NotSupportedException(); }
    }

}
