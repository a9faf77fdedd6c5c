/*
 * Groups three logical-device commands under a "Logicals" command level. Each command is built
 * from the registries and domains manager passed to the constructor, and callers reach the level
 * through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	internal class DatabaseSet
	{
		readonly CmdLevel cmd = new CmdLevel("Logicals", "Interact with logical devices.");
		internal DatabaseSet(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager, GlobalTagsRegistry globalTagsRegistry)
		{
			var getLogical = new MethodToken(logicalDevicesRegistry, domainsManager);
			Cmd.AddCmd(getLogical.DeployDeployment);

			var listLogicals = new ListLogicalsCommand(logicalDevicesRegistry, globalTagsRegistry);
			Cmd.AddCmd(listLogicals.Command);

			var emulationMaker = new Emulator(logicalDevicesRegistry);
			Cmd.AddCmd(emulationMaker.GenerateAspect);
		}

		internal CmdLevel Cmd { get { return cmd; } }
	}
}
