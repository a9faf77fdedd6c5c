/*
 * Provides the DESTROY command, which finds a logical device by name among the registry's logical
 * device domains and deregisters it by its address. If the name argument is missing, the command
 * does nothing. Lookup failures and deregistration results are printed to the console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal sealed class DevicesCommandTree
    {
        private readonly LogicalDevicesRegistry logicsRegistry;

        internal DevicesCommandTree(LogicalDevicesRegistry logicsRegistry)
        {
            this.logicsRegistry = logicsRegistry;
        }

        public CmdBase AddCmd
        {
            get
            {
                return new Cmd(
                    "DESTROY",
                    "Destroys a logical device identified by name",
                    DestroyLogical,
                    new MandatoryArgument("name", "Name of the logical device to be destroyed."));
            }
        }

        private void DestroyLogical(UserArgumentValues userArgs)
        {
            var props = new ExtractedProperties();

            if (!userArgs.GetValueForArgument("name", out props.name))
            {
                return;
            }

            // The string == comparison is ordinal and case-sensitive. If several devices share the
            // name, only the first one found is destroyed.
            var existing = logicsRegistry.AllLogicalDeviceDomains.FirstOrDefault(i => i.Name == props.name);
            if (existing == null)
            {
                Console.WriteLine(string.Format("Failed to find logical device with name {0}.", props.name));
                return;
            }
            
            if (logicsRegistry.DeregisterLogicalDevice(existing.Address))
            {
                Console.WriteLine(string.Format("Destroyed logical device {0}.", props.name));
            }
            else
            {
                Console.WriteLine(string.Format("Failed to destroy known logical device {0}.", props.name));
            }
        }

        /// <summary>
        /// The extracted name lives in a field of a local struct, so passing props.name as an out
        /// argument writes the value directly into it.
        /// </summary>
        private struct ExtractedProperties        
        {
            public string name;
        }
    }
}
