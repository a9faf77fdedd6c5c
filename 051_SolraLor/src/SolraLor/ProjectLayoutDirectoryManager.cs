/*
 * Provides the DESTROY command, which finds a logical device by name among the registry's logical
 * device domains and deregisters it by address. A failed lookup and a deregistration that returns
 * false each print their own message.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;
using System;
using System.Linq;

namespace SolraLor {
    internal sealed class ProjectLayoutDirectoryManager {
        const string NameArg = "name";
        readonly LogicalDevicesRegistry logicalsRegistry;


        internal ProjectLayoutDirectoryManager(LogicalDevicesRegistry logicalsRegistry) {
            this.logicalsRegistry = logicalsRegistry;
        }

        public CmdBase ConnectToolbox => new Cmd("DESTROY", "Destroys a logical device identified by name", Destroy,
            new MandatoryArgument(NameArg, "Name of the logical device to be destroyed.")
        );

        /// <summary>
        /// Holds the requested name so that Matches can be passed as a method group to
        /// FirstOrDefault. The comparison is exact and case-sensitive.
        /// </summary>
        class NameMatcher {
            public string name;

            internal bool Matches(PRIRORA.SolraLor.Domains.Slot slot) => slot.Name == this.name;
        }

        void Destroy(UserArgumentValues args) {
            var capture = new NameMatcher();

            // The out argument writes straight into the matcher's field, so the search below sees
            // the name without a copy.
            if (!args.GetValueForArgument(NameArg, out capture.name))
                return;

            // If several devices share the name, only the first one met while enumerating the
            // registry is destroyed.
            var found = logicalsRegistry.AllLogicalDeviceDomains.FirstOrDefault(capture.Matches);
            if (found == null) {
                Console.WriteLine($"Failed to find logical device with name {capture.name}.");
                return;
            }

            if (logicalsRegistry.DeregisterLogicalDevice(found.Address))
                Console.WriteLine($"Destroyed logical device {capture.name}.");
            else {
                Console.WriteLine($"Failed to destroy known logical device {capture.name}.");
            }
        }
    }
}
