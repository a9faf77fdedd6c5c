/*
 * A shared MEF bootstrap component that imports every exported ICommand and gathers them under one
 * "GenericControl" command level. Once the imports are satisfied, it adds that level to
 * SolraLorCmdLevel, then adds each imported command's Cmd to the level. ParameterControllerCommand
 * is one of the commands it imports.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Init;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor.GenericControl
{
    [Export( typeof( IServerBootstrapComponent ) )]
    [PartCreationPolicy( CreationPolicy.Shared )]
    internal sealed class GenericControlBootstrap : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        private readonly CmdLevel cmdLevel =
            new CmdLevel( "GenericControl", "Commands related to SolraLor.GenericControl." );

        private GenericControlBootstrap()
        {
            // Tracing is the only work done at construction. Registration waits until the imports
            // are satisfied.
            TraceConstruction();
        }
        #region IServerBootstrapComponent Members
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
        #endregion

        protected override void HandleImportsSatisfied()
        {
            // Base processing runs before the imported Components are read.
            base.HandleImportsSatisfied();

            SolraLorCmdLevel.AddCmd( cmdLevel );

            foreach( ICommand component in Components )
            {
                // Each command's Cmd getter is read here, once per import.
                cmdLevel.AddCmd( component.Cmd );
            }
        }
    }
}
