/*
 * Supplies an abstract format-labeller base whose explicit GetLabellerForFormat throws
 * NotSupportedException for every format id.
 */
namespace SolraLor
{
    using System;

    internal abstract class ProcessEventArgsServerLayout : PRIRORA.SolraLor.IProvidesFormatLabellers
    {
        protected ProcessEventArgsServerLayout()
        {
        }

        PRIRORA.SolraLor.ILabelsFormat PRIRORA.SolraLor.IProvidesFormatLabellers.GetLabellerForFormat(PRIRORA.NetworkTypes.FormatId formatId)
        {
            throw new NotSupportedException();
        }
    }
}
