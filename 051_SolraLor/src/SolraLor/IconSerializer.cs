/*
 * Meets IProvidesFormatLabellers with a method that refuses every format.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;
    using PRIRORA.NetworkTypes;

    internal abstract class IconSerializer : IProvidesFormatLabellers
    {
        protected IconSerializer() { }

        /// <summary>
        /// Explicit implementation: every call throws NotSupportedException, whatever format id is
        /// given.
        /// </summary>
        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId captionList)
        {
            throw new NotSupportedException();
        }
    }
}
