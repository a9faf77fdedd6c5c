/*
 * Builds the PRIRORA command level from every exported CommandProvider and nests it under a parent
 * level when AddToLevel is called. It also traces each instruction that the shared MessageHandler
 * reports.
 */
namespace WelveZo.Diagnostics
{
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.CmdInterp;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using PRIRORA.Severity;
    using PRIRORA.WelveZo;

    [Export(typeof(ICommand))]
    internal class VendorCommandLevel : ICommand
    {
        private static readonly SeverityTraceSource traceSource = SeverityTraceSource.Build<VendorCommandLevel>(true);

        private readonly CmdLevel commandLevel;

        [ImportingConstructor]
        public VendorCommandLevel([Import(RequiredCreationPolicy = CreationPolicy.Shared)] MessageHandler messageHandler,
            [ImportMany] IEnumerable<CommandProvider> commandProviders)
        {
            // Subscribing in the constructor means tracing starts as soon as MEF creates this
            // part, before AddToLevel is called.
            messageHandler.ReceivedInstruction += OnReceivedInstruction;
            commandLevel = new CmdLevel("PRIRORA", "PRIRORA vendor ConMon commands");
            // Each provider's Command getter builds a fresh Cmd, and it is read once here.
            foreach (CommandProvider provider in commandProviders)
            {
                commandLevel.AddCmd(provider.Command);
            }
        }

        private void OnReceivedInstruction(object sender, InstructionEventArgs eventArgs)
        {
            // The trace is written at Information level with event id 0.
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "PRIRORA Vendor message handler got {0} instruction on {1} channel: {2}", eventArgs.Direction, eventArgs.ChannelType,
                eventArgs.Instruction);
        }

        public void AddToLevel(CmdLevel level)
        {
            // The whole PRIRORA level is added as one nested entry rather than as its individual
            // commands.
            level.AddCmd(commandLevel);
        }
    }
}
