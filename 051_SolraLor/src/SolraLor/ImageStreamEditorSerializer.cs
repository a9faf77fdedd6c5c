/*
 * Abstract base that implements IProvidesFormatLabellers explicitly; asking it for a labeller for
 * any format throws NotSupportedException.
 */
using System;

using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal abstract class ImageStreamEditorSerializer : IProvidesFormatLabellers
    {
        protected ImageStreamEditorSerializer()
        { }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId _)
        {
            throw new NotSupportedException();
        }
    }
}
