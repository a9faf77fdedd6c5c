/*
 * Implements the DESTROY diagnostic command, which removes one logical device by name. Execute
 * reads the mandatory name straight into a NameMatcher and finds the first logical device slot
 * whose Name equals it. It then deregisters that slot's Address and prints whether the lookup and
 * the removal succeeded.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Logicals;

namespace PRIRORA.SolraLor.Diagnostics.Logicals
{
    [Export(typeof(LogicalsCommand))]
    internal sealed class DestroyLogicalDeviceCommand : LogicalsCommand
    {
        private const string NameArgument = "name";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;

        [ImportingConstructor]
        private DestroyLogicalDeviceCommand ([Import]LogicalDevicesRegistry logicalDevicesRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
        }

        public override CmdInterp.CmdBase Cmd
        {
            get
            {
                var name = "DESTROY";
                var description = "Destroys a logical device identified by name";
                var callback = new CmdInterp.CmdArgsDelegate(Execute);
                var arguments = new CmdInterp.Argument[]
                            {
                                  new CmdInterp.MandatoryArgument (NameArgument,"Name of the logical device to be destroyed."),
                            };
                return new CmdInterp.Cmd(name, description, callback, arguments);
            }
        }

        private void Execute (CmdInterp.UserArgumentValues args)
        {
            var matcher = new NameMatcher();
            // The out argument writes the name directly into the matcher's field, which the
            // predicate below reads. A missing argument ends the command with no output.
            if (!args.GetValueForArgument(NameArgument, out matcher.name)) return;

            SolraLor.Domains.Slot found;
            
            // The comparison is case-sensitive ordinal string equality. If several slots share the
            // name, only the first in enumeration order is destroyed.
            found = logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault(matcher.Matches);
            if (found == null)
            {
                Console.WriteLine("Failed to find logical device with name {0}.", matcher.name);
                return;
            }

            // A false return means the slot was found but not removed, which is reported
            // separately from the not-found case.
            if (logicalDevicesRegistry.DeregisterLogicalDevice(found.Address))
            {
                Console.WriteLine("Destroyed logical device {0}.", matcher.name);

            }
            else
            {
                Console.WriteLine("Failed to destroy known logical device {0}.", matcher.name);
            }
        }

        /// <summary>
        /// Holds the requested name so that Matches can serve as a plain predicate for
        /// FirstOrDefault.
        /// </summary>
        private sealed class NameMatcher
        {
            public string name;

            public NameMatcher()
            {
            }

            public bool Matches (SolraLor.Domains.Slot slot)
            {
                return slot.Name == this.name;
            }
        }
    }
}
