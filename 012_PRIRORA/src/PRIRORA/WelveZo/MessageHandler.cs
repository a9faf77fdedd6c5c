/*
 * Receives vendor control and monitoring messages and decodes each into an instruction through the
 * imported decomposer. It then raises ReceivedInstruction with the channel and direction the
 * message came from. Both handler overrides funnel into ProcessMessage, so every message takes the
 * same decode-then-notify path, and the composer is not used here beyond its property.
 */
using System;
using System.ComponentModel.Composition;

using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Shared creation means every importer of either exported type gets this one instance, and so
    /// one event source.
    /// </summary>
    [Export(typeof(MessageHandler))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(VendorMessageHandler))]
    public sealed class MessageHandler : VendorMessageHandler
    {
        readonly MessageComposer composer;
        readonly MessageDecomposer decomposer;

        #region Constructor

        [ImportingConstructor]
        MessageHandler( [Import] MessageComposer composer,
                        [Import] MessageDecomposer decomposer)
        {
            this.composer = composer;
            this.decomposer = decomposer;
        }

        #endregion

        #region Interface

        public override VendorId VendorId { get { return Constants.PriroraVendorId; } }
        public MessageComposer Composer { get { return composer; } }
        public MessageDecomposer Decomposer { get { return decomposer; } }
        #endregion

        void ProcessMessage(RxMessage message, ChannelType channel, ChannelDirection direction)
        {
            // A null result means the message yields no instruction, and it is dropped without
            // raising the event.
            var instruction = Decomposer.FormatMenuItem(message, channel, direction);

            if (instruction != null)
            {
                OnReceivedInstruction(new InstructionEventArgs(instruction, channel, direction));
            }
        }

        protected override void HandleControlMessage(RxMessage message)
        {
            // The control override receives no channel or direction, so both are fixed here.
            ProcessMessage(message,
                           ChannelType.Control,
                           ChannelDirection.Outbound);
        }

        protected override void HandleMonitoringMessage(RxMessage message, ChannelType channel, ChannelDirection direction)
        {
            ProcessMessage(message, channel, direction);
        }

        public event EventHandler<InstructionEventArgs> ReceivedInstruction;
        void OnReceivedInstruction(InstructionEventArgs e)
        {
            // Copying the delegate first keeps an unsubscribe between the check and the call from
            // causing a null invocation.
            var handler = ReceivedInstruction;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
