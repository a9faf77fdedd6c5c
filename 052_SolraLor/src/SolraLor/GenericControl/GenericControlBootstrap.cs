/*
 * A shared MEF bootstrap component that imports ICommand components. Once the imports are
 * satisfied, it adds its "GenericControl" command level under the SolraLor command level. It then
 * adds each imported command's Cmd to that level, so the commands appear grouped under
 * GenericControl.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;

namespace SolraLor.GenericControl
{
	[Export(typeof (IServerBootstrapComponent))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class GenericControlBootstrap : InitComponentImporter<ICommand>, IServerBootstrapComponent
	{
		private readonly CmdLevel _cmdLevel = new CmdLevel("GenericControl",
			"Commands related to SolraLor.GenericControl.");

		// This class supports the composition of the application.  Do not use it directly in code.
		private GenericControlBootstrap() // important: must be private
		{
			TraceConstruction();
		}

		public void TraceConstruction()
		{
			this.TraceConstructionExtension();
		}

		protected override void HandleImportsSatisfied()
		{
			base.HandleImportsSatisfied();

			// The level is attached to the parent first and filled afterwards, so later additions
			// appear under an already registered level.
			Init.SolraLorCmdLevel.AddCmd(_cmdLevel);

			// Reads Cmd on every imported component, in import order.
			foreach (ICommand subCommand in Components)
                _cmdLevel.AddCmd(subCommand.Cmd);
		}
	}
}
