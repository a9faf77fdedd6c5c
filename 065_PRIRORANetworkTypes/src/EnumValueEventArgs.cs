/*
 * Holds one enum value as a serialisable argument. The non-generic base offers integer and name
 * views, plus factory methods that build a typed instance from a runtime Type, such as the one
 * EnumPrepareEventArgs.EnumValueEventArgsType reports. The generic class accepts the value
 * directly, by name or by integer.
 */
namespace PRIRORA.NetworkTypes
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using UtilsLib;
    using ProtoBuf;

    [DataContract]
    public abstract class EnumValueEventArgs : ValueEventArgs
    {
        public abstract string EnumValueName { get; }
        public abstract int EnumValueAsInt { get; }

        #region Public API

        /// <summary>
        /// Activator picks the public constructor that fits an int argument, here
        /// EnumValueEventArgs(int). The result is null if the created object is not a
        /// ValueEventArgs.
        /// </summary>
        public static ValueEventArgs BuildEnumValueEventArgs(Type enumValueEventArgsType, int enumEntryValue)
        {
            return Activator.CreateInstance(enumValueEventArgsType, enumEntryValue) as ValueEventArgs;
        }

        /// <summary>
        /// Works the same way, but the string argument selects the constructor that looks the value
        /// up by name.
        /// </summary>
        public static ValueEventArgs BuildEnumValueEventArgs(Type enumValueEventArgsType, string enumEntryName)
        {
            return Activator.CreateInstance(enumValueEventArgsType, enumEntryName) as ValueEventArgs;
        }
        
        #endregion
    }

    [ProtoContract]
    [DataContract]
    public class EnumValueEventArgs<TEnum> : EnumValueEventArgs where TEnum : struct
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly TEnum m_enumValue;

        /// <summary>
        /// Parameterless constructor for serialisers; it leaves the default enum value in place.
        /// </summary>
        private EnumValueEventArgs()
        {
            // Explicit default constructor.
        }

        public EnumValueEventArgs(TEnum enumValue)
        {
            m_enumValue = enumValue;
        }

        public EnumValueEventArgs(TEnum enumValue, short surfaceId) : this(enumValue)
        {
            SurfaceId = surfaceId;
        }

        public EnumValueEventArgs(string enumValueName)
        {
            TEnum returnedEnum;
            // On failure the assert fires first, then an ArgumentException names the input and the
            // enum type.
            if (!EnumExtensions.TryGetEnumValue(enumValueName, out returnedEnum))
            {
                PriroraAssert.Assert(false, "EnumValueEventArgs(string) passed name which doesn't have exactly one match in the enum type.");
                throw new ArgumentException(string.Format("EnumValueEventArgs(string) passed name {0} which doesn't give exactly 1 match for enum type {1}.", enumValueName, typeof(TEnum)));
            }
            m_enumValue = returnedEnum;
        }

        public EnumValueEventArgs(int enumIntValue)
        {
            try
            {
                // Any exception from Enum.ToObject, such as TEnum not being an enum type, is
                // written to the console with its stack trace and replaced by an
                // ArgumentException.
                m_enumValue = (TEnum) Enum.ToObject(typeof (TEnum), enumIntValue);
            }
            catch (Exception exception)
            {
                Console.WriteLine("EnumAssignerArgs | EnumValueEventArgs Error: " + exception.StackTrace);
                throw new ArgumentException(string.Format("EnumValueEventArgs(int) passed int value {0} which isn't a member of enum type {1}.", enumIntValue, typeof (TEnum)));
            }
        }

        public TEnum EnumValue => m_enumValue;

        public override string EnumValueName => EnumValueHelper<TEnum>.GetEnumValueDisplayName(EnumValue);

        /// <summary>
        /// Converts through the enum's underlying value using the invariant culture.
        /// </summary>
        public override int EnumValueAsInt => Convert.ToInt32(EnumValue, CultureInfo.InvariantCulture);

        public override string ToString()
        {
            return base.ToString() + " " + m_enumValue;
        }

        public override string ToDisplayString()
        {
            return m_enumValue.ToString();
        }

        public bool Equals(EnumValueEventArgs<TEnum> other)
        {
            if (other == null)
                return false;
            // An instance of a type derived from this generic class does not equal it, even with
            // the same value.
            if (other.GetType() != GetType())
                return false;

            return m_enumValue.Equals(other.m_enumValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            return Equals(obj as EnumValueEventArgs<TEnum>);
        }

        public override int GetHashCode()
        {
            // The hash is the enum's integer value, so equal values hash alike.
            return Convert.ToInt32(m_enumValue, CultureInfo.InvariantCulture);
        }
    }
}
