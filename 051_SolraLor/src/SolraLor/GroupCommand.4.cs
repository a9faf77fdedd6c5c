/*
 * Provides the GROUP command, whose action depends on how many of its optional arguments are
 * given. With no groupName it lists group names. With only a groupName it lists that group's
 * entries. Adding a groupIndex shows the domain at that index, and adding a host as well resolves
 * that host and assigns it to the group at that index. Any exception is caught and only its
 * message is printed.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Groups;
using PRIRORA.Severity;

namespace SolraLor
{
    [Export(typeof(Command))]
    internal sealed class GroupCommand : Command
    {
        private readonly NetManager netManager;

        [ImportingConstructor]
        private GroupCommand([Import]NetManager netManager)
        {
            this.netManager = netManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("GROUP",
                    "Show groups and assign hosts to groups.",
                    ExecuteGroup,
                    new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                    new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                    new OptionalArgument("host", "The host to assign {0}", HostFormatHelpString));
            }
        }

        /// <summary>
        /// Each nested argument check narrows the action. A later argument is read only when every
        /// earlier one was obtained.
        /// </summary>
        private void ExecuteGroup(UserArgumentValues args)
        {
            try
            {
                string groupName;
                if (args.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;
                    // When this returns false, the whole group is listed instead, and host is
                    // never read.
                    if (args.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // The cast to ushort is not range-checked here. In an unchecked context,
                        // -1 becomes 65535 and 70000 becomes 4464.
                        var index = new Index((ushort)groupIndex);
                        string hostValue;
                        if (args.GetValueForArgument("host", out hostValue))
                        {
                            var address = netManager.NavigateCondition.CleanMemoryAndDisconnectNetwork(hostValue, Address.FullyMasked);
                            // A fully masked result, the same value passed as the second argument,
                            // is taken to mean that the host could not be resolved.
                            if (address.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", hostValue);
                                return;
                            }
                            // The bool from AssignToGroup picks the message. The message prints
                            // the original int groupIndex, not the cast value.
                            if (netManager.Domains.AssignToGroup(address, new GroupingID(groupName, index)))
                                Console.WriteLine("Assigned host to group '{0}' index: {1}", groupName, groupIndex);
                            else
                                Console.WriteLine("Failed to assign host to group");
                        }
                        else
                        {
                            // Like every other exception in this method, any error thrown by the
                            // group lookup or its indexer ends in the catch below.
                            var domain = netManager.Domains.GetGroup(groupName)[index];
                            Console.WriteLine("{0}.{1}: {2}", groupName, groupIndex, domain.Name);
                        }
                    }
                    else
                    {
                        // Prints one line per entry, as its Key followed by the name of its
                        // domain.
                        foreach (var info in netManager.Domains.GetGroup(groupName))
                        {
                            Console.WriteLine("{0}: {1}", info.Key, info.Value.Name);
                        }
                    }
                }
                else
                {
                    // Reached when groupName is absent. groupIndex and host are then ignored even
                    // if given.
                    foreach (var name in netManager.Domains.GroupNames)
                    {
                        Console.WriteLine("{0}", name);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is shown, so the exception type and stack trace are dropped.
                Console.WriteLine("Encountered error: {0}", ex.Message);
            }
        }
    }
}
