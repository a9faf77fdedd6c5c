/*
 * Base type for permission console commands. InheritedExport makes MEF export every subclass as
 * PermissionsCommand, and the name is passed on to CmdItemBase.
 */
using PRIRORA.UtilsLib.Plugins;
using PRIRORA.CmdInterp;
namespace PRIRORA.SolraLor.Diagnostics.Permissions {
    
    
    [System.ComponentModel.Composition.InheritedExportAttribute(typeof(PRIRORA.SolraLor.Diagnostics.Permissions.PermissionsCommand))]
    internal abstract partial class PermissionsCommand : CmdItemBase {
        
        public PermissionsCommand(string name) : 
                base(name) {
        }
    }
}
