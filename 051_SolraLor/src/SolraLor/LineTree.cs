/*
 * Builds the "SNAPshot" command level and registers the clear-devices, file load/save and sync
 * commands in it. It passes on the snapshotter, domains manager, host providers and command
 * manager that those commands need.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
	internal class LineTree
	{
		readonly CmdLevel cmd = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");
		internal LineTree(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost providesLocalHost, IProvidesLogicalsHost providesLogicalsHost, CommandManager commandManager)
		{
			var deviceController = new ClearPhysicalDevicesCommand(snapshotter, domainsManager,
				providesLocalHost, providesLogicalsHost);
			Cmd.AddCmd(deviceController.Command);

			var snapshotLauncher = new SnapshotFileCommand(snapshotter);
			Cmd.AddCmd(snapshotLauncher.Command);

			// The sync command's Command property yields null when the command manager has no file
			// rotator, and that value is added as it is.
			var snapshotSync = new SnapshotSyncCommand(commandManager);

			Cmd.AddCmd(snapshotSync.Command);
		}

		internal CmdLevel Cmd { get { return cmd; } }
	}
}
