/*
 * Builds the SUBscriptions command level once in the constructor. It adds the commands of AddinSet
 * and TemplateList, followed by PrintDevice, PrintGlobal, SUBscribe and UNSUBscribe, and returns
 * that single level from Cmd.
 */
using PRIRORA.CmdInterp;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Class holding commands to configure subscriptions.
    /// </summary>
    internal sealed class ConMonSubscriptionSettings : ConMonCommand
    {
        private readonly CmdLevel commandLevel;


        internal ConMonSubscriptionSettings()
        {
            commandLevel = new CmdLevel("SUBscriptions", "Commands that configure subscriptions");
            commandLevel.AddCmd(new AddinSet().Cmd);
            commandLevel.AddCmd(new TemplateList().Cmd);
            commandLevel.AddCmd(new ConMonPrintDeviceCommand().Cmd);
            commandLevel.AddCmd(new ConMonPrintGlobalCommand().Cmd);
            commandLevel.AddCmd(new ConMonSubscribeCommand().Cmd);
            commandLevel.AddCmd(new ConMonUnsubscribeCommand().Cmd);
        }

        public override CmdBase Cmd => commandLevel;
    }
}
