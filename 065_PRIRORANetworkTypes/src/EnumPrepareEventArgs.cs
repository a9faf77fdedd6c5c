/*
 * Describes which members of an enum a prepare allows. A generic class holds the typed entries,
 * and a non-generic base reports the enum type, the matching EnumValueEventArgs<T> type and the
 * entry display names to code that lacks the type parameter.
 */
namespace PRIRORA.NetworkTypes
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using ProtoBuf;
    using UtilsLib;

    [DataContract]
    public abstract class EnumPrepareEventArgs : PrepareEventArgs
    {
        public abstract Type EnumType { get; }

        public abstract Type EnumValueEventArgsType { get; }

        public abstract string[] ValidEnumEntryNames { get; }
    }


    [DataContract]
    [ProtoContract]
    public class EnumPrepareEventArgs<TEnum> : EnumPrepareEventArgs where TEnum : struct
    {
        [ProtoMember(1)]
        [DataMember]
        private TEnum[] m_validEnumEntries;

        public EnumPrepareEventArgs()
        {
            m_validEnumEntries = null;
        }

        public EnumPrepareEventArgs(TEnum[] validEntries)
        {
            ValidEnumEntries = validEntries;
        }

        public override Type EnumType => typeof(TEnum);

        public override Type EnumValueEventArgsType => typeof(EnumValueEventArgs<TEnum>);

        public TEnum[] ValidEnumEntries
        {
            // A null store means no restriction: every value declared in TEnum is returned, in
            // Enum.GetValues order.
            get { return m_validEnumEntries ?? Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToArray(); }
            set
            {
                // Copies the array so later edits by the caller do not change the stored entries.
                if (value == null)
                    m_validEnumEntries = null;
                else
                    m_validEnumEntries = (TEnum[])value.Clone();
            }
        }

        /// <summary>
        /// The names come out in the same order as ValidEnumEntries.
        /// </summary>
        public override string[] ValidEnumEntryNames => ValidEnumEntries.Select(EnumValueHelper<TEnum>.GetEnumValueDisplayName).ToArray();
    }
}
