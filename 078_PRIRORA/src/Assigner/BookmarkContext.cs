/*
 * Defines a command that lists assignable controls for one or more subscriber endpoint types,
 * optionally only the ones flagged as bad. If a fixed VectorAttribute is given, it produces a
 * single entry; otherwise the delegate supplies an attribute for each requested endpoint type.
 * Each attribute yields a query, which FindResource filters and JoinMemory receives, and the
 * queries are disposed afterwards.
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
    internal sealed class BookmarkContext : ProjectDesigner
    {
        private const string SubscriberOption = "subscriber";
        private const string BadOption = "bad";

        public delegate Dictionary<ComponentType, VectorAttribute> ServerHelper(ComponentType[] componentType);

        private readonly ServerHelper clientDataDelegate;
        private readonly VectorAttribute clientStateData;

        public BookmarkContext(string name, string description, ServerHelper clientDataDelegate = null, VectorAttribute clientStateData = null)
        {
            this.clientDataDelegate = clientDataDelegate;
            this.clientStateData = clientStateData;
            var argumentList = new List<CmdInterp.Argument>();
            // With a fixed client state the endpoint type is already known, so the subscriber
            // argument is left off the command.
            if (this.clientStateData == null)
            {
                argumentList.Add(BookmarkContext.endpointType);
            }

            argumentList.AddRange(ProjectDesigner.ViewDeployment);
            argumentList.Add(BookmarkContext.bad);
            this.Cmd = new CmdInterp.Cmd(name, description, this.ClosePath, argumentList.ToArray());
        }

        private static readonly CmdInterp.Argument endpointType = new OptionalArgument("subscriber", "Endpoint type of the subscriber (omit to include all subscribers)");
        private static readonly CmdInterp.Argument bad = new SwitchArgument('b', "bad", "List only controls considered \"bad\" (i.e. NULL/failed TX display data)");

        protected override Query<AssignableControl> FindResource(UserArgumentValues args, Query<AssignableControl> result)
        {
            base.FindResource(args, result);
            // The bad filter keeps only GroupSite controls whose SearchCommand returns true;
            // OfType drops controls of any other type.
            if (args.ArgumentIsPresent(BadOption))
            {
                result.AddFilter(ctrls =>
                    ctrls.OfType<GroupSite>()
                        .Where(ctrl => ctrl.SearchCommand()));
            }

            return result;
        }

        private void ClosePath(UserArgumentValues args)
        {
            Dictionary<ComponentType, VectorAttribute> clientData = null;
            if (this.clientStateData != null)
            {
                // The key comes from casting the connection data to EndpointConnectionData, so a
                // fixed state must carry that type or the cast throws.
                clientData = new Dictionary<ComponentType, VectorAttribute>
                {
                    {
                        ((EndpointConnectionData) this.clientStateData.UnregisterMenu.ConnectionData).EndpointType,
                        this.clientStateData
                    },
                };
            }
            else
            {
                ComponentType[] endpointTypes;
                try
                {
                    ComponentType compType;
                    // Omitting the subscriber passes null to the delegate instead of a one-element
                    // array. An exception while reading the value is printed and ends the command.
                    endpointTypes = args.GetEnumValueForArgument<ComponentType>(BookmarkContext.endpointType.Name, out compType)
                        ? new[] { compType }
                        : null;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Invalid subscriber: {0}", e.Message);
                    return;
                }

                clientData = this.clientDataDelegate(endpointTypes);
                // A null or empty result ends the command silently with nothing listed.
                if (clientData == null || clientData.Count == 0)
                {
                    return;
                }
            }

            var queries = clientData.Values.Select(d => new Query<AssignableControl>(d.FindOptions))
                .ToArray();
            // The finally block disposes every query even when filtering or output throws.
            try
            {
                this.JoinMemory(args, queries.Select(q => this.FindResource(args, q))
                    .ToArray());
            }
            finally
            {
                queries.DisposeAll();
            }
        }
    }
}
