/*
 * Event argument that carries one ChannelType, fixed at construction and exposed through a
 * read-only property.
 */
using System;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>ChannelType event argument.</summary>
    public class ChannelTypeEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly, so handlers sharing one instance all see the same channel type.
        /// </summary>
        private readonly ChannelType channelType;

        /// <summary>
        /// Creates a ChannelTypeEventArgs.
        /// </summary>
        /// <param name="channelType">Channel type.</param>
        public ChannelTypeEventArgs(ChannelType channelType)
        {
            this.channelType = channelType;
        }

        /// <summary>ChannelType.</summary>
        public ChannelType ChannelType
        {
            get { return channelType; }
        }
    }
}
