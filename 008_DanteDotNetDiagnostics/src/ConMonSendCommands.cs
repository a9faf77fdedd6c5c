/*
 * Builds the SEND command level once in the constructor and registers the BROADcast, CONTrol,
 * IDentify and STATus commands beneath it. Every read of Cmd returns that same level object.
 */
using PRIRORA.CmdInterp;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Class holding commands that send ConMon messages.
    /// </summary>
    internal class ConMonSendCommands : ConMonCommand
    {
        private readonly CmdLevel commandLevel;

        internal ConMonSendCommands()
        {
            commandLevel = new CmdLevel("SEND", "Commands that send ConMon messages.");
            commandLevel.AddCmd(new ConMonBroadcastCommand().Cmd);
            commandLevel.AddCmd(new ConMonControlCommand().Cmd);
            commandLevel.AddCmd(new ConMonIdentifyCommand().Cmd);
            commandLevel.AddCmd(new ConMonStatusCommand().Cmd);
        }

        public override CmdBase Cmd => commandLevel;
    }
}
