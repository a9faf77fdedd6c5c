/*
 * Registers diagnostic commands at server startup. Composition creates one shared instance. Once
 * its imported Diagnostics.ICommand components are satisfied, it attaches a GenericControl command
 * level under the SolraLor level and adds each component's Cmd to that level.
 * NetworkOptionsEditorSerializer is an abstract ICommand whose explicit Cmd throws
 * NotSupportedException.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Init;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.SolraLor.GenericControl
{
    // ReSharper disable InconsistentNaming
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DirectoryFactoryEditorSerializer : InitComponentImporter<Diagnostics.ICommand>, 
        IServerBootstrapComponent
    // ReSharper restore InconsistentNaming
    {
        private readonly CmdLevel cmdLevel = new CmdLevel("GenericControl",
                         "Commands related to SolraLor.GenericControl.");

        private DirectoryFactoryEditorSerializer()
        {
            TraceConstruction();
        }

	    public void TraceConstruction()
	    {
		    this.TraceConstructionExtension();
	    }

	    /// <summary>
	    /// The base handling runs first. The level is attached to the SolraLor level before it is
	    /// filled, and then each imported component adds its Cmd.
	    /// </summary>
	    protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            // Add the command level to the top level SolraLor command level
            SolraLorCmdLevel.AddCmd(cmdLevel);
            
            // Add commands
            foreach (var command in Components)
            {
                cmdLevel.AddCmd(command.Cmd);
            }
        }
    }

    internal abstract class NetworkOptionsEditorSerializer : Diagnostics.ICommand
    {
        protected NetworkOptionsEditorSerializer()
        {
        }

        CmdBase Diagnostics.ICommand.Cmd
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
