namespace SolraLor {
   using PRIRORA.SolraLor;

   /// <summary>
   /// The Saving side of an DHTTP Stream
   /// </summary>
   internal abstract class StreamSerializer : INetDecoratable {

      /// <summary>
      /// Protected constructor
      /// </summary>
      protected StreamSerializer() {
      }

      /// <summary>
      /// Gets the decorated string
      /// </summary>
      /// <param name="netManager">The netManager</param>
      /// <param name="flags">The flags to decorate with</param>
      /// <returns>The decorated string</returns>
      public string ToDecoratedString(IManagesNetwork netManager, DecoratedStringFlags flags) {
         // Always returns an empty string whatever the flags, never null.
         return string.Empty;
      }
   }
}
