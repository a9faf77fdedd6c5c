/*
 * Provides the STate command, which prints a one-row table for the current ConMon client: its name
 * and state, control and monitoring channel settings, subscription counts and limit, and its
 * global subscriptions.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class OptionsEditor : Command
    {
        public OptionsEditor()
        {
        }

        public override CmdBase Cmd => new Cmd(@"STate", @"Show client state.",
            ShowState);

        /// <summary>
        /// Built once and shared by every instance; each column is a lambda run per client when
        /// Tabulate is called, so the row shows the values at the moment ShowState runs.
        /// </summary>
        private static readonly Tabulator<Client> ClientStateTable = new Tabulator<Client>(
            new ColumnDefinition<Client>(@"name", client => client.Name),
            new ColumnDefinition<Client>(@"state", client => client.State),
            new ColumnDefinition<Client>(@"rx ctrl?", client => client.MessagingConfiguration.ReceivingControlMessages.ToCheckMarkString()),
            new ColumnDefinition<Client>(@"rx mon", client => client.MessagingConfiguration.InboundMonitoringChannels.AsString(false, false, @" ")),
            new ColumnDefinition<Client>(@"tx mon", client => client.MessagingConfiguration.OutboundMonitoringChannels.AsString(false, false, @" ")),
            new ColumnDefinition<Client>(@"num subs", client => client.ConfiguredChannelSubscriptions.AllSubscriptions.Length),
            new ColumnDefinition<Client>(@"max subs", client => client.ChannelsSubscriber.MaxSubscriptions),
            new ColumnDefinition<Client>(@"global subs", client => client.ConfiguredGlobalSubscriptions.AllSubscriptions.AsString(false, false, @" ")));

        private void ShowState()
        {
            // The single Client is wrapped in an array because the tabulator takes a sequence of
            // rows.
            Console.WriteLine(ClientStateTable.Tabulate(new[] { Client }, false));
        }
    }
}
