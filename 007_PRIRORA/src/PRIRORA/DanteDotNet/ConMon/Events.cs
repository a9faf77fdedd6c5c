/*
 * Event-data types for received messages. MessageEventArgs holds one RxMessage and is the base for
 * control-message and monitoring-message data. The monitoring type also carries the channel type
 * and direction the message arrived on. Both override ToString to put a label line before the
 * message text. Metering data uses a separate type that holds a MeteringRxMessage and does not
 * derive from MessageEventArgs.
 */
using System;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
    public class ControlMessageEventArgs : MessageEventArgs
    {
        public ControlMessageEventArgs( RxMessage message) : base( message)
        {
        }

        public override string ToString() => $"Control message:\n{this.Message}";
    }

    public class MeteringMessageEventArgs : EventArgs
    {
        private readonly MeteringRxMessage meteringMessage;

        public MeteringMessageEventArgs( MeteringRxMessage message) => meteringMessage = message;
        public MeteringRxMessage MeteringMessage => meteringMessage;
    }

    public class MessageEventArgs : EventArgs
    {
        private readonly RxMessage message;

        public MessageEventArgs( RxMessage message) => this.message = message;
        public RxMessage Message => message;
    }

    public class MonitoringMessageEventArgs : MessageEventArgs
    {
        private readonly ChannelType        channel;
        private readonly ChannelDirection direction;

        public MonitoringMessageEventArgs( RxMessage message, ChannelType channelType, ChannelDirection channelDirection) : base( message)
        {
            this.channel   = channelType;
            this.direction = channelDirection;
        }

        public ChannelType ChannelType { get { return channel; } }
        public ChannelDirection ChannelDirection { get { return direction; } }
        /// <summary>
        /// The text reads as the channel type and direction, then "monitoring message:", then the
        /// message on the next line.
        /// </summary>
        public override string ToString() => $"{ChannelType} {ChannelDirection} monitoring message:\n{Message}";
    }
}
