/*
 * Builds the PRIRORA ConMon command level. MEF creates it as an ICommand export and passes in
 * every exported Command, and the constructor adds each command's BuildCmd to one level, which
 * AddToLevel later nests into the host's tree. Construction also subscribes to the shared
 * MessageHandler, so each received vendor instruction is traced.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.Severity;
using Command = PRIRORA.WelveZo.Diagnostics.Command;

namespace WelveZo.Diagnostics
{
    [Export(typeof(ICommand))] internal class PriroraConmon : ICommand
    {
        private readonly CmdLevel priroraConmonLevel;

        /// <summary>
        /// MEF supplies every exported Command; the list may be empty, giving an empty PRIRORA
        /// level.
        /// </summary>
        [ImportingConstructor]
        public PriroraConmon([ImportMany] IEnumerable<Command> commands)
        {
            // This class has no matching unsubscribe, so the shared MessageHandler keeps a
            // reference to this object.
            MessageHandler.Instance.ReceivedInstruction += OnPriroraVendorInstruction;

            priroraConmonLevel = new CmdLevel("PRIRORA", "PRIRORA vendor ConMon commands");
            foreach (Command command in commands)
            {
                // BuildCmd is read once per command here; a getter that throws, as in
                // NotSupportedCommand, aborts construction.
                priroraConmonLevel.AddCmd(command.BuildCmd);
            }
        }


        private static readonly TraceSource s_traceSource = new SeverityTraceSource("WelveZo.Diagnostics");


        private void OnPriroraVendorInstruction(object sender, InstructionEventArgs e)
        {
            // Only logs the direction, channel type and instruction, at Information level; the
            // instruction is not acted on.
            s_traceSource.TraceEvent(TraceEventType.Information, 0, "PRIRORA Vendor message handler got {0} instruction on {1} channel: {2}", e.Direction, e.ChannelType, e.Instruction);
        }


        /// <summary>
        /// Nests the whole PRIRORA level as one entry in the given parent level.
        /// </summary>
        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(priroraConmonLevel);
        }
    }
}
