/*
 * Builds the DESTROY console command, which looks up a logical device by name in the registry and
 * deregisters it by address, printing whether the device was missing, destroyed or could not be
 * deregistered.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Logicals;

    /// <summary>
    /// Provides a destroy command.
    /// </summary>
    internal sealed class LineListEditorSerializer
    {
        private const string NameArgument = "name";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;

        internal LineListEditorSerializer(LogicalDevicesRegistry logicalDevicesRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
        }

        public CmdBase PublishSelection => new Cmd(
            "DESTROY",
            "Destroys a logical device identified by name",
            this.DestroyLogicalDevice,
            new MandatoryArgument(LineListEditorSerializer.NameArgument, "Name of the logical device to be destroyed."));

        private void DestroyLogicalDevice(UserArgumentValues arguments)
        {
            // Returns without any output if the name value cannot be read.
            if (!arguments.GetValueForArgument(LineListEditorSerializer.NameArgument, out string name))
            {
                return;
            }

            // Names are compared with string equality, so matching is exact and case-sensitive; if
            // several devices share a name, only the first in registry order is destroyed.
            var logicalDevice = this.logicalDevicesRegistry
                .AllLogicalDeviceDomains
                .FirstOrDefault(slot => slot.Name == name);

            if (logicalDevice == null)
            {
                Console.WriteLine($"Failed to find logical device with name {name}.");
            }
            else if (this.logicalDevicesRegistry.DeregisterLogicalDevice(logicalDevice.Address))
            {
                Console.WriteLine($"Destroyed logical device {name}.");
            }
            else
            {
                Console.WriteLine($"Failed to destroy known logical device {name}.");
            }
        }
    }
}
