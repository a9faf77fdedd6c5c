namespace SolraLor {
   using PRIRORA.SolraLor;

   /// <summary>
   /// An invoker for the Namespace
   /// </summary>
   internal abstract class ServerInvoker : ILabelsFormat {
      /// <summary>
      /// protected constructor
      /// </summary>
      protected ServerInvoker() {
      }

      /// <summary>
      /// Gets our NamespaceAlias
      /// </summary>
      public string FormatLabel {
         // Always empty, never null.
         get {
            return string.Empty;
         }
      }

      /// <summary>
      /// We have no children
      /// </summary>
      public string[] ComponentLabels {
         get {
            // A new empty array is returned on each call, so callers may keep or modify it freely.
            return new string[] { };
         }
      }

      /// <summary>
      /// We have no children
      /// </summary>
      public string[] ComponentFullLabels {
         get {
            // Like ComponentLabels, a fresh empty array on every call.
            return new string[] { };
         }
      }
   }
}
