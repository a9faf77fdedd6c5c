/*
 * Implements the STATic console command, which lists static connections from the NetManager table
 * through a ConnectionsPrinter, narrowed by optional end hosts, classification, signal types and
 * redundancy rank. Execute starts from all connections and chains one lazy Where for each
 * criterion given, so the criteria combine with AND and are evaluated only when the printer
 * enumerates the result. The criteria values live in fields of one ConnectionFilter, several of
 * them filled directly by the out parameters of the argument lookups, and its methods serve as the
 * predicates.
 */
namespace SolraLor
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel.Composition;
   using System.Linq;
   using PRIRORA.CmdInterp;
   using PRIRORA.SolraLor;
   using PRIRORA.SolraLor.Connections;
   using PRIRORA.SolraLor.Diagnostics.Connections;
   using PRIRORA.NetworkTypes.IODevice;
   using PRIRORA.UtilsLib;

   /// <summary>
   /// Command protocol that prints info about connections.
   /// </summary>
   [Export(typeof(ConnectionsCommand))]
   internal sealed class StaticConnectionsCommand : ConnectionsCommand
   {
      private const string FromHostID = "A";
      private const string ToHostID = "B";
      private const string ClassificationArgument = "classification";
      private const string SignalArgument = "signal";
      private const string RedundancyArgument = "redundancy";
      private const string VerboseArgument = "verbose";

      private readonly NetManager netManager;
      private readonly ConnectionsPrinter connectionsPrinter;

      [ImportingConstructor]
      private StaticConnectionsCommand([Import] NetManager netManager)
      {
         this.netManager = netManager;
         this.connectionsPrinter = new ConnectionsPrinter(netManager);
      }

      #region Command

      /// <summary>
      /// The command itself as seen by the command line interpreter.
      /// </summary>
      public override CmdBase Cmd
      {
         get
         {
            return new Cmd("STATic", "Show static connections between devices.", Execute,
               new OptionalArgument(FromHostID, "From device {0}.", HostFormatHelpString),
               new OptionalArgument(ToHostID, "To device {0}.", HostFormatHelpString),
               new SwitchValueArgument('c', ClassificationArgument, "Classification of the connection."),
               new SwitchValueArgument('s', SignalArgument, "Signals supported by the connection(s)."),
               new SwitchValueArgument('r', RedundancyArgument, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
               new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary."));
         }
      }

      #endregion

      private void Execute(UserArgumentValues args)
      {
         try
         {
            ConnectionFilter filter = new ConnectionFilter();
            IEnumerable<Connection> result = this.netManager.Table.Connections;

            // Filter by from host if given.
            filter.fromHost = HostID.Default;
            string hostArgument;
            if (args.GetValueForArgument(FromHostID, out hostArgument))
            {
               filter.fromHost = this.netManager.Table.Resolve(hostArgument, Address.FullyMasked).HostID;
               // A from-host that resolves to the fully masked address's host ID is reported as
               // unresolved, and the command ends without a listing.
               if (filter.fromHost.Equals(Address.FullyMasked.HostID))
               {
                  Console.WriteLine("Could not resolve Host '{0}'", hostArgument);
                  return;
               }
               result = result.Where(filter.TerminatesAtFromHost);
            }

            // Filter by to host if given, but make sure that we don't search twice for from host and to host
            // if they are the same.
            string toHostArgument;
            // Unlike the from-host, an empty to-host text counts as not given.
            if (args.GetValueForArgument(ToHostID, out toHostArgument) && toHostArgument.Length > 0)
            {
               ToHostFilter toHostFilter = new ToHostFilter();
               toHostFilter.toHost = this.netManager.Table.Resolve(toHostArgument, Address.FullyMasked).HostID;
               // The to-host filter is added only when the host resolved and differs from the
               // from-host. For example, if A and B name the same host, the same TerminatesAtHost
               // test would be added twice, so only one is kept. An unresolved to-host is dropped
               // without a message, and the listing continues without it.
               if ((!toHostFilter.toHost.Equals(Address.FullyMasked.HostID)) && (!toHostFilter.toHost.Equals(filter.fromHost)))
               {
                  result = result.Where(toHostFilter.Matches);
               }
            }

            // Filter by classification.
            if (args.GetValueForArgument(ClassificationArgument, out filter.classification))
            {
               result = result.Where(filter.MatchesClassification);
            }

            // Filter by signal type.
            if (args.GetEnumValueForArgument(SignalArgument, out filter.signals))
            {
               result = result.Where(filter.CarriesSignals);
            }

            // Filter by redundancy.
            if (args.GetEnumValueForArgument(RedundancyArgument, out filter.redundancy))
            {
               result = result.Where(filter.MatchesRedundancy);
            }

            // Print receives the still-lazy sequence, so errors from the filters surface during
            // printing and land in the catch below.
            bool printVerbose = args.ArgumentIsPresent(VerboseArgument);
            this.connectionsPrinter.Print(result, printVerbose);
         }
         catch (Exception ex)
         {
            Console.WriteLine("Encountered an error printing static connections: {0}", ex.Message);
         }
      }

      private sealed class ConnectionFilter
      {
         public HostID fromHost;
         public string classification;
         public Signals signals;
         public RedundancyRank redundancy;

         internal bool TerminatesAtFromHost(Connection connection)
         {
            // Uses the from-host stored by Execute; this predicate is added only after that host
            // resolved.
            return connection.NetID.TerminatesAtHost(this.fromHost);
         }

         internal bool MatchesClassification(Connection connection)
         {
            // String.Equals with no comparison option compares ordinally, so the case must match
            // too.
            return connection.Classification.ToString().Equals(classification);
         }

         internal bool CarriesSignals(Connection connection)
         {
            return connection.CarriesSignalTypes(signals);
         }

         internal bool MatchesRedundancy(Connection connection)
         {
            return connection.Redundancy.Equals(redundancy);
         }
      }

      private sealed class ToHostFilter
      {
         public HostID toHost;

         internal bool Matches(Connection connection)
         {
            return connection.NetID.TerminatesAtHost(this.toHost);
         }
      }
   }
}
