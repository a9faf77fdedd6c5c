using DanteFacade;
using DanteFacade.ConMon;
using System;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Value key over four parts; two keys are equal only when level, device id, channel type and
    /// channel direction all match.
    /// </summary>
    internal class DomainQueue : IEquatable<DomainQueue>
    {
        /// <summary>
        /// Fields are readonly so the hash never changes while a key sits in a set or dictionary.
        /// </summary>
        private readonly uint level;
        private readonly DeviceId devId;
        private readonly ChannelType channelType;
        private readonly ChannelDirection channelDirection;

        /// <summary>
        /// Initializes a new instance of the <see cref="DomainQueue" /> class.
        /// </summary>
        /// <param name="currentKeywords">The level.</param>
        /// <param name="activeUserData">The dev identifier.</param>
        /// <param name="categoryInstance">The channel type.</param>
        /// <param name="currentSyncObject">The channel direction.</param>
        public DomainQueue(uint currentKeywords, DeviceId activeUserData, ChannelType categoryInstance, ChannelDirection currentSyncObject)
        {
            this.level = currentKeywords;
            this.devId = activeUserData;
            this.channelType = categoryInstance;
            this.channelDirection = currentSyncObject;
        }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>The level.</value>
        public uint FreeAssembly { get { return this.level; } }

        /// <summary>
        /// Gets the dev identifier.
        /// </summary>
        /// <value>The dev identifier.</value>
        public DeviceId UnregisterDialog { get { return this.devId; } }

        /// <summary>
        /// Gets the type of the channel.
        /// </summary>
        /// <value>The type of the channel.</value>
        public ChannelType ResolveGroup { get { return this.channelType; } }

        /// <summary>
        /// Gets the channel direction.
        /// </summary>
        /// <value>The channel direction.</value>
        public ChannelDirection ResolveRegistry { get { return this.channelDirection; } }

        /// <summary>
        /// Determines whether the specified <see cref="DomainQueue" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="DomainQueue" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="DomainQueue" /> is equal to this
        ///   instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(DomainQueue other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Device ids are compared through ByteArrayId's Equals, not by reference.
            return this.level == other.FreeAssembly && ((ByteArrayId)devId).Equals((ByteArrayId)other.UnregisterDialog) && this.channelType == other.ResolveGroup && this.channelDirection == other.ResolveRegistry;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(Object obj)
        {
            // Objects that are not a DomainQueue become null through the "as" cast and so compare
            // unequal.
            return Equals(obj as DomainQueue);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Any field compared in Equals must be mixed in here, or equal keys could hash apart.
            // A null device id adds 0. Example: level 2, null id, type 0, direction 1 gives (794 *
            // 397) * 397 ^ 1 = 125141547.
            return (((int)(level * 397u) ^ ((ByteArrayId)devId != (ByteArrayId)null ? devId.GetHashCode() : 0)) * 397 ^ (int)channelType) * 397 ^ (int)channelDirection;
        }
    }
}
