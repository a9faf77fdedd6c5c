/*
 * Provides the GROUP command, which shows groups and assigns hosts to them through the
 * NetManager's Domains. Which of its three optional arguments are present decides the action. With
 * none, it lists every group name. With a group name alone, it lists that group's entries. With a
 * name and an index, it prints the entry at that index. With all three, it assigns the resolved
 * host to that group and index. Any exception is caught and printed as an error line.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// Command to show groups and assign hosts to groups.
    /// </summary>
    internal sealed class ViewHelperActivityQueue
    {
        /// <summary>
        /// Create the GROUP command.
        /// </summary>
        /// <param name="netManager"> The net manager holding the hosts and their groups.</param>
        internal ViewHelperActivityQueue( NetManager netManager)
        {
            this.netManager = netManager;
        }
        public CmdBase FindStore
        {
            get
            {
                return new Cmd (
                    "GROUP" ,
                    "Show groups and assign hosts to groups." ,
                    this.OnGroupCmd ,
                    new OptionalArgument (
                        "groupName" ,
                        "Assign the host to the group of this name (literal string)" ) ,
                    new OptionalArgument (
                        "groupIndex" ,
                        "Give the host this index within the group (int value >= 0)" ) ,
                    new OptionalArgument (
                        "host" ,
                        "The host to assign {0}" ,
                        "(numerical Host ID OR a name string)" ) );
            }
        }

        /// <summary>
        /// Triggered when the user invokes the GROUP command.
        /// </summary>
        private void OnGroupCmd ( UserArgumentValues args )
        {
            try
            {
                string group;
                if ( args.GetValueForArgument (
                        "groupName" ,
                        out group ) )
                {
                    int groupIndex;
                    // When GetInt32ValueForArgument returns false, the host argument is never
                    // read, so a host given without an index just lists the group.
                    if ( args.GetInt32ValueForArgument (
                            "groupIndex" ,
                            out groupIndex ) )
                    {
                        // The Index together with the group name forms the GroupingID used for
                        // assignment. The bare Index is also used on its own to look up a single
                        // entry.
                        Index index = new Index ( ( ushort ) groupIndex );
                        GroupingID groupingId
                            = new GroupingID (
                                group ,
                                index );

                        // Index was given: bring up or set host for (group, index).

                        string domainNameString;
                        if ( args.GetValueForArgument (
                                "host" ,
                                out domainNameString ) )
                        {
                            // The result is checked for being fully masked. A fully masked result
                            // is treated as a name that did not resolve and stops the command
                            // before any assignment.
                            Address address
                                = this.netManager.Table.Resolve (
                                    domainNameString ,
                                    Address.FullyMasked );
                            if ( address.IsFullyMasked )
                            {
                                Console.WriteLine ( "Unable to resolve domain '" + domainNameString + "'" );
                                return;
                            }

                            // AssignToGroup reports whether the assignment took place. A message
                            // is printed in either case.
                            if ( this.netManager.Domains.AssignToGroup (
                                    address ,
                                    groupingId ) )
                            {
                                Console.WriteLine ( string.Format (
                                    "Assigned host to group '{0}' index: {1}" ,
                                    group ,
                                    groupIndex ) );
                            }
                            else
                            {
                                Console.WriteLine ( "Failed to assign host to group" );
                            }
                        }
                        else // No Host -> print
                        {
                            // The group is fetched by name and indexed with the ushort index. Any
                            // exception from this lookup or from reading domain.Name ends up in
                            // the outer catch's message.
                            Domain domain = this.netManager
                                    .Domains
                                    .GetGroup ( group )[ index ];
                            Console.WriteLine ( string.Format (
                                "{0}.{1}: {2}" ,
                                group ,
                                groupIndex ,
                                domain.Name ) );
                        }
                    }
                    else // No Index -> List group
                    {
                        // Each entry is printed as its index followed by its domain name, in the
                        // order in which GetGroup enumerates them.
                        foreach ( KeyValuePair<Index, Domain> part in this.netManager.Domains.GetGroup ( group ) )
                        {
                            Console.WriteLine ( string.Format (
                                "{0}: {1}" ,
                                part.Key ,
                                part.Value.Name ) );
                        }
                    }
                }
                else // no group name given -> list all groups
                {
                    // The ?? turns a null group name into an empty line, so every group still
                    // produces exactly one line.
                    foreach ( string groupName in this.netManager.Domains.GroupNames )
                    {
                        Console.WriteLine ( groupName ?? "" );
                    }
                }
            }
            catch ( Exception ex )
            {
                // Only the exception message is shown, and the command then returns normally.
                Console.WriteLine ( "Encountered error: " + ex.Message );
            }
        }

        private readonly NetManager netManager;
    }
}
