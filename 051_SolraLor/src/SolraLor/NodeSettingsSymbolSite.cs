/*
 * Handles the GROUP command, whose behaviour depends on how many of its three optional arguments
 * are given. With none, it lists every group name. With a group name, it lists that group's
 * members by index. Adding an index shows the single member at that slot, and adding a host as
 * well resolves it through the session manager's table and assigns it to that slot. All work goes
 * through the NetManager's table and domains, and any exception is reported as a console message.
 */
using System;
using System.Collections.Generic;
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Groups;

    /// <summary>
    /// Implementation of the 'GROUP' command.
    /// </summary>
    internal sealed class NodeSettingsSymbolSite
    {
        #region Public methods.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionsManager">Parent I/O Net sessionsManager.</param>
        internal NodeSettingsSymbolSite(NetManager sessionsManager)
        {
            _sessionsManager = sessionsManager;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public CmdBase SaveStream => new Cmd
        (
            "GROUP", "Show groups and assign hosts to groups.", HandleGroupCommand,
            new OptionalArgument
            (
                "groupName",
                "Assign the host to the group of this name (literal string)"
            ),
            new OptionalArgument
            (
                "groupIndex",
                "Give the host this index within the group (int value >= 0)"
            ),
            new OptionalArgument
            (
                "host",
                "The host to assign {0}",
                "(numerical Host ID OR a name string)"
            )
        );

        #endregion

        #region Private methods.

        // Handles 'GROUP' command.
        private void HandleGroupCommand(UserArgumentValues userArgumentValues)
        {
            try
            {
                string groupName;

                // Each inner branch is reached only when the earlier argument was obtained. A host
                // given without a group index is therefore ignored, and the group's members are
                // listed instead.
                if (userArgumentValues.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;

                    if (userArgumentValues.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // The parsed int is cast to ushort to build the slot index, so "GROUP rack
                        // 2" addresses slot 2 of the group named "rack".
                        Index index = new Index((ushort)groupIndex);
                        string hostString;

                        if (userArgumentValues.GetValueForArgument("host", out hostString))
                        {
                            // The client command has more arguments so:
                            //  (1) Convert host to client object.
                            Address hostAddress = _sessionsManager.Table.Resolve(hostString, Address.FullyMasked);

                            if (hostAddress.IsFullyMasked)
                            {
                                Console.WriteLine($"Unable to resolve domain '{hostString}'");
                                return;
                            }

                            //  (2) Assign host to group slot and finish.
                            if (_sessionsManager.Domains.AssignToGroup(hostAddress, new GroupingID(groupName, index)))
                            {
                                Console.WriteLine($"Assigned host to group '{groupName}' index: {groupIndex}");
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            // The client command has no further argument so:
                            //  (1) Get group.
                            Domain groupMember = _sessionsManager.Domains.GetGroup(groupName)[index];

                            //  (2) Show name.
                            Console.WriteLine($"{groupName}.{groupIndex}: {groupMember.Name}");
                        }
                    }
                    else
                    {
                        // The client command has no further argument so:
                        //  (1) Get group then for each member.
                        foreach (KeyValuePair<Index, Domain> member in _sessionsManager.Domains.GetGroup(groupName))
                        {
                            //  (2) Show name.
                            Console.WriteLine($"{member.Key}: {member.Value.Name}");
                        }
                    }
                }
                else
                {
                    // The client command has no further argument so:
                    //  (1) For each group.
                    foreach (string name in _sessionsManager.Domains.GroupNames)
                    {
                        //  (2) Show name.
                        Console.WriteLine(name);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any of the lookups and manager calls in the branches above end
                // here as one printed message instead of propagating.
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }

        #endregion

        #region Private data members.

        private readonly NetManager _sessionsManager;

        #endregion
    }
}
