using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using Groups = PRIRORA.SolraLor.Groups;

namespace SolraLor;

/// <summary>
///     Provides command line support for showing groups and assigning hosts to groups.
/// </summary>
internal sealed class QueueQueueDriveConverter
{

    /// <summary>
    ///     Initializes a new instance of the <see cref="QueueQueueDriveConverter"/> class.
    /// </summary>
    /// <param name="netManager">The object providing core network functionality.</param>
    internal QueueQueueDriveConverter(NetManager netManager) => this.netManager = netManager;


    /// <summary>
    ///     Assigns hosts to groups and prints the entries of groups to the standard output.
    /// </summary>
    /// <value>
    ///     A command to assign hosts to groups and print the entries of groups.
    /// </value>
    public CmdBase AddCommand
    {
        get
        {
            // These names must match the strings looked up in executeGroupCommand; the lookups
            // there use literals rather than these constants.
            const string groupName = "groupName", groupIndex = "groupIndex", host = "host";


            return new Cmd(
                "GROUP",
                "Show groups and assign hosts to groups.",
                executeGroupCommand,
                new OptionalArgument(
                    groupName,
                    "Assign the host to the group of this name (literal string)"),
                new OptionalArgument(
                    groupIndex, "Give the host this index within the group (int value >= 0)"),
                new OptionalArgument(host, "The host to assign {0}", "(numerical Host ID OR a name string)"));
        }
    }


    /// <summary>
    ///     The object providing core network functionality. This holds the same value as
    ///     <see cref="NetManager.Instance"/>.
    /// </summary>
    private readonly NetManager netManager;


    /// <summary>
    ///     This is the implementation of the callback behavior for the command created by
    ///     <see cref="AddCommand"/>.
    /// </summary>
    /// <param name="arguments">
    ///     The named command-line arguments provided by the user.
    /// </param>
    private void executeGroupCommand(UserArgumentValues arguments)
    {
        try
        {
            if (arguments.GetValueForArgument("groupName", out string groupName))
            {
                if (arguments.GetInt32ValueForArgument(
                    "groupIndex",
                    out int groupIndex)) // If both "group-name" and "group-index" are specified.
                {
                    // The cast to ushort wraps silently, so a negative value or one above 65535
                    // gives a different index, for example 65536 becomes 0.
                    var index = new Groups.Index((ushort)groupIndex);

                    // If the "host" is specified, then we're asked to assign the specified host to the group.


                    if (arguments.GetValueForArgument("host", out string host))
                    {
                        // The resolver returns Address.FullyMasked when it fails, which is the
                        // value checked on the next lines.
                        var address = netManager.Table.Resolve(host, Address.FullyMasked);

                        if (address.IsFullyMasked)
                        {
                            Console.WriteLine(
                                "Unable to resolve domain '" + host + "'");

                            return;
                        }


                        if (netManager.Domains.AssignToGroup(address, new Groups.GroupingID(groupName, index)))
                        {
                            Console.WriteLine(
                                $"Assigned host to group '{groupName}' index: {groupIndex}");
                        }
                        else
                        {
                            Console.WriteLine("Failed to assign host to group");
                        }
                    }


                    else // We're asked to print out the entry of the index of the group name.
                    {
                        // An unknown group or index throws here, and the catch below prints its
                        // message.
                        var group = netManager.Domains.GetGroup(groupName)[index];

                        Console.WriteLine($"{groupName}.{groupIndex}: {group.Name}");
                    }
                }
                else
                {
                    // If we're asked to print out the whole list of entries for a single group name.
                    foreach (var pair in netManager.Domains.GetGroup(groupName))
                    {
                        Console.WriteLine($"{pair.Key}: {pair.Value.Name}");
                    }
                }
            }
            else
            {
                // If we're asked to print out a list of all the group names.
                foreach (var name in netManager.Domains.GroupNames)
                {
                    // A null name is printed as an empty line rather than being skipped.
                    Console.WriteLine(name ?? "");
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure in the command is reported on the console and not thrown, so the
            // interpreter keeps running.
            Console.WriteLine("Encountered error: " + ex.Message);
        }
    }

}
