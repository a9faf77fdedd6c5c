using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	/// <summary>
	/// Commands for interacting with logical devices.
	/// </summary>
	internal class LogicalDevicesCommands
	{
		/// <summary>
		/// Area of commands relating to logical device.
		/// </summary>
		private readonly CmdLevel _cmd = new CmdLevel( "Logicals", "Interact with logical devices." );

		internal LogicalDevicesCommands( LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager, GlobalTagsRegistry globalTagsRegistry )
		{
			// Commands are added in this order: build, list, destroy. Each one shares the same
			// registry instance.
			var build = new BuildLogicalDeviceCommand( logicalDevicesRegistry, domainsManager );
			_cmd.AddCmd( build.Command );

			var list = new ListLogicalDevicesCommand( logicalDevicesRegistry, globalTagsRegistry );
			_cmd.AddCmd( list.Command );

			var destroy = new DestroyLogicalDeviceCommand( logicalDevicesRegistry );
			_cmd.AddCmd( destroy.Command );
		}

		/// <summary>
		/// Gets an <see cref="Cmd" /> area to access commands relating to logical device.
		/// </summary>
		internal CmdLevel Cmd
		{
			get { return _cmd; }
		}
	}
}
