/*
 * Implements IProvidesFormatLabellers explicitly, so the labeller lookup is reachable only through
 * the interface, and every such call throws NotSupportedException whatever format is passed.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.NetworkTypes;
        
    
    internal abstract class PcitureSettingsConditionSet : IProvidesFormatLabellers
    {
        
        protected PcitureSettingsConditionSet()
        {
        }
        
        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId format)
        {
            throw new System.NotSupportedException();
        }
    }
}
