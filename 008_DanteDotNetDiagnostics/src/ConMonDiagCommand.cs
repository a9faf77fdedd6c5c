/*
 * Exported through MEF as an ICommand, this class builds a "Conmon" command level once, in its
 * constructor, and fills it with ten subcommands. It then hands that level to whichever parent
 * level calls AddToLevel. Each subcommand's Cmd property is read exactly once here, so the level
 * keeps the Cmd objects created at construction.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using MEF = System.ComponentModel.Composition;

// ReSharper disable CheckNamespace
namespace DanteDotNet.Diagnostics
{
	[MEF.Export(typeof(ICommand))]
	internal class ConMonDiagCommand : ICommand
	{
		#region Self Initializing

		private ConMonDiagCommand()
		{
			cmd = new CmdLevel(@"Conmon", @"ConMon commands");

			//Root
			cmd.AddCmd(new StateCommand().Cmd);
			cmd.AddCmd(new DiagSummaryThreadCommand().Cmd);
			cmd.AddCmd(new ManagerCommand().Cmd);
			cmd.AddCmd(new DirectionsCommand().Cmd);
			cmd.AddCmd(new ChannelsCommand().Cmd);
			cmd.AddCmd(new ProfilerCommand().Cmd);
			cmd.AddCmd(new ClientCollection().Cmd);
			cmd.AddCmd(new PartitionToken().Cmd);
			cmd.AddCmd(new NodeService().Cmd);
			cmd.AddCmd(new StreamSettings().Cmd);
		}

		#endregion

		#region ICommand

		private readonly CmdLevel cmd;

		void ICommand.AddToLevel(CmdLevel cmdLevel)
		{
			// The same CmdLevel instance is added on every call, because it is built only once per
			// ConMonDiagCommand object.
			cmdLevel.AddCmd(cmd);
		}

		#endregion
	}
}
