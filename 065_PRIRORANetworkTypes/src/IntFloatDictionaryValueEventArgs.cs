/*
 * Carries a map from integer keys to float values as an event payload for protobuf-net and
 * data-contract serialization. It also gives an invariant-culture text form for logging.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    [ProtoContract, DataContract]
    public class IntFloatDictionaryValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private Dictionary<int, float> m_intFloatDictionaryValue;

        public IntFloatDictionaryValueEventArgs(Dictionary<int, float> intFloatDictionaryValue)
        {
            IntFloatDictionaryValue = intFloatDictionaryValue;
        }

        /// <summary>
        /// Deserializers use this constructor, and it starts with an empty map so ToString has
        /// something to walk; the other constructor stores whatever it is given.
        /// </summary>
        public IntFloatDictionaryValueEventArgs()
        {
            m_intFloatDictionaryValue = new Dictionary<int, float>();
        }

        public Dictionary<int, float> IntFloatDictionaryValue
        {
            get { return m_intFloatDictionaryValue; }
            set { m_intFloatDictionaryValue = value; }
        }

        /// <summary>
        /// Formats each pair as key=value in the map's enumeration order using invariant culture,
        /// so keys 1 and 2 mapped to 0.5 and 3 give {1=0.5,2=3}, and an empty map gives {}.
        /// </summary>
        public override string ToString()
        {
            // ReSharper disable PossiblyMistakenUseOfParamsMethod
            return "{" + string.Join(",", m_intFloatDictionaryValue.Select(kv => kv.Key.ToString(CultureInfo.InvariantCulture) + "=" + kv.Value.ToString(CultureInfo.InvariantCulture)).ToArray()) + "}";
            // ReSharper restore PossiblyMistakenUseOfParamsMethod
        }
    }
}
