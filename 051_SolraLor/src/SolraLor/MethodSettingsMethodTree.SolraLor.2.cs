/*
 * Abstract IProvidesFormatLabellers whose explicit GetLabellerForFormat, reachable only through
 * the interface, throws NotSupportedException for any format id.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.NetworkTypes;

    internal abstract class MethodSettingsMethodTree : IProvidesFormatLabellers
    {
        protected MethodSettingsMethodTree()
        {
        }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId formatId)
        {
            throw new System.NotSupportedException();
        }
    }
}
