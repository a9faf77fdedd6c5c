/*
 * Abstract IProvidesFormatLabellers base whose explicitly implemented GetLabellerForFormat throws
 * NotSupportedException for every format id. It can be reached only through the interface.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;
    using PRIRORA.NetworkTypes;

    internal abstract class PluginSetPluginEventArgs : IProvidesFormatLabellers
    {
        protected PluginSetPluginEventArgs()
        {
        }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId formatId)
        {
            throw new NotSupportedException();
        }
    }
}
