/*
 * Implements the GROUP command, whose three optional arguments select what it does by how many are
 * given. With no group name it lists every group name. With a name alone it lists the group's
 * members by index. With a name and an index it shows one member. With a name, an index and a host
 * it resolves the host and assigns it to that group slot. Any exception is caught and only its
 * message is printed.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Groups;

namespace PRIRORA.SolraLor
{
    [Export(typeof(Command))]
    internal sealed class GroupCommand : Command
    {
        private readonly NetManager _netManager;
        #region Construction

        [ImportingConstructor]
        private GroupCommand([Import] NetManager netManager)
        {
            _netManager = netManager;
        }

        #endregion

        #region Properties

        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd is built on each read of the property.
                return new Cmd("GROUP", "Show groups and assign hosts to groups.",
                    ExecuteGroup,
                    new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                    new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                    new OptionalArgument("host", "The host to assign {0}", HostFormatHelpString));
            }
        }

        #endregion

        #region Methods

        private void ExecuteGroup(UserArgumentValues args)
        {
            try
            {
                string gr;
                if (args.GetValueForArgument("groupName", out gr))
                {
                    int gi;
                    // When the index isn't obtained, the name-only branch below lists the whole
                    // group.
                    if (args.GetInt32ValueForArgument("groupIndex", out gi))
                    {
                        // The int is narrowed to ushort; in an unchecked context, 65537 becomes 1
                        // and -1 becomes 65535.
                        var gridx = new Index((ushort)gi);

                        string host;
                        if (args.GetValueForArgument("host", out host))
                        {
                            // Address.FullyMasked is passed as the fallback, and a fully masked
                            // result is treated as "not resolved".
                            var addr = _netManager.Table.CopyPaneAndJoinDirectory(host, Address.FullyMasked);

                            if (addr.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", host);
                                return;
                            }

                            // The group name and index are paired into a GroupingID, and
                            // AssignToGroup's boolean result picks the message.
                            if (_netManager.Domains.AssignToGroup(addr, new GroupingID(gr, gridx)))
                                Console.WriteLine("Assigned host to group '{0}' index: {1}", gr, gi);
                            else
                                Console.WriteLine("Failed to assign host to group");
                        }
                        else
                        {
                            // Any exception from this lookup, such as for an unknown group or
                            // index, is caught by the handler below.
                            var host2 = _netManager.Domains.GetGroup(gr)[gridx];

                            // The original int is printed here, not the narrowed ushort value.
                            Console.WriteLine("{0}.{1}: {2}", gr, gi, host2.Name);
                        }
                    }
                    else
                    {
                        var machines = _netManager.Domains.GetGroup(gr);

                        foreach (var kvp in machines)
                        {
                            // Each key is the member's index within the group, and each value is
                            // the domain whose Name is shown.
                            Console.WriteLine("{0}: {1}", kvp.Key, kvp.Value.Name);
                        }
                    }
                }
                else
                {
                    var groups = _netManager.Domains.GroupNames;

                    foreach (var g in groups)
                    {
                        Console.WriteLine("{0}", g);
                    }
                }
            }
            catch (Exception x)
            {

                // Only the message is shown, and the command then returns normally.
                Console.WriteLine("Encountered error: {0}", x.Message);
            }
        }

        #endregion
    }
}
