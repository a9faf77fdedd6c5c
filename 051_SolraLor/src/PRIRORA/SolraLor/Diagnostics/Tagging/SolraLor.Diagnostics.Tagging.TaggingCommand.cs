/*
 * Base type for tagging console commands. InheritedExport makes MEF export every subclass as
 * TaggingCommand, and the name is passed on to CmdItemBase.
 */
using PRIRORA.UtilsLib.Plugins;
using PRIRORA.CmdInterp;
namespace PRIRORA.SolraLor.Diagnostics.Tagging {
    
    
    [System.ComponentModel.Composition.InheritedExportAttribute(typeof(PRIRORA.SolraLor.Diagnostics.Tagging.TaggingCommand))]
    internal abstract partial class TaggingCommand : CmdItemBase {
        
        public TaggingCommand(string name) : 
                base(name) {
        }
    }
}
