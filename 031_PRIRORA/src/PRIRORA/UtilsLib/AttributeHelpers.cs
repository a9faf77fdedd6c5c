using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Reads attributes from enum entries, types and objects.
    /// </summary>
    public static class AttributeHelpers
    {
        /// <summary>
        /// Every entry of <typeparamref name="TEnum"/> with its <typeparamref name="TAttribute"/>,
        /// or null for an entry without one.
        /// </summary>
        public static Dictionary<TEnum, TAttribute> GetFromEnumEntries<TEnum, TAttribute>()
            where TAttribute : Attribute
        {
            return GetEnumFields<TEnum>().ToDictionary(
                field => (TEnum)field.GetValue(null),
                field => (TAttribute)field.GetCustomAttributes(typeof(TAttribute), false).FirstOrDefault());
        }

        /// <summary>
        /// Every entry of <typeparamref name="TEnum"/> with all its <typeparamref name="TAttribute"/>
        /// attributes, or null for an entry without any.
        /// </summary>
        public static Dictionary<TEnum, TAttribute[]> GetMultiFromEnumEntries<TEnum, TAttribute>()
            where TAttribute : Attribute
        {
            return GetEnumFields<TEnum>().ToDictionary(
                field => (TEnum)field.GetValue(null),
                field =>
                {
                    var attributes = field.GetCustomAttributes(typeof(TAttribute), false).Cast<TAttribute>().ToArray();
                    return attributes.Length == 0 ? null : attributes;
                });
        }

        public static TAttribute GetAttribute<TAttribute>(Type type, bool inherit)
            where TAttribute : Attribute
        {
            return (TAttribute)type.GetCustomAttributes(typeof(TAttribute), inherit).FirstOrDefault();
        }

        /// <summary>
        /// All the <typeparamref name="TAttribute"/> attributes on the type.
        /// </summary>
        public static IEnumerable<TAttribute> GetAttributes<TAttribute>(this Type type, bool inherit = false)
            where TAttribute : Attribute
        {
            return type.GetCustomAttributes(typeof(TAttribute), inherit).Cast<TAttribute>();
        }

        /// <summary>
        /// The attribute on the object's type, or null.
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this object obj, bool inherit)
            where TAttribute : Attribute
        {
            return GetAttribute<TAttribute>(obj.GetType(), inherit);
        }

        /// <summary>
        /// Reads a value from the attribute on the object's type (inherited ones included), or
        /// gives <paramref name="defaultValue"/> when the type has no such attribute.
        /// </summary>
        public static TValue GetValueFromAttribute<TAttribute, TValue>(object obj, Func<TAttribute, TValue> valueGetter, TValue defaultValue = default(TValue))
            where TAttribute : Attribute
        {
            var attribute = GetAttribute<TAttribute>(obj, true);
            return attribute == null ? defaultValue : valueGetter(attribute);
        }

        private static IEnumerable<FieldInfo> GetEnumFields<TEnum>()
        {
            if (!typeof(TEnum).IsEnum) throw new ArgumentException($"{typeof(TEnum)} is not an enum type");
            // Distinct values only, so aliases of one value do not clash as dictionary keys.
            return typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static)
                .GroupBy(field => field.GetValue(null))
                .Select(group => group.First());
        }
    }
}
