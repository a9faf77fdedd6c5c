/*
 * Implements the DESTROY console command, which finds a logical device by name among the
 * registry's logical device domains and deregisters it by its address. The lookup and the removal
 * are separate steps. This lets the command tell an unknown name apart from a device that the
 * registry did not remove.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// A command to destroy a logical device.
    /// </summary>
    [Export(typeof(LogicalsCommand))]
    internal sealed class RemoveLogicalDeviceCommand : LogicalsCommand
    {
        private const string NameArgument = "name";

        /// <summary>
        /// The logicals.
        /// </summary>
        private readonly LogicalDevicesRegistry logicalsRegistry;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveLogicalDeviceCommand" /> class.
        /// </summary>
        /// <param name="logicalsRegistry">The logicals.</param>
        [ImportingConstructor]
        private RemoveLogicalDeviceCommand([Import] LogicalDevicesRegistry logicalsRegistry)
        {
            this.logicalsRegistry = logicalsRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("DESTROY", "Destroys a logical device identified by name", Execute,
                               new MandatoryArgument(NameArgument, "Name of the logical device to be destroyed."));
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void Execute(UserArgumentValues args)
        {
            string name;
            // A missing name ends the command without any output.
            if (!args.GetValueForArgument(NameArgument, out name))
                return;

            // Names are compared with string ==, which is an exact, case-sensitive ordinal match.
            // When several devices share a name, only the first in the registry's order is
            // removed.
            var logicalDevice = logicalsRegistry.AllLogicalDeviceDomains.FirstOrDefault(d => d.Name == name);
            if (logicalDevice == null)
            {
                Console.WriteLine("Failed to find logical device with name {0}.", name);
                return;
            }

            // A false result here means the device was found by name but the registry did not
            // deregister its address.
            if (logicalsRegistry.DeregisterLogicalDevice(logicalDevice.Address))
                Console.WriteLine("Destroyed logical device {0}.", name);
            else
                Console.WriteLine("Failed to destroy known logical device {0}.", name);
        }
    }
}
