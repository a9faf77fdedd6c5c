/*
 * Adds a "DYN" console command that lists the dynamic ports held in the registry, each with its
 * protocol. Cmd wires the verb and its optional host flag to Execute. Execute builds a deferred
 * port sequence, narrows it to one host when the flag has a value, and prints each port that has a
 * known protocol. Errors, including those raised while the sequence is enumerated, are caught and
 * printed as a single message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;


namespace SolraLor {
	[Export( typeof(ConnectionsCommand) )]
	internal sealed class BookmarkServiceRegistryTree : ConnectionsCommand
	{
		[ImportingConstructor]
		private BookmarkServiceRegistryTree(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry) {
			mNetManager				= netManager;
			mDynamicPortsRegistry	= dynamicPortsRegistry;
		}


		public override ToolbarStream Cmd {
			get	{
                return new CommandVerb("DYN", "Show dynamic connection ports registered against devices.",
					new UpdateScopeCallback(Execute),
					new PathHelper(kHostFlag, "ID of the device to filter by {0}", HostFormatHelpString)
				);
			}
		}


		private void Execute(IEnumerable<Argument> args) {
			try {
                var ports = mDynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();

				// Apply host filter?
				string h;
				// A flag given with an empty value is treated as absent, so every registered port
				// is listed.
				if (args.TryGetFirstArgumentValueByFlag(kHostFlag, out h) && h.Length > 0) {
					var filter = new {
						aFilter = mNetManager.DisconnectDialog.ChangeMemoryAndTestStream(h, Address.FullyMasked).HostID
					};
					// A HostID equal to HostID.Default counts as a failed lookup, so the command
					// stops without printing any port.
					if (filter.aFilter.Equals(HostID.Default)) {
						System.Console.WriteLine("Failed to resolve host {0}.", h);
						return;
					}

                    // The Where is deferred, so the host comparison runs inside the foreach below
                    // and any error it throws is caught there too.
                    ports = ports.Where(x => x.HostID.Equals(filter.aFilter));
				}

				// Display list of dynamic connections and their protocol
                foreach (var port in ports) {
                    var portInfo = port.ToDecoratedString(mNetManager, DecoratedStringFlags.None);
                    CommunicationsProtocol protocol;
                    // A port whose protocol lookup returns false is skipped without a message, so
                    // the output can hold fewer lines than there are ports.
                    if (mDynamicPortsRegistry.GetProtocol(port, out protocol))
                    {
                        System.Console.WriteLine("{0} {1}", portInfo, protocol);
                    }
                }
			}
			catch(Exception e) {
				System.Console.WriteLine("Encountered an error printing connections: {0}", e.Message);
			}
		}


		/// <summary>
		/// The same constant names the flag in Cmd and looks it up in Execute, so both stay in step
		/// if it changes.
		/// </summary>
		private const string kHostFlag = "Id";

		private readonly NetManager mNetManager;
		private readonly DynamicPortsRegistry mDynamicPortsRegistry;
	}
}
