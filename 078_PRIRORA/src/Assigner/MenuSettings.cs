/*
 * Defines a command that lists proxy functions per remote server, optionally only disconnected or
 * unassigned ones. A fixed SelectionAttribute gives one server; otherwise the delegate returns one
 * attribute per requested server location. Each attribute's JoinServer feeds a query that
 * JoinMemory filters, and then all queries go to ClosePath together. The queries are disposed
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.Assigner
{
    internal sealed class MenuSettings : PaneResolver
    {
        private const string ServerOption = "remote server";
        private const string DisconnectedOption = "disconnected";
        private const string UnassignedOption = "unassigned";

        public delegate Dictionary<ServerLocation, SelectionAttribute> XmlFileType(ServerLocation[] locations);

        private readonly XmlFileType manageSelection;
        private readonly SelectionAttribute serverState;

        public MenuSettings(string name, string description, XmlFileType manageSelection = null, SelectionAttribute serverState = null)
        {
            this.manageSelection = manageSelection;
            this.serverState = serverState;
            var argumentList = new List<CmdInterp.Argument>();
            // A fixed server state makes the server argument unnecessary, so the command does not
            // offer it.
            if (serverState == null)
            {
                argumentList.Add(MenuSettings.server);
            }

            argumentList.AddRange(PaneResolver.FindOptions);
            argumentList.AddRange(
                new CmdInterp.Argument[]
                {
                    MenuSettings.disconnected,
                    MenuSettings.unassigned,
                });
            this.Cmd = new CmdInterp.Cmd(name, description, this.IncreaseToolbar, argumentList.ToArray());
        }

        private static readonly CmdInterp.Argument server = new OptionalArgument("remote server", "Name of the remote server (omit to include all remote servers).");
        private static readonly CmdInterp.Argument disconnected = new SwitchArgument('d', "disconnected", "Show only proxy functions that are disconnected.");
        private static readonly CmdInterp.Argument unassigned = new SwitchArgument('u', "unassigned", "Show only proxy functions that are unassigned.");

        protected override Query<AssignableFunction> JoinMemory(UserArgumentValues args, Query<AssignableFunction> query)
        {
            // Base filters are added first; each switch that is present then adds its own filter
            // on top.
            base.JoinMemory(args, query);
            if (args.ArgumentIsPresent(MenuSettings.DisconnectedOption))
            {
                // Disconnected means ChangeImage is -1 or JoinStream returns true. OfType drops
                // any function that is not a RegistryStream.
                query.AddFilter(funcs =>
                    funcs.OfType<RegistryStream>()
                        .Where(func => func.ChangeImage == -1 || func.JoinStream()));
            }

            if (args.ArgumentIsPresent(MenuSettings.UnassignedOption))
            {
                // Unassigned means AllocateAssistant is 0; here too, functions that are not a
                // RegistryStream are dropped.
                query.AddFilter(funcs =>
                    funcs.OfType<RegistryStream>()
                        .Where(func => func.AllocateAssistant == 0));
            }

            return query;
        }

        private void IncreaseToolbar(UserArgumentValues args)
        {
            Dictionary<ServerLocation, SelectionAttribute> serverState;
            if (this.serverState != null)
            {
                // The single key is taken from the fixed state's own ServerLocationFromClient.
                serverState = new Dictionary<ServerLocation, SelectionAttribute>
                {
                    {
                        this.serverState.UnregisterDisk.ServerLocationFromClient,
                        this.serverState
                    },
                };
            }
            else
            {
                try
                {
                    ServerLocation location;
                    // With no server argument the delegate receives null, otherwise a one-element
                    // array. The try block covers both reading the value and the delegate call, so
                    // an exception from either is printed and ends the command.
                    serverState = this.manageSelection(args.GetEnumValueForArgument<ServerLocation>(MenuSettings.server.Name, out location)
                        ? new[] { location }
                        : null);
                    // Only null ends the command here. An empty dictionary still reaches
                    // ClosePath, with an empty array of queries.
                    if (serverState == null)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Invalid server: {0}", e.Message);
                    return;
                }
            }

            var queries = serverState.Values.Select(si => new Query<AssignableFunction>(si.JoinServer))
                .ToArray();
            try
            {
                this.ClosePath(args, queries.Select(q => this.JoinMemory(args, q))
                    .ToArray());
            }
            finally
            {
                // This runs even if filtering or output throws, and releases every query built
                // above.
                queries.DisposeAll();
            }
        }
    }
}
