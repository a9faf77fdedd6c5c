/*
 * Groups the four send commands under one command level that is built once in the constructor. The
 * Cmd property returns that same level on every call, while the individual commands build a new
 * Cmd each time.
 */
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    internal class SendCommandLevel : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
    {
        readonly CmdLevel commandLevel;

        internal SendCommandLevel()
        {
            commandLevel = new CmdLevel("SEND", "Commands that send ConMon messages.");
            commandLevel.AddCmd(new ConMonSendBroadcastCommand().Cmd);
            commandLevel.AddCmd(new ConMonSendControlCommand().Cmd);
            commandLevel.AddCmd(new ConMonSendIdentifyCommand().Cmd);
            commandLevel.AddCmd(new ConMonSendStatusCommand().Cmd);
        }

        public override CmdBase Cmd { get { return commandLevel; } }
    }
}
