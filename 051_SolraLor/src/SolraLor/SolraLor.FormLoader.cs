using System;

using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// Base class whose explicit labeller lookup always throws NotSupportedException, whatever
    /// format id is given.
    /// </summary>
    internal abstract class QueueLoader : IProvidesFormatLabellers
    {
        protected QueueLoader()
        { }
        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId currentKeywords)
            => throw new NotSupportedException();
    }
}
