using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante.IODevice;
using System;
using PRIRORA.IODevice;
using ICommand = PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand;

namespace DanteStageBox.Driver
{
	[Export(typeof(ICommand))]
	internal class ShowDevicesCommand : ICommand
	{
		public const string CommandName = "SHOWdevices";

		public const string CommandHelp = "Shows all stage boxes.";

		public void AddToLevel(CmdLevel level)
		{
			// The literals repeat CommandName and CommandHelp, so a change to one must be made to
			// both.
			level.AddCmd(new Cmd("SHOWdevices", "Shows all stage boxes.", ShowDevices));
		}

		private void ShowDevices(UserArgumentValues args)
		{
			// Lists every hosted device, not only stage boxes, using each device's ToString.
			foreach (DeviceDriverBase hostedDevice in ((DevicesHost)DanteDevicesHost.Instance).HostedDevices)
			{
				Console.WriteLine(hostedDevice);
			}
		}
	}
}
