/*
 * Abstract base whose explicit IProvidesFormatLabellers lookup supports no format: asking for a
 * labeller with any FormatId throws NotSupportedException.
 */
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using System;

namespace SolraLor
{
    internal abstract class XmlFileEditorConditionInfo : IProvidesFormatLabellers
    {
        protected XmlFileEditorConditionInfo()
        {
        }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId id)
        {
            throw new NotSupportedException();
        }
    }
}
