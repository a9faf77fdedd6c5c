/*
 * Abstract IProvidesFormatLabellers base whose explicitly implemented GetLabellerForFormat is
 * reachable only through the interface and throws NotSupportedException for every format.
 */
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using System;

namespace SolraLor
{
    internal abstract class VectorConverterOutlineAttribute :
        IProvidesFormatLabellers
    {
        protected VectorConverterOutlineAttribute() : base()
        {
        }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId lockCache) => throw new NotSupportedException();
    }
}
