/*
 * Implements the labeller-lookup interface only as a stub: any request for a format labeller
 * fails.
 */
using System;
using PRIRORA.NetworkTypes;
namespace PRIRORA.SolraLor
{
    internal abstract class ActionSiteDatabaseEditor : IProvidesFormatLabellers
    {
        protected ActionSiteDatabaseEditor()
        {
        }
        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(
          FormatId outputID)
        {
            // Every format id is rejected here, so callers reaching this through the interface
            // must handle NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
