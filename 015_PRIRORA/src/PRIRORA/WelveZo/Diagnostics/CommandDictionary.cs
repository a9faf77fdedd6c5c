/*
 * Gathers every exported Command through composition into one PRIRORA command level and exports
 * that level as an ICommand, so a host calls AddToLevel to attach it beneath its own level.
 * Construction also subscribes to the message handler's instructions and traces each one received.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.Severity;
using static System.Diagnostics.TraceEventType;

namespace PRIRORA.WelveZo.Diagnostics
{
    [Export(typeof(ICommand))]
    internal class CommandDictionary : ICommand
    {
        /// <summary>
        /// Shared by all instances; each received instruction is written here at Information
        /// severity.
        /// </summary>
        private static readonly System.Diagnostics.TraceSource trace = new SeverityTraceSource(nameof(WelveZo) + '.' + nameof(Diagnostics));
        
        private readonly CmdLevel priroraLevel;

        [ImportingConstructor]
        public CommandDictionary([ImportMany] IEnumerable<Command> commands)
        {
            // The subscription is made once per constructed dictionary and is not removed here.
            MessageHandler.Instance.ReceivedInstruction += OnReceivedInstruction;

            this.priroraLevel = new CmdLevel("PRIRORA", "PRIRORA vendor ConMon commands");
            // Each imported command adds the Cmd its BuildCmd getter returns, so any imported
            // command whose getter throws, such as one derived from NotSupportedCommand, makes
            // construction fail.
            foreach (var command in commands)
                this.priroraLevel.AddCmd(command.BuildCmd);
        }

        private void OnReceivedInstruction(object sender, InstructionEventArgs e)
        {
            trace.TraceEvent(Information, 0, "PRIRORA Vendor message handler got {0} instruction on {1} channel: {2}"
                                                  , e.Direction, e.ChannelType, e.Instruction);
        }

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(priroraLevel);
        }
    }
}
