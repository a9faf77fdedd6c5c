/*
 * Builds one named command level from every Command that MEF supplies, hands that level to a
 * parent level through AddToLevel, and traces each instruction the message handler reports.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.Severity;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Diagnostics
{
    /// <summary>
    /// Exported as a single ICommand that groups every exported Command under one "PRIRORA" level.
    /// </summary>
    [Export(typeof(ICommand))]
    class VendorCommandLevel : ICommand
    {
        private readonly CmdLevel commandLevel;

        [ImportingConstructor]
        public VendorCommandLevel([ImportMany] IEnumerable<Command> commands)
        {
            // Each instance subscribes its own handler to the singleton's event, and nothing shown
            // removes it.
            MessageHandler.Instance.ReceivedInstruction += OnReceivedInstruction;
            this.commandLevel = new CmdLevel("PRIRORA", "PRIRORA vendor ConMon commands");
            foreach (var cmd in commands)
            {
                // BuildCmd is read once for each imported command, so a getter that throws stops
                // construction.
                this.commandLevel.AddCmd(cmd.BuildCmd);
            }
        }

        static readonly TraceSource traceSource = new SeverityTraceSource("WelveZo.Diagnostics");

        private void OnReceivedInstruction(object sender, InstructionEventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "PRIRORA Vendor message handler got {0} instruction on {1} channel: {2}",
                e.Direction, e.ChannelType, e.Instruction);
        }

        public void AddToLevel(CmdLevel level)
        {
            // The whole PRIRORA level is added as a single entry, so its commands appear nested
            // beneath the caller's level.
            level.AddCmd(commandLevel);
        }
    }
}
