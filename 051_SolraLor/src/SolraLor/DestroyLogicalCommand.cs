/*
 * Registers a DESTROY console command that removes a logical device by name. It looks the name up
 * among the registry's logical device slots, deregisters the match by its address and reports the
 * outcome on the console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal sealed class DestroyLogicalCommand
    {
        private const string NameArg = "name";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;

        internal DestroyLogicalCommand(LogicalDevicesRegistry logicalDevicesRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
        }

        public CmdBase DestroyCmd =>
            new Cmd("DESTROY",
                    "Destroys a logical device identified by name",
                    DestroyLogical,
                    new MandatoryArgument(NameArg, "Name of the logical device to be destroyed."));


        private void DestroyLogical(UserArgumentValues args)
        {
            if(!args.GetValueForArgument(NameArg, out string name))
                return;

            // The match is an exact, case-sensitive string comparison. When names are duplicated,
            // only the first slot found is removed.
            Slot ld = logicalDevicesRegistry
                     .AllLogicalDeviceDomains
                     .FirstOrDefault(l => l.Name == name);

            if (ld == null)
            {
                Console.WriteLine($"Failed to find logical device with name {name}.");

                return;
            }

            // Nothing in this method is wrapped in a try block, so an exception from the registry
            // propagates to the caller.
            if(logicalDevicesRegistry.DeregisterLogicalDevice(ld.Address))
                Console.WriteLine($"Destroyed logical device {name}.");
            else
                Console.WriteLine($"Failed to destroy known logical device {name}.");
        }
    }
}
