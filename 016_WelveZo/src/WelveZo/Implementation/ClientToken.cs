/*
 * Holds a numeric id, a device id, a channel type and a direction, all fixed in the constructor,
 * and gives them value equality. Two tokens with equal fields therefore compare equal and hash
 * alike, so either one can find the same entry in a hash-based collection.
 */
using System;
using DanteFacade;
using DanteFacade.ConMon;

namespace WelveZo.Implementation
{
    internal class ClientToken : IEquatable<ClientToken>
    {
        private readonly uint id;
        private readonly DeviceId deviceId;
        private readonly ChannelType channelType;
        private readonly ChannelDirection direction;
         

        public ClientToken(uint id, DeviceId deviceId, ChannelType channelType, ChannelDirection direction)
        {
            this.id = id;
            this.deviceId = deviceId;
            this.channelType = channelType;
            this.direction = direction;
        }

        public uint Id
        {
            get { return id; }
        }

        public DeviceId DeviceId
        {
            get { return deviceId; }
        }

        public ChannelType ChannelType
        {
            get { return channelType; }
        }

        public ChannelDirection Direction
        {
            get { return direction; }
        }

        public bool Equals(ClientToken other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            // Device ids are compared after casting both to ByteArrayId, so that type's Equals
            // decides device equality.
            return this.id == other.Id && 
                ((ByteArrayId)this.deviceId).Equals((ByteArrayId)other.DeviceId) && this.channelType == other.ChannelType && this.direction == 
                other.Direction;
        }
         
        public override bool Equals(object obj)
        {
            // A non-ClientToken argument becomes null through the as cast, which the typed Equals
            // turns into false.
            return this.Equals(obj as ClientToken);
        }

        public override int GetHashCode()
        {
            unchecked // overflow is fine
            {
                var hashCode = (int) this.id;
                // Each field is folded in by multiplying the running hash by 397 and XORing the
                // next value. A null device id contributes 0.
                hashCode = (hashCode*397) ^ (this.deviceId != null ? this.deviceId.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (int)this.channelType;
                hashCode = (hashCode*397) ^ (int)this.direction;

                return hashCode;
            }
        }
    }
}
