/*
 * Provides the STate command, which prints a one-row table describing the single ConMon client
 * exposed by DanteAPI. The column layout is built once in a static Tabulator. Each invocation
 * evaluates every column's selector against the current client, so the values are read fresh on
 * each run.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics
{
	internal sealed class StateCommand :
		Command
	{
		#region Self Initializing

		public StateCommand()
		{
		}

		#endregion

		#region Command

		/// <summary>
		/// Channel-list columns are formatted with selectChannel:false, and
		/// ReceivingControlMessages goes through ToCheckMarkString. Adding or removing a column
		/// here changes the table for every call, since this instance is shared.
		/// </summary>
		private static readonly Tabulator<Client> FormatterMachineState = new Tabulator<Client>(
			new ColumnDefinition<Client>("name", select: client => client.Name),
			new ColumnDefinition<Client>("state", select: client => client.State),
			new ColumnDefinition<Client>("rx ctrl?", select: client =>
				client.ChannelRegistrar.ReceivingControlMessages.ToCheckMarkString()),
			new ColumnDefinition<Client>("rx mon",
				select: client => client.ChannelRegistrar.InboundMonitoringChannels.AsString(selectChannel:false)),
			new ColumnDefinition<Client>("tx mon",
				select: client => client.ChannelRegistrar.OutboundMonitoringChannels.AsString(selectChannel:false)),
			new ColumnDefinition<Client>("num subs", select: client => client.NumSubscriptions),
			new ColumnDefinition<Client>("max subs", select: client => client.MaxSubscriptions),
			new ColumnDefinition<Client>("global subs",
				select: client => client.GlobalChannelSubscriber.AllSubscriptions.AsString(selectChannel:false))
		);

		public override CmdBase Cmd => new Cmd(
			"STate", "Show client state.", PrintState);

		private void PrintState()
		{
			// The client is wrapped in an array because Tabulate works on a collection of rows;
			// here there is always exactly one row.
			Console.WriteLine(FormatterMachineState.Tabulate(
				new[] { DanteAPI.ConMonClient }));
		}

		#endregion
	}
}
