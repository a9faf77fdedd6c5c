/*
 * Implements the DYN console command, which prints the dynamic ports registered in the injected
 * DynamicPortsRegistry through the shared TerminalsPrinter, optionally keeping only the terminals
 * of one host. The host ID text is resolved through the NetManager table, and a HostFilter
 * instance holds the resolved ID for a lazy Where predicate.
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

   /// <summary>
   /// Command protocol that prints info about registered dynamic ports.
   /// </summary>
   [Export(typeof(ConnectionsCommand))]
   internal sealed class DynamicPortsCommand : ConnectionsCommand
   {
      private const string IdArgument = "Id";

      private readonly NetManager netManager;
      private readonly DynamicPortsRegistry dynamicPortsRegistry;
      private readonly TerminalsPrinter terminalsPrinter;

      [ImportingConstructor]
      private DynamicPortsCommand([Import] NetManager netManager,
         [Import] DynamicPortsRegistry dynamicPortsRegistry,
         [Import] TerminalsPrinter terminalsPrinter)
      {
         this.netManager = netManager;
         this.dynamicPortsRegistry = dynamicPortsRegistry;
         this.terminalsPrinter = terminalsPrinter;
      }

      #region Command

      /// <summary>
      /// The command itself as seen by the command line interpreter.
      /// </summary>
      public override CmdBase Cmd
      {
         get
         {
            return new Cmd("DYN", "Show dynamic connection ports registered against devices.", Execute,
               new OptionalArgument(IdArgument, "ID of the device to filter by {0}", HostFormatHelpString));
         }
      }

      #endregion

      private void Execute(UserArgumentValues args)
      {
         try
         {
            // The sequence stays lazy, so the optional filter is evaluated only inside Print, and
            // errors raised while enumerating there still reach the catch below.
            IEnumerable<Terminal> terminals = this.dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();
            string id;
            
            // Filter by host ID.
            if (args.GetValueForArgument(IdArgument, out id) && id.Length > 0)
            {
               HostFilter filter = new HostFilter();
               filter.hostID = this.netManager.Table.CopyPaneAndJoinDirectory(id, Address.FullyMasked).HostID;
               // A resolved ID equal to HostID.Default is taken as a failure, and only the error
               // message is printed.
               if (filter.hostID.Equals(HostID.Default))
               {
                  Console.WriteLine("Failed to resolve host {0}.", id);
                  return;
               }
               terminals = terminals.Where(filter.Matches);
            }

            this.terminalsPrinter.Print(terminals);
         }
         catch (Exception ex)
         {
            Console.WriteLine("Encountered an error printing connections: {0}", ex.Message);
         }
      }

      private sealed class HostFilter
      {
         public HostID hostID;

         /// <summary>
         /// Compares the terminal's host with the ID resolved in Execute, using Equals.
         /// </summary>
         internal bool Matches(Terminal terminal)
         {
            return terminal.HostID.Equals(this.hostID);
         }
      }
   }
}
