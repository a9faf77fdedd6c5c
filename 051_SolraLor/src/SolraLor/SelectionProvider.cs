/*
 * Provides the DESTROY command, which removes a logical device from the LogicalDevicesRegistry by
 * its name. OnDestroy finds the device by name and then deregisters it by its address. It prints
 * one of three outcomes: not found, destroyed or failed.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;

    internal sealed class SelectionProvider
    {
        private const string IdentifierOptionKey = "name";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;

        internal SelectionProvider(LogicalDevicesRegistry logicalDevicesRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
        }

        public CmdBase Destroy
        {
            get
            {
                return new Cmd(
                    "DESTROY",
                    "Destroys a logical device identified by name",
                    this.OnDestroy,
                    new MandatoryArgument(
                        IdentifierOptionKey,
                        "Name of the logical device to be destroyed."));
            }
        }

        private void OnDestroy(UserArgumentValues args)
        {
            string name;
            if (!args.GetValueForArgument(IdentifierOptionKey, out name))
            {
                return;
            }

            // Names are compared with ==, so matching is exact and case-sensitive. If several
            // devices share a name, only the first one found is destroyed.
            var existingLogical = this.logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault(l => l.Name == name);
            if (existingLogical == null)
            {
                Console.WriteLine(string.Format("Failed to find logical device with name {0}.", name));
                return;
            }

            // Deregistration works by address, so the name lookup above serves only to find that
            // address.
            if (this.logicalDevicesRegistry.DeregisterLogicalDevice(existingLogical.Address))
            {
                Console.WriteLine(string.Format("Destroyed logical device {0}.", name));
            }
            else
            {
                Console.WriteLine(string.Format("Failed to destroy known logical device {0}.", name));
            }
        }
    }
}
