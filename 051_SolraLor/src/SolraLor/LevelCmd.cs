/*
 * Groups the BUILD, LIST and DESTROY commands under one "Logicals" command level. Each command is
 * wired to the registries passed in, so all three act on the same logical devices.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	internal class LevelCmd
	{
		private readonly CmdLevel cmdLevel = new CmdLevel("Logicals", "Interact with logical devices.");

		internal CmdLevel Cmd => cmdLevel;

		internal LevelCmd(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager, GlobalTagsRegistry globalTagsRegistry)
		{
			Cmd.AddCmd(new BuildCmd(logicalDevicesRegistry, domainsManager).Build);
			Cmd.AddCmd(new ListCmd(logicalDevicesRegistry, globalTagsRegistry).List);
			Cmd.AddCmd(new DestroyCmd(logicalDevicesRegistry).Destroy);
		}
	}
}
