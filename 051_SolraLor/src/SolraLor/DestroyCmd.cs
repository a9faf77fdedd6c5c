/*
 * Exposes a DESTROY command that finds a logical device by name among the registry's slots and
 * deregisters it by address. It prints whether the lookup and the removal succeeded.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using System;
using System.Linq;

namespace SolraLor
{
	internal sealed class DestroyCmd
	{
		private const string LogicalNameArg = "name";

		private readonly LogicalDevicesRegistry logicalDevicesRegistry;

		internal DestroyCmd(LogicalDevicesRegistry logicalDevicesRegistry)
		{
			this.logicalDevicesRegistry = logicalDevicesRegistry;
		}

		public CmdBase Destroy => new Cmd("DESTROY", "Destroys a logical device identified by name", RunDestroy, new Argument[1]
		{
			new MandatoryArgument(LogicalNameArg, "Name of the logical device to be destroyed.")
		});

		private void RunDestroy(UserArgumentValues userArgValues)
		{
			// A missing name argument ends the command silently.
			if (!userArgValues.GetValueForArgument(LogicalNameArg, out string nameToFind))
			{
				return;
			}
			// Names are compared with case-sensitive equality. If several slots share a name, only
			// the first is destroyed.
			Slot slot = logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault((Slot ld) => ld.Name == nameToFind);
			if (slot == null)
			{
				Console.WriteLine("Failed to find logical device with name " + nameToFind + ".");
			}
			else if (logicalDevicesRegistry.DeregisterLogicalDevice(slot.Address))
			{
				Console.WriteLine("Destroyed logical device " + nameToFind + ".");
			}
			else
			{
				Console.WriteLine("Failed to destroy known logical device " + nameToFind + ".");
			}
		}
	}
}
