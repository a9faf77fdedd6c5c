/*
 * Provides the DESTROY console command, which removes a registered logical device by name. Execute
 * finds the first logical device domain whose name matches exactly, then deregisters it by address
 * and prints the result.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using System.Linq;
using PRIRORA.SolraLor.Domains;

namespace SolraLor {
	internal sealed class ServerConverterDriveConverter {
        private const string NameArgument = "name";

        private readonly LogicalDevicesRegistry logicalDevices;

        internal ServerConverterDriveConverter(LogicalDevicesRegistry logicalDevices) {
            this.logicalDevices = logicalDevices;
        }

        public CmdBase CheckComponent =>
            new Cmd("DESTROY"
                , "Destroys a logical device identified by name"
                , Execute
                , new MandatoryArgument(NameArgument, "Name of the logical device to be destroyed.")
            );

        private void Execute(UserArgumentValues arguments) {
            if (!arguments.GetValueForArgument(NameArgument, out var name)) {
                return;
            }
            // This is an exact, case-sensitive string comparison. If several devices share the
            // name, only the first one found is destroyed.
            var device = this.logicalDevices.AllLogicalDeviceDomains.FirstOrDefault(
                (Slot logicalDevice) => logicalDevice.Name == name
            );
            if (device == null) {
                Console.WriteLine("Failed to find logical device with name " + name + ".");
                return;
            }
            // Deregistration is keyed by address, not by name. A false result is reported
            // separately from the not-found case above.
            if(this.logicalDevices.DeregisterLogicalDevice(device.Address)){
                Console.WriteLine("Destroyed logical device " + name + ".");
            } else {
                Console.WriteLine("Failed to destroy known logical device " + name + ".");
            }
        }
    }
}
