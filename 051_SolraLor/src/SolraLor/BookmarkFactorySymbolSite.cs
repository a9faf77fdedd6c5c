/*
 * Abstract base that implements IProvidesFormatLabellers explicitly, and asking it for a labeller
 * for any format throws NotSupportedException.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;
    using PRIRORA.NetworkTypes;

    internal abstract class BookmarkFactorySymbolSite : IProvidesFormatLabellers
    {
        protected BookmarkFactorySymbolSite()
        {
        }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId activeSession)
        {
            throw new NotSupportedException();
        }
    }
}
