/*
 * Carries a decoded Instruction to event handlers with the channel type and direction it travelled
 * over. All three are fixed at construction and read-only.
 */
using DanteFacade.ConMon;
using System;

namespace PRIRORA.WelveZo
{
    public class InstructionEventArgs : EventArgs
    {
        private readonly Instruction instruction;
        private readonly ChannelType channelType;
        private readonly ChannelDirection direction;

        /// <summary>
        /// Direction defaults to Rx, so received-message events may omit it.
        /// </summary>
        public InstructionEventArgs(Instruction instruction, ChannelType channelType,
            ChannelDirection direction = ChannelDirection.Rx)
        {
            this.instruction = instruction;
            this.channelType = channelType;
            this.direction = direction;
        }

        public Instruction Instruction
        {
            get { return instruction; }
        }

        public ChannelDirection Direction
        {
            get { return direction; }
        }

        public ChannelType ChannelType
        {
            get { return channelType; }
        }
    }
}
