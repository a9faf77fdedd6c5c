/*
 * Implements the logical DESTROY command. It finds a registered logical device by exact name and
 * deregisters it by its address, then prints whether the device was missing, destroyed, or found
 * but not removed.
 */
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace SolraLor
{
    [Export(typeof(LogicalsCommand))]
    internal sealed class DestroyLogicalCommand : LogicalsCommand
    {
        const string NameArgument = "name";

        readonly LogicalDevicesRegistry registry;

        [ImportingConstructor]
        private DestroyLogicalCommand([Import] LogicalDevicesRegistry registry)
        {
            this.registry = registry;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("DESTROY",
                               "Destroys a logical device identified by name",
                               Execute,
                               new MandatoryArgument(NameArgument,
                                                     "Name of the logical device to be destroyed."));
            }
        }

        void Execute(UserArgumentValues args)
        {
            string name;
            if (!args.GetValueForArgument(NameArgument, out name))
                return;

            // The match uses string equality, so it is case-sensitive. If several slots share a
            // name, only the first one found is destroyed.
            Slot logicalSlot = registry.AllLogicalDeviceDomains
                .FirstOrDefault(slot => slot.Name == name);

            if (logicalSlot == null)
            {
                Console.WriteLine("Failed to find logical device with name {0}.", name);
                return;
            }

            // DeregisterLogicalDevice reports its outcome as a bool, which lets the command tell a
            // device that was found but not removed apart from a missing one.
            if (registry.DeregisterLogicalDevice(logicalSlot.Address))
                Console.WriteLine("Destroyed logical device {0}.", name);
            else
                Console.WriteLine("Failed to destroy known logical device {0}.", name);
        }
    }
}
