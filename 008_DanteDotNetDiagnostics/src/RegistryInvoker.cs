/*
 * Collects the broadcast, control, identify and status send commands under one "SEND" command
 * level, built once in the constructor; Cmd returns that same level each time, and each command
 * object serves only to supply its Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal class RegistryInvoker : Command
    {
        private readonly CmdLevel sendLevel;

        internal RegistryInvoker()
            : base()
        {
            sendLevel = new CmdLevel("SEND", "Commands that send ConMon messages.");

            sendLevel.AddCmd(new SendBroadcastCommand().Cmd);
            sendLevel.AddCmd(new SendControlCommand().Cmd);
            sendLevel.AddCmd(new IdentifyCommand().Cmd);
            sendLevel.AddCmd(new SendStatusCommand().Cmd);
        }

        public override CmdBase Cmd
        {
            get
            {
                return sendLevel;
            }
        }
    }
}
