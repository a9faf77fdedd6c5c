/*
 * Destroys a logical device by name through the 'DESTROY' command. DestroyDevice searches the
 * LogicalDevicesRegistry's device domains for the name and deregisters the match by its address.
 * It prints whether the device was not found, destroyed, or found but not removed.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using System;
using System.Linq;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Command builder for 'DESTROY' command
	/// </summary>
	internal sealed class Emulator
	{
		private const string NameArgument = "name";

		private readonly LogicalDevicesRegistry logicalDevicesRegistry;

		internal Emulator(LogicalDevicesRegistry logicalDevicesRegistry)
		{
			this.logicalDevicesRegistry = logicalDevicesRegistry;
		}

        public CmdBase GenerateAspect
		{
			get
			{
				return new Cmd("DESTROY",
					  "Destroys a logical device identified by name",
					  DestroyDevice,
					  new MandatoryArgument(NameArgument, "Name of the logical device to be destroyed."));
			}
		}

		private void DestroyDevice(UserArgumentValues args)
		{
			string deviceName;

			if (!args.GetValueForArgument(NameArgument, out deviceName))
				return;

			// Takes the first logical device domain whose Name equals the given string. When
			// several share a name, only that first one is destroyed.
			Slot slot = logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault(domain => domain.Name == deviceName);

			if (slot == null)
			{
				Console.WriteLine("Failed to find logical device with name " + deviceName + ".");

				return;
			}

			// Deregistration goes by address, not by name. A false result means the device was
			// found but the registry did not remove it.
			if (logicalDevicesRegistry.DeregisterLogicalDevice(slot.Address))
				Console.WriteLine("Destroyed logical device " + deviceName + ".");
			else
				Console.WriteLine("Failed to destroy known logical device " + deviceName + ".");
		}
	}
}
