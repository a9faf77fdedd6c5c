/*
 * Removes a logical device by name. The DESTROY command reads the mandatory name argument, finds
 * the matching registered logical device domain, and deregisters it by its address. The outcome is
 * reported on the console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
	/// <summary>
	/// Commands for interacting with logical devices.
	/// </summary>
	internal sealed class DestroyLogicalDeviceCommand
	{
		private const string NameArgument = "name";

		/// <summary>
		/// <see cref="LogicalDevice" />s registry to interact with.
		/// </summary>
		private readonly LogicalDevicesRegistry _logicalDevicesRegistry;

		internal DestroyLogicalDeviceCommand( LogicalDevicesRegistry logicalDevicesRegistry )
		{
			_logicalDevicesRegistry = logicalDevicesRegistry;
		}

		/// <summary>
		/// Command to destroy a logical device.
		/// </summary>
		public CmdBase Command
		{
			get { return new Cmd( "DESTROY", "Destroys a logical device identified by name", Destroy, new MandatoryArgument( NameArgument, "Name of the logical device to be destroyed." ) ); }
		}

		private void Destroy( UserArgumentValues args )
		{
			string name;
			if( !args.GetValueForArgument( NameArgument, out name ) ) return;

			// String == is an ordinal, case-sensitive comparison, so names that differ only by
			// case are not found. If several devices share a name, only the first in enumeration
			// order is destroyed.
			var slot = _logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault( candidate => candidate.Name == name );
			if( slot == null ) {
				Console.WriteLine( "Failed to find logical device with name " + name + "." );
				return;
			}

			// Deregistration works by address rather than by name, so the lookup above must
			// succeed first.
			if( _logicalDevicesRegistry.DeregisterLogicalDevice( slot.Address ) ) {
				Console.WriteLine( "Destroyed logical device " + name + "." );
			} else {
				Console.WriteLine( "Failed to destroy known logical device " + name + "." );
			}
		}
	}
}
