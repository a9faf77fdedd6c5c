/*
 * GROUP command that reads or changes host grouping through NetManager. With no arguments it lists
 * group names. With a group name it lists that group's members, and adding an index prints the
 * single member at that index. Adding a host as well resolves it to an address and assigns it to
 * that group and index. Any exception is caught and shown as its message.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Groups;

namespace SolraLor
{
    [Export(typeof(Command))]
    internal sealed class GroupCommand : Command
    {
        private readonly NetManager netManager;

        [ImportingConstructor]
        private GroupCommand([Import] NetManager netManager)
        {
            this.netManager = netManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "GROUP",
                    "Show groups and assign hosts to groups.",
                    Execute,
                    new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                    new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                    new OptionalArgument("host", "The host to assign {0}", HostFormatHelpString));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string groupName;
                if (args.GetValueForArgument("groupName", out groupName))
                {
                    int index;
                    // A host is considered only when both groupName and groupIndex are given.
                    // Without a usable index, the whole group is listed even if a host was
                    // supplied.
                    if (args.GetInt32ValueForArgument("groupIndex", out index))
                    {
                        // The help text asks for an int of at least 0. The value is narrowed to
                        // ushort to build the Index, while messages echo the original int.
                        var groupIndex = new Index((ushort)index);

                        string host;
                        if (args.GetValueForArgument("host", out host))
                        {
                            // The host string is resolved through the net table with
                            // Address.FullyMasked as the second argument. A fully masked result is
                            // then treated as an unresolved host, and the command stops.
                            var address = netManager.Table.CopyDomainAndClonePane(
                                host,
                                Address.FullyMasked);
                            if (address.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", host);
                                return;
                            }

                            // The group is identified by its name plus the index. AssignToGroup's
                            // bool result decides which message is printed.
                            if (netManager.Domains.AssignToGroup(
                                address,
                                new GroupingID(groupName, groupIndex)))
                                Console.WriteLine("Assigned host to group '{0}' index: {1}", groupName, index);
                            else
                                Console.WriteLine("Failed to assign host to group");
                        }
                        else
                        {
                            // Without a host, the member at that index is read from the group. Any
                            // exception from this lookup is reported by the catch below.
                            var domain = netManager.Domains.GetGroup(groupName)[groupIndex];
                            Console.WriteLine("{0}.{1}: {2}", groupName, index, domain.Name);
                        }
                    }
                    else
                    {
                        // Prints each entry's Key together with the Name of its domain.
                        foreach (var element in netManager.Domains.GetGroup(groupName))
                            Console.WriteLine("{0}: {1}", element.Key, element.Value.Name);
                    }
                }
                else
                {
                    // With no group name, only the known group names are listed, and groupIndex
                    // and host are never read.
                    foreach (var element in netManager.Domains.GroupNames)
                        Console.WriteLine("{0}", element);
                }
            }
            catch (Exception exc)
            {
                // Exceptions from any branch end here and are shown only as their message.
                Console.WriteLine("Encountered error: {0}", exc.Message);
            }
        }
    }
}
