/*
 * Defines the DESTROY command, which removes a logical device by name. It looks the name up among
 * the registry's logical device slots, deregisters the device by that slot's address, and prints
 * whether the registry accepted the removal.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using System;
using System.Linq;

namespace SolraLor
{
    internal sealed class DestroyLogicalCmd
    {
        private const string NameArg = "name";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;

        internal DestroyLogicalCmd(LogicalDevicesRegistry logicalDevicesRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd(cmd: "DESTROY",
                               description: "Destroys a logical device identified by name",
                               cmdArgsDelegate: Execute,
                               arguments: new Argument[]
                               {
                                    new MandatoryArgument(argumentName: NameArg,
                                                          description: "Name of the logical device to be destroyed.",
                                                          formatArgs: Array.Empty<object>())
                               });
            }
        }

        private void Execute(UserArgumentValues args)
        {
            //Get arg
            if (!args.GetValueForArgument(argumentName: NameArg,
                                          value: out string name))
            {
                // A missing name argument ends the command without any output.
                return;
            }

            //Resolve logical name to slot
            Slot slot = logicalDevicesRegistry.AllLogicalDeviceDomains
                                              .FirstOrDefault(candidate => candidate.Name == name);

            // The lookup uses case-sensitive string equality, so 'Amp' does not match 'amp'. If
            // several slots share a name, only the first is destroyed. Null here means no slot
            // matched.
            if (slot is null)
            {
                Console.WriteLine("Failed to find logical device with name " + name + ".");

                return;
            }

            //Remove logical device
            if (logicalDevicesRegistry.DeregisterLogicalDevice(address: slot.Address))
            {
                Console.WriteLine("Destroyed logical device " + name + ".");
            }
            else
            {
                // Reached when the name resolved to a slot but the registry returned false for
                // that slot's address.
                Console.WriteLine("Failed to destroy known logical device " + name + ".");
            }
        }
    }
}
