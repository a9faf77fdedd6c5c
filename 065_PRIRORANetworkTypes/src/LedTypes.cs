/*
 * Provides LED state payloads, each a status plus main and alternate colours, as shared interned
 * instances. Create packs the three enum values into one integer key. Under a lock on a static
 * dictionary, it returns the instance already stored for that key or stores a new one, so repeated
 * requests for the same key get the same object. The extension method maps a status straight to
 * one of the four ready-made instances with default colours. Instances expose only getters, which
 * is what lets Clone hand back the same object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    public static class LedStatusExtensions
    {
        public static LedValueEventArgs ToLedValueEventArgs(this LedStatus ledStatus)
        {
            switch (ledStatus)
            {
                // NotSet has no predefined instance and is rejected with an ArgumentException; any
                // value outside the named cases is rejected the same way.
                case LedStatus.NotSet:
                    throw new ArgumentException(string.Format("Can not construct {0} from {1}", typeof(LedValueEventArgs), ledStatus), "ledStatus");
                case LedStatus.Off:
                    return LedValueEventArgs.Off;
                case LedStatus.On:
                    return LedValueEventArgs.On;
                case LedStatus.Flash:
                    return LedValueEventArgs.Flash;
                case LedStatus.FastFlash:
                    return LedValueEventArgs.FastFlash;
                default:
                    throw new ArgumentException("Undefined " + typeof(LedStatus), "ledStatus");
            }
        }
    }

    [ProtoContract, DataContract]
    public class LedValueEventArgs : ValueEventArgs
    {
        // intern cache, so the same instance gets passed around many times
        private static readonly Dictionary<int, LedValueEventArgs> s_internCache = new Dictionary<int, LedValueEventArgs>();

        /// <summary>
        /// These static fields call Create during type initialisation, so they must stay declared
        /// after s_internCache. Placed above it, they would run while the cache is still null and
        /// throw.
        /// </summary>
        public static readonly LedValueEventArgs Off = Create(LedStatus.Off);
        public static readonly LedValueEventArgs On = Create(LedStatus.On);
        public static readonly LedValueEventArgs Flash = Create(LedStatus.Flash);
        public static readonly LedValueEventArgs FastFlash = Create(LedStatus.FastFlash);

        [ProtoMember(1), DataMember]
        private readonly LedStatus m_ledStatus;
        [ProtoMember(2), DataMember]
        private readonly LedColourType m_mainColour;
        [ProtoMember(3), DataMember]
        private readonly LedColourType m_altColour;

        // private because we only want LedEventArgs to construct them via the factory so we get reuse
        private LedValueEventArgs(LedStatus ledStatus, LedColourType mainColour, LedColourType altColour)
        {
            m_ledStatus = ledStatus;
            m_mainColour = mainColour;
            m_altColour = altColour;
        }

        /// <summary>
        /// Deserializers use this constructor, so deserialized objects do not come from the cache;
        /// compare them with Equals, not by reference.
        /// </summary>
        public LedValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public LedStatus LedStatus { get { return m_ledStatus; } }
        public LedColourType MainColour { get { return m_mainColour; } }
        public LedColourType AltColour { get { return m_altColour; } }

        /// <summary>
        /// Both colours default to NotSet, so Create(LedStatus.On) returns the same object as On.
        /// </summary>
        public static LedValueEventArgs Create(LedStatus ledStatus, LedColourType mainColour = LedColourType.NotSet, LedColourType altColour = LedColourType.NotSet)
        {
            var hashCode = GetHashCode(ledStatus, mainColour, altColour);
            // The lock makes look-up and insert one step. Two threads asking for the same key
            // therefore cannot both add it, which would make Dictionary.Add throw.
            lock (s_internCache)
            {
                LedValueEventArgs cachedValue;
                if (s_internCache.TryGetValue(hashCode, out cachedValue))
                    return cachedValue;
                var newValue = new LedValueEventArgs(ledStatus, mainColour, altColour);
                s_internCache.Add(hashCode, newValue);
                return newValue;
            }
        }

        /// <summary>
        /// Returning the same object is enough because the fields are readonly and have no setters.
        /// </summary>
        public override object Clone()
        {
            return this;
        }

        public override string ToString()
        {
            return base.ToString() + " " + LedStatus + " " + MainColour + " " + AltColour;
        }

        public bool Equals(LedValueEventArgs other)
        {
            if (other == null)
                return false;
            if (other.GetType() != GetType())
                return false;
            return LedStatus.Equals(other.LedStatus) &&
                MainColour.Equals(other.MainColour) &&
                AltColour.Equals(other.AltColour);           
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            return Equals(obj as LedValueEventArgs);
        }

        public override int GetHashCode()
        {
            return GetHashCode(LedStatus, MainColour, AltColour);
        }

        private static int GetHashCode(LedStatus ledStatus, LedColourType mainColour, LedColourType altColour)
        {
            // Packs the status into bits 0-7, the main colour into bits 8-15 and the alternate
            // colour into bits 16-23. If the three enums cast to 2, 1 and 0, the result is 2 | 256
            // | 0 = 258, and Create uses that as the cache key.
            return ((byte)ledStatus) | ((byte)mainColour << 8) | ((byte)altColour << 16);
        }
    }
}
