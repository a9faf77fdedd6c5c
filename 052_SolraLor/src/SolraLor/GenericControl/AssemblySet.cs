using System.ComponentModel.Composition;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.SolraLor.Diagnostics.Init;



namespace SolraLor.GenericControl
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IServerBootstrapComponent))]
	sealed class AssemblySet : InitComponentImporter<ICommand>, IServerBootstrapComponent
	{
		public void TraceConstruction()
		{
			this.TraceConstructionExtension();
		}

		AssemblySet()
		{
			TraceConstruction();
		}

		/// <summary>
		/// The local level is registered with the SolraLor root before it is filled with the imported
		/// commands.
		/// </summary>
		protected override void HandleImportsSatisfied()
		{
			base.HandleImportsSatisfied();
			SolraLorCmdLevel.AddCmd(cmdLevel);
			foreach (ICommand command in base.Components)
			{
				cmdLevel.AddCmd(command.Cmd);
			}
		}

		readonly CmdLevel cmdLevel = new CmdLevel("GenericControl", "Commands related to SolraLor.GenericControl.");
	}
}
