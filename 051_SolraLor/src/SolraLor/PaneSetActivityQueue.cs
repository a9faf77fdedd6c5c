/*
 * Abstract base that implements IProvidesFormatLabellers only explicitly, so GetLabellerForFormat
 * is reached through the interface and always throws NotSupportedException for any format id.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;
    using PRIRORA.NetworkTypes;

    internal abstract class PaneSetActivityQueue : IProvidesFormatLabellers
    {
        protected PaneSetActivityQueue()
        {
        }

        #region IProvidesFormatLabellers Members
        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId queryHeader)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
