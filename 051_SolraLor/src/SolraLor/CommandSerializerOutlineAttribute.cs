/*
 * Defines a "DESTROY" command that finds a logical device by its name in the registry. It then
 * deregisters that device by its address and prints whether this worked.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;
using System;
using System.Linq;

namespace SolraLor
{
    internal sealed class CommandSerializerOutlineAttribute
    {
        private const string NameArgument = "name";
        private readonly LogicalDevicesRegistry registry;

        internal CommandSerializerOutlineAttribute(LogicalDevicesRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase ShowNetwork =>
            new Cmd("DESTROY", "Destroys a logical device identified by name", DestroyLogicalDevice, new MandatoryArgument(NameArgument, "Name of the logical device to be destroyed."));

        private void DestroyLogicalDevice(UserArgumentValues arguments)
        {
            // If no name value comes back, the command ends without printing anything.
            if (!arguments.GetValueForArgument(NameArgument, out string name))
                return;

            // Names are matched with ==, which is exact and case-sensitive. If several devices
            // share a name, only the first in enumeration order is destroyed.
            var destroy = registry.AllLogicalDeviceDomains
                                 .FirstOrDefault(device => device.Name == name);
            if (destroy == null)
            {
                Console.WriteLine($"Failed to find logical device with name {name}.");
                return;
            }

            // A false result means the device was found but the registry would not deregister it.
            if (registry.DeregisterLogicalDevice(destroy.Address))
                Console.WriteLine($"Destroyed logical device {name}.");
            else
                Console.WriteLine($"Failed to destroy known logical device {name}.");
        }
    }
}
