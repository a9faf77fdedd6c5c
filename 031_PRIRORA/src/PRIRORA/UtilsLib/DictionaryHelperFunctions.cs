using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    public static class DictionaryHelperFunctions
    {
        /// <summary>
        /// The value under <paramref name="key"/>, or <paramref name="defaultValue"/> when the key
        /// is absent.
        /// </summary>
        public static TValue TryGetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            return dictionary.TryGetValue(key, out TValue value) ? value : defaultValue;
        }
    }
}
