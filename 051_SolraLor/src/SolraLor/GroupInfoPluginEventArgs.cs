/*
 * Assembles the CONNections command level from two child commands: DYN, built over the dynamic
 * ports registry, and STATic, built over the network manager. PublishQueue exposes that level so
 * it can be placed into a command tree.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.CmdInterp;

namespace SolraLor
{
	internal class GroupInfoPluginEventArgs
	{
		public const string captionSet = "(dot-separated, numerical address OR domain name)";
		public const string urlInitialized = "(numerical Host ID OR a name string)";

		private readonly CmdLevel connectionsLevel = new CmdLevel("CONNections", "Commands that interrogate connections on the network.");


		internal GroupInfoPluginEventArgs(NetManager networkManager, DynamicPortsRegistry registry, TerminalsPrinter terminalsPrinter)
		{
			var controlSetCmd = new DynamicPortsCmd(networkManager, registry, terminalsPrinter);
			// Each child command is added through its Command property, which builds a new Cmd
			// object on every read.
			connectionsLevel.AddCmd(controlSetCmd.Command);
			
			var pluginStackCmd = new StaticConnectionsCmd(networkManager);
			connectionsLevel.AddCmd(pluginStackCmd.Command);
		}
		
		public CmdBase PublishQueue
		{
			get { return connectionsLevel; }
		}
	}
}
