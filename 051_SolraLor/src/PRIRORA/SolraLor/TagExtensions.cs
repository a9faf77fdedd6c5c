namespace PRIRORA.SolraLor {
   using System.Collections.Generic;

   using Utils;

   /// <summary>
   /// Extension methods for Tags
   /// </summary>
   public static class TagExtensions {
      /// <summary>
      /// Checks whether the key or value of a KeyValuePair tag is null
      /// </summary>
      /// <typeparam name="TTagType">The type of the tag</typeparam>
      /// <param name="tag">The tag</param>
      /// <returns>True if either the key or value are null</returns>
      public static bool AnyContentsNull<TTagType>(this KeyValuePair<TTagType, TTagType> tag) where TTagType : class {
         // Checks for null only; empty strings or other empty values count as present.
         return tag.Key == null || tag.Value == null;
      }

      /// <summary>
      /// Gets the tag value stored under the string form of a key
      /// </summary>
      /// <param name="tagDictionary">The tags</param>
      /// <param name="associatedAddress">The key to look up</param>
      /// <returns>The tag value, or an empty string if there is none</returns>
      internal static string LoadMenuItem(this Dictionary<string, string> tagDictionary, object associatedAddress) {
         string tagValue;

         // The key is associatedAddress.ToString(), so a null argument throws, and it matches only
         // if the stored keys use that exact string form.
         if (!tagDictionary.TryGetValue(associatedAddress.ToString(), out tagValue)) {
            return string.Empty;
         }

         return tagValue;
      }

      public static bool HasMatchingTag(this Dictionary<string, string> tags, KeyValuePair<string, string> theTag) {
         // Case-sensitive on both key and value; a missing key yields false rather than throwing,
         // and a null tag value matches only a stored null.
         return tags.ContainsKey(theTag.Key) && tags[theTag.Key] == theTag.Value;
      }
   }
}
