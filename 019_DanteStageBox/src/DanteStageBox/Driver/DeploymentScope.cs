/*
 * Gathers every exported ICommand into one STAGEbox command level and exposes that level as an
 * IDeviceCommand. Once composition has satisfied the imports, each imported command adds itself to
 * the level. BuildCmd always returns the same level object, so what it holds depends on the
 * imports having been satisfied first.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante.IODevice.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.IODevice;
using ICommand = PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand;

namespace DanteStageBox.Driver
{
	[Export(typeof(IDeviceCommand))]
	internal sealed class DeploymentScope : InitComponentImporter<ICommand>, IDeviceCommand
	{
		private readonly CmdLevel commandLevel = new CmdLevel("STAGEbox", "PRIRORA Network IO Stage Box commands.");

		public CmdBase BuildCmd()
		{
			return commandLevel;
		}

		protected override void HandleImportsSatisfied()
		{
			base.HandleImportsSatisfied();
			foreach (ICommand command in base.Components)
			{
				command.AddToLevel(commandLevel);
			}
		}
	}
}
