/*
 * Defines the DESTROY command, which finds a logical device by name among the registry's devices
 * and deregisters it by its address. A missing name argument does nothing, an unknown name prints
 * a message, and a failed deregistration is reported separately.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal sealed class ConnectionOptionsConditionSet
    {
        private const string NameArgument = "name";
        
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        internal ConnectionOptionsConditionSet(LogicalDevicesRegistry registry)
        {
            logicalDevicesRegistry = registry;
        }

        public CmdBase DeleteStore
        {
            get
            {
                return new Cmd("DESTROY", "Destroys a logical device identified by name", DestroyLogicalDevice, new MandatoryArgument(NameArgument, "Name of the logical device to be destroyed."));
            }
        }

        private void DestroyLogicalDevice(UserArgumentValues args)
        {
            if (!args.GetValueForArgument(NameArgument, out string name)) return;

            // The == comparison is ordinal and case-sensitive. If several devices share the name,
            // only the first in enumeration order is destroyed.
            var device = logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault(slot => slot.Name == name);
            if (device == null) { Console.WriteLine($"Failed to find logical device with name {name}."); return; }

            // Deregistration goes by the device's Address, not its name.
            if (logicalDevicesRegistry.DeregisterLogicalDevice(device.Address)) Console.WriteLine("Destroyed logical device " + name + "."); else Console.WriteLine("Failed to destroy known logical device " + name + ".");
        }
    }
}
