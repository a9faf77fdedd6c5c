/*
 * Provides the "DESTROY" command, which removes a registered logical device chosen by name. The
 * command property builds a new Cmd each time it is read. The callback finds the device's slot
 * among the registry's logical device domains and deregisters it by that slot's address. Unlike
 * the label commands, it has no try/catch.
 */
using System;
using System.Linq;
using PRIRORA;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    sealed class DestroyLogicalCmd
    {
        const string nameArg = "name";

        readonly LogicalDevicesRegistry registry;

        internal DestroyLogicalCmd(LogicalDevicesRegistry registry)
        {
            this.registry = registry;
        }

        /// <summary>
        /// The command to run.
        /// </summary>
        public CmdBase DestroyLogicalCmdProperty
            => new Cmd(
                "DESTROY",
                "Destroys a logical device identified by name",
                DestroyLogicalCallback,
                new MandatoryArgument(nameArg, "Name of the logical device to be destroyed."));

        /// <summary>
        /// The callback method to run on cmd invocation.
        /// </summary>
        /// <param name="argsUsed">The value objects for each argument.</param>
        void DestroyLogicalCallback(UserArgumentValues argsUsed)
        {
            // If the name argument cannot be read, it returns without printing anything.
            if (!argsUsed.GetValueForArgument(nameArg, out string nameStr)) return;

            // Uses string == (exact, case-sensitive) on slot names; if two slots share the name,
            // only the first one found is picked.
            PRIRORA.SolraLor.Domains.Slot mem
                = registry
                    .AllLogicalDeviceDomains
                    .FirstOrDefault(s => s.Name == nameStr);

            if (mem == null)
            {
                Console.WriteLine($"Failed to find logical device with name {nameStr}.");
                return;
            }

            // Deregistration goes by the slot's Address, not by name, and the returned bool
            // decides which message prints.
            if (registry.DeregisterLogicalDevice(mem.Address))
                Console.WriteLine($"Destroyed logical device {nameStr}.");
            else
                Console.WriteLine($"Failed to destroy known logical device {nameStr}.");
        }
    }
}
