using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Enum values by their names and descriptions.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's <see cref="DescriptionAttribute"/>, or its name where it has none.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute) Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : value.ToString();
        }

        /// <summary>
        /// Finds the member of <typeparamref name="TEnum"/> whose name or description is
        /// <paramref name="name"/>. False unless exactly one member matches.
        /// </summary>
        public static bool TryGetEnumValue<TEnum>(this string name, out TEnum value) where TEnum : struct
        {
            var matches = Enum.GetValues(typeof(TEnum)).Cast<Enum>()
                .Where(member => member.ToString() == name || member.ToDescription() == name)
                .Distinct()
                .ToList();

            value = matches.Count == 1 ? (TEnum) (object) matches[0] : default(TEnum);
            return matches.Count == 1;
        }

        /// <summary>
        /// Every member of <typeparamref name="TEnum"/>, in value order.
        /// </summary>
        public static IEnumerable<TEnum> GetEnumEntries<TEnum>() where TEnum : struct
        {
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
        }
    }
}
