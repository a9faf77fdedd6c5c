/*
 * Receives control and monitoring messages from the base vendor handler and sends both kinds
 * through one private method. That method asks the shared MessageDecoder to turn the message into
 * an instruction and raises ReceivedInstruction only when one comes back. Control messages are
 * tagged as control channel and Rx, while monitoring messages keep the channel and direction they
 * arrived with. One lazily created instance serves all callers.
 */
using System;

using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.UtilsLib;
using DanteFacade.ConMon;

using WelveZo.Implementation;

namespace PRIRORA.WelveZo.Implementation.Messaging
{
    public sealed class MessageHandler : VendorMessageHandler
    {
        #region Singleton
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the factory once, even when Instance is first
        /// read from several threads.
        /// </summary>
        private static readonly Lazy<MessageHandler> instance = new Lazy<MessageHandler>(() => new MessageHandler());

        public static MessageHandler Instance { get { return instance.Value; } }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get a handler.
        /// </summary>
        private MessageHandler() { }
        #endregion


        public override VendorId VendorId { get { return Constants.PriroraVendorId; } }
        #region Private methods

        private void HandleMessage(RxMessage message, ChannelType channel, ChannelDirection direction)
        {
			#region Assert our inputs
            PriroraAssert.Assert(message != null);
			#endregion

            // The decoder returns null while parts of a multi-part message are still missing, so
            // no event is raised for those parts.
            var instruction = MessageDecoder.Instance.ProcessMessage(message, channel, direction);
            if (instruction != null)
            {
                OnReceivedInstruction(new InstructionEventArgs(instruction, channel, direction));
            }
        }

        #endregion

        #region Events
        public event EventHandler<InstructionEventArgs> ReceivedInstruction;

        private void OnReceivedInstruction(InstructionEventArgs args)
        {
            // The delegate is copied to a local first, so a subscriber removed after the null
            // check cannot make the call fail.
            var handler = this.ReceivedInstruction;
            if (handler != null)
                handler(this, args);
        }

        #endregion

        #region Message handling overrides
        protected override void HandleControlMessage(RxMessage message)
        {
            // Control messages arrive with no channel or direction, so both are fixed here.
            HandleMessage(message, ChannelType.Control, ChannelDirection.Rx);
        }

        protected override void HandleMonitoringMessage(RxMessage message, ChannelType channel, ChannelDirection direction)
        {
            HandleMessage(message, channel, direction);
        }
        #endregion
    }
}
