/*
 * Implements the DESTROY command, which removes a logical device chosen by name. The handler
 * writes the name straight into a NameMatcher and finds the first registered slot whose name
 * equals it. It then deregisters that slot by its address and prints the outcome.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal sealed class QueueStreamPluginEventArgs
    {
        private const string NameArgument = "name";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;

        internal QueueStreamPluginEventArgs(LogicalDevicesRegistry registry)
        {
            logicalDevicesRegistry = registry;
        }

        public CmdBase ResolveTreeNode
        {
            get
            {
                return new Cmd
                (
                    "DESTROY",
                    "Destroys a logical device identified by name",
                    DestroyLogicalDevice,
                    new MandatoryArgument(NameArgument, "Name of the logical device to be destroyed.")
                );
            }
        }

        private void DestroyLogicalDevice(UserArgumentValues values)
        {
            var matcher = new NameMatcher();

            // The out argument targets the matcher's field directly, so Matches compares against
            // the supplied name.
            if (!values.GetValueForArgument(NameArgument, out matcher.Name))
            {
                return;
            }

            // Uses string equality, so matching is case-sensitive, and only the first of several
            // same-named slots is chosen.
            Slot slot = logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault(matcher.Matches);

            if (slot == null)
            {
                Console.WriteLine("Failed to find logical device with name " + matcher.Name + ".");

                return;
            }

            // Removal is keyed by address rather than name, so the found slot's address identifies
            // the device to the registry.
            if (logicalDevicesRegistry.DeregisterLogicalDevice(slot.Address))
            {
                Console.WriteLine("Destroyed logical device " + matcher.Name + ".");
            }
            else
            {
                Console.WriteLine("Failed to destroy known logical device " + matcher.Name + ".");
            }
        }

        private sealed class NameMatcher
        {
            public string? Name;
            internal bool Matches(Slot slot)
            {
                return slot.Name == Name;
            }
        }
    }
}
