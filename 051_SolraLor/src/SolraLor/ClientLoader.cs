/*
 * Registers an ADD console command that builds a permission from typed arguments and registers it
 * with the NetManager. The constructor hands AddPermission to the command level as the callback.
 * When ADD runs, AddPermission resolves the two domain arguments to addresses and parses priority,
 * ownership level and an optional control level as enum values. It then passes the assembled
 * Permission to NetManager.Register. Each validation failure prints a message and returns early,
 * so Register is reached only when both addresses resolve and both mandatory enums parse.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Adds a permission adder to the <see cref="NetManager"/>.
    /// </summary>
    class ClientLoader
    {
        /// <summary>
        /// Kept because the ADD callback runs later, when the command is typed, and needs it to
        /// resolve names and register the permission.
        /// </summary>
        readonly NetManager _netManager;

        internal ClientLoader(NetManager netManager,
                              CmdLevel consoleInterpreter)
        {
            _netManager = netManager;

            // The argument names declared here ("appliesTo", "target", "priority", "level",
            // "control") are the exact strings AddPermission reads back, so renaming one here
            // means changing the matching lookup as well.
            consoleInterpreter.AddCmd(new Cmd("ADD",
                                                             "Add a permission to the database.",
                                                             AddPermission,
                                                             new Argument[]
                                                             {
                                                                 new MandatoryArgument("appliesTo",
                                                                              "Domain to which the permission applies {0}",
                                                                              "(numerical Host ID OR a name string)"),
                                                                 new MandatoryArgument("target",
                                                                              "Domain targeted by the permission {0}",
                                                                              "(dot-separated, numerical address OR domain name)"),
                                                                 new MandatoryArgument("priority",
                                                                              "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                                                                 new MandatoryArgument("level",
                                                                              "Level of ownership of the client ('guest' or 'owner')"),
                                                                 new OptionalArgument("control",
                                                                                    "Level of control that client has ('listener' or 'controller'")
                                                             }));
        }

        void AddPermission(UserArgumentValues argsDB)
        {
            try
            {
                string appliesToStr;
                // The success flag is not checked; appliesTo is declared mandatory in the
                // constructor.
                argsDB.GetValueForArgument("appliesTo", out appliesToStr);

                // Numeric host IDs and names both go through DomainName and Resolve. A fully
                // masked address is the failure signal, tested on the next line.
                Address appliesToAddress = _netManager.Resolve(new DomainName(appliesToStr));

                if (appliesToAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'",
                                      appliesToStr);
                    return;
                }

                string targetStr;
                argsDB.GetValueForArgument("target", out targetStr);

                Address targetAddress = _netManager.Resolve(new DomainName(targetStr));

                if (targetAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'",
                                      targetStr);
                    return;
                }

                Priority priority;

                // A false return means the text did not parse as a Priority, and the command stops
                // here without registering anything.
                if (! argsDB.GetEnumValueForArgument("priority", out priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }


                OwnerLevel level;

                if (! argsDB.GetEnumValueForArgument("level", out level))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }


                ControlLevel control;

                // Unlike priority and level, control is optional: when it is absent or fails to
                // parse, the permission falls back to Listener instead of aborting.
                if (! argsDB.GetEnumValueForArgument("control", out control))
                    control = ControlLevel.Listener;


                // Named arguments bind each resolved or parsed value to its Permission parameter,
                // independent of parameter order.
                var permission = new Permission(appliesTo: appliesToAddress,
                                                target: targetAddress,
                                                ownerLevel: level,
                                                priority: priority,
                                                controlLevel: control);

                // Register reports its outcome as a Result. Any value other than Success is
                // printed as-is, so the user sees which result came back.
                Result result = _netManager.Register(permission);

                if (result == Result.Success)
                    Console.WriteLine("Registered permission OK");
                else
                    Console.WriteLine("Failed to register permission: {0}",
                                      result);
         
            }
            catch (Exception e)
            {
                // Any exception from DomainName construction, Resolve or Register is reduced to
                // its message, so the callback returns normally instead of propagating it.
                Console.WriteLine("Encountered an error adding permission: {0}", e.Message);
            }
        }
    }
}
