/*
 * Collects five subscription commands, among them global unsubscribe, print, subscribe and
 * unsubscribe, under one "SUBscriptions" command level built once in the constructor; Cmd returns
 * that same level each time, and each command object serves only to supply its Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ToolbarHelper : Command
    {
        private readonly CmdLevel subscriptionsLevel;

        internal ToolbarHelper()
            : base()
        {
            subscriptionsLevel = new CmdLevel("SUBscriptions", "Commands that configure subscriptions");

            subscriptionsLevel.AddCmd(new SolutionStream().Cmd);
            subscriptionsLevel.AddCmd(new GlobalUnsubscribeCommand().Cmd);
            subscriptionsLevel.AddCmd(new PrintSubscriptionsCommand().Cmd);
            subscriptionsLevel.AddCmd(new SubscribeCommand().Cmd);
            subscriptionsLevel.AddCmd(new UnsubscribeCommand().Cmd);
        }

        public override CmdBase Cmd
        {
            get
            {
                return subscriptionsLevel;
            }
        }
    }
}
