using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Display names of the members of <typeparamref name="TEnum"/>.
    /// </summary>
    public static class EnumValueHelper<TEnum> where TEnum : struct
    {
        /// <summary>
        /// The member's description, or its name where it has none; <see cref="EnumExtensions.TryGetEnumValue{TEnum}"/>
        /// finds the member again by this name.
        /// </summary>
        public static string GetEnumValueDisplayName(TEnum value)
        {
            return ((Enum) (object) value).ToDescription();
        }
    }
}
