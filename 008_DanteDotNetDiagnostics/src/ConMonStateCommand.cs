/*
 * Prints a one-row table describing the shared ConMon client. The row shows its name and state,
 * whether it receives control messages, and its inbound and outbound monitoring channels. It also
 * shows how many device subscriptions it holds against its maximum, and its global subscriptions.
 * The table layout is built once and reused on every "STate" call.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

using PRIRORA.UtilsLib;

using Client = PRIRORA.DanteDotNet.ConMon.Client;
using Command = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ConMonStateCommand : Command
    {
        #region Command

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                        "STate"
                    , "Show client state."
                    , PrintState
                    );
            }
        }

        #endregion Command

        #region helper routines
        /// <summary>
        /// Each column pairs a header with a lambda over Client. The lambdas read the client only
        /// when the table is rendered, so the values reflect the moment PrintState runs.
        /// </summary>
        static readonly Tabulator<Client> tabulator = new Tabulator<Client>(
                  new ColumnDefinition<Client>("name", client => client.Name)
                , new ColumnDefinition<Client>("state", client => client.State)
                , new ColumnDefinition<Client>("rx ctrl?", client => client.ChannelRegistrar.ReceivingControlMessages.ToCheckMarkString())
                , new ColumnDefinition<Client>("rx mon", client => client.ChannelRegistrar.InboundMonitoringChannels.AsString(false, false))
                , new ColumnDefinition<Client>("tx mon", client => client.ChannelRegistrar.OutboundMonitoringChannels.AsString(false, false))
                , new ColumnDefinition<Client>("num subs", client => client.DeviceChannelSubscriber.AllSubscriptions.Length)
                , new ColumnDefinition<Client>("max subs", client => client.DeviceChannelSubscriber.MaxSubscriptions)
                , new ColumnDefinition<Client>("global subs", client => client.GlobalChannelSubscriber.AllSubscriptions.AsString(false, false))
            );

        /// <summary>
        /// Wraps the single DanteAPI.ConMonClient in an array because the tabulator takes a
        /// sequence of rows.
        /// </summary>
        void PrintState()
        {
            System.Console.WriteLine(tabulator.Tabulate(new[] { DanteAPI.ConMonClient }));
        }
        #endregion
    }
}
