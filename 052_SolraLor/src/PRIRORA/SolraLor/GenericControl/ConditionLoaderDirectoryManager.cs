using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.Diagnostics.Init;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.SolraLor.GenericControl
{
	/// <summary>
	/// One shared instance exported as a bootstrap component, so the command level is registered
	/// once.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IServerBootstrapComponent))]
	internal sealed class ConditionLoaderDirectoryManager :
		InitComponentImporter<SolraLor.GenericControl.Diagnostics.ICommand>,
		IServerBootstrapComponent
	{
#pragma warning disable 1591
		private readonly CmdLevel variableHandle = new CmdLevel(
			"GenericControl",
			"Commands related to SolraLor.GenericControl.");

#pragma warning restore 1591

		private ConditionLoaderDirectoryManager()
		{
			TraceConstruction();
		}
		
		/// <inheritdoc />
		public void TraceConstruction()
		{
			this.TraceConstructionExtension();
		}

		/// <inheritdoc />
		protected override void HandleImportsSatisfied()
		{
			// Runs after MEF has filled Components; the level is added to SolraLorCmdLevel before its
			// commands, and every imported command is registered under it.
			base.HandleImportsSatisfied();
			SolraLorCmdLevel.AddCmd(variableHandle);
			foreach (var command in Components)
			{
				variableHandle.AddCmd(command.Cmd);
			}
		}
	}
}
