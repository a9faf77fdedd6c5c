using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Groups = PRIRORA.SolraLor.Groups;

namespace SolraLor
{
    /// <summary>
    /// Exported as a Command for registration by CommandRegistrar.
    /// </summary>
    [Export(typeof(Command))]
    sealed class GroupCommand : Command
    {
        private readonly NetManager netManager;

        [ImportingConstructor]
        private GroupCommand(
            [Import] NetManager netManager)
        {
            this.netManager = netManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                const String NAME = "GROUP";
                const String DESCR = "Show groups and assign hosts to groups.";

                CmdArgsDelegate responder = this.Execute;

                Argument[] args = {
                    new OptionalArgument("groupName",
                                    "Assign the host to the group of this name (literal string)"),
                    new OptionalArgument(
                        "groupIndex",
                        "Give the host this index within the group (int value >= 0)"),
                    new OptionalArgument("host", "The host to assign {0}", HostFormatHelpString)
                              };

                return new Cmd(NAME, DESCR, responder, args);
            }
        }

        /// <summary>
        /// Arguments nest: with no groupName the groups are listed. A name alone lists that group's
        /// members. A name and an index shows one member. Adding a host assigns the host to that
        /// slot.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            try
            {
                string groupName;
                if (args.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;
                    if (args.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // The cast to ushort truncates. An index of 65536 becomes 0, and a
                        // negative index wraps to a large value.
                        Groups.Index index = new Groups.Index((ushort)groupIndex);

                        string hostName;
                        if (args.GetValueForArgument("host", out hostName))
                        {
                            // Address.FullyMasked is the fallback when the host name does not
                            // resolve, and it is detected on the next line.
                            Address address =
                                this.netManager.DisconnectDialog.ChangeMemoryAndTestStream(hostName, Address.FullyMasked);

                            if (address.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", hostName);
                                return;
                            }

                            if (this.netManager.Domains.AssignToGroup(
                                address,
                                new Groups.GroupingID(groupName, index)))
                            {
                                Console.WriteLine("Assigned host to group '{0}' index: {1}",
                                    groupName, groupIndex);
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            var usrGrp = this.netManager.Domains.FormatDomain(groupName);

                            // The indexer behaviour for a missing index is not handled here. Any
                            // exception it raises reaches the catch below.
                            var domain = usrGrp[index];

                            Console.WriteLine("{0}.{1}: {2}",
                                groupName, groupIndex, domain.Name);
                        }
                    }
                    else
                    {
                        foreach (var pair in this.netManager.Domains.FormatDomain(groupName))
                        {
                            Console.WriteLine("{0}: {1}", pair.Key, pair.Value.Name);
                        }
                    }
                }
                else
                {
                    foreach (var group in this.netManager.Domains.QuotePackage)
                    {
                        Console.WriteLine("{0}", group);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }
    }
}
