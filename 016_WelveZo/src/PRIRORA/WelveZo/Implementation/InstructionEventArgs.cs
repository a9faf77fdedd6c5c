/*
 * Event argument that carries an instruction together with the channel type and direction it
 * applies to. All three are fixed at construction and exposed read-only.
 */
using DanteFacade;
using DanteFacade.ConMon;

namespace PRIRORA.WelveZo.Implementation
{
    public class InstructionEventArgs : System.EventArgs
    {
        private readonly Instruction instruction;
        private readonly ChannelType channelType;
        private readonly ChannelDirection direction;

        /// <summary>
        /// Direction is Rx when the caller omits it.
        /// </summary>
        public InstructionEventArgs(Instruction instruction, ChannelType channelType, ChannelDirection direction = ChannelDirection.Rx)
        {
            this.instruction = instruction;
            this.channelType = channelType;
            this.direction = direction;
        }

        public Instruction Instruction
        {
            get { return instruction; }
        }

        public ChannelType ChannelType
        {
            get { return channelType; }
        }

        public ChannelDirection Direction
        {
            get { return direction; }
        }
    }
}
