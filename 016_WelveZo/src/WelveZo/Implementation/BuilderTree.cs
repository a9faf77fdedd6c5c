/*
 * Holds an immutable key of version, device id, channel type and direction, with value equality so
 * instances holding the same four values compare equal and hash alike.
 */
#region

using System;
using DanteFacade;
using DanteFacade.ConMon;

#endregion

namespace WelveZo.Implementation
{
    internal class BuilderTree : IEquatable<BuilderTree>
    {
        /// <summary>
        /// These fields are set only in the constructor, so the hash stays stable while an instance
        /// sits in a hashed collection.
        /// </summary>
        private readonly uint version;
        private readonly DeviceId deviceId;
        private readonly ChannelType channelType;
        private readonly ChannelDirection channelDirection;

        public BuilderTree(uint rootVersion, DeviceId rootKeywords, ChannelType generatorCache,
            ChannelDirection optionsMap)
        {
            version = rootVersion;
            deviceId = rootKeywords;
            channelType = generatorCache;
            channelDirection = optionsMap;
        }

        public uint GenerateSolution => version;

        public DeviceId JoinComponent => deviceId;

        public ChannelType ViewPage => channelType;

        public ChannelDirection InsertPlugin => channelDirection;

        public bool Equals(BuilderTree other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return version == other.GenerateSolution && deviceId.Equals(other.JoinComponent) &&
                   channelType == other.ViewPage && channelDirection == other.InsertPlugin;
        }

        public override bool Equals(object obj)
        {
            // The as-cast yields null for any object that is not a BuilderTree, which the typed
            // overload turns into false.
            return Equals(obj as BuilderTree);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the 397 multiplications wrap on overflow instead of throwing; a null
            // device id adds 0, and version 1 starts the chain at 397.
            unchecked
            {
                return (((((int)(version * 397)) ^
                         (deviceId != null ? deviceId.GetHashCode() : 0)) * 397) ^
                        (int)channelType) * 397 ^ (int)channelDirection;
            }
        }
    }
}
