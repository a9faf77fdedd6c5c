/*
 * Groups connection commands under one CONNections command level. The constructor creates two
 * helper trees from the supplied manager, registry and printer, and registers one command from
 * each in the level. CheckDatabase exposes that level so the caller can attach it.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.CmdInterp;

namespace SolraLor.Connections
{
	/// <summary> Exposes commands to interrogate connections on SolraLor. </summary>
	internal class SymbolAttributeMethodTree
	{
		public const string AddressDescription = "(dot-separated, numerical address OR domain name)";
		public const string HostDescription = "(numerical Host ID OR a name string)";

		private readonly CmdLevel _cluster = new CmdLevel("CONNections", "Commands that interrogate connections on the network.");

		internal SymbolAttributeMethodTree(NetManager solraLor, DynamicPortsRegistry dynamicPortsRegistry, TerminalsPrinter terminalsPrinter)
		{
			{
				// Each block scopes its helper object to itself; only the command it yields is
				// kept, inside _cluster.
				var lineTableMethodTree = new LineTableMethodTree(solraLor, dynamicPortsRegistry, terminalsPrinter);
				_cluster.AddCmd(lineTableMethodTree.SelectDockingPane);
			}

			{
				var packageOptionsMethodTree = new PackageOptionsMethodTree(solraLor);
				_cluster.AddCmd(packageOptionsMethodTree.CopyConnection);
			}
		}

		/// <summary>
		/// Returns the same level object on every read.
		/// </summary>
		public CmdBase CheckDatabase => _cluster;
	}
}
