namespace SolraLor {
   using System;

   using PRIRORA.SolraLor;

   /// <summary>
   /// Component for handling Namespace in Commands
   /// </summary>
   internal abstract class ComponentInvoker : INameable {
      /// <summary>
      /// Fires when the name changes
      /// </summary>
      public abstract event EventHandler<NameChangedEventArgs> NameChanged;

      /// <summary>
      /// protected constructor
      /// </summary>
      protected ComponentInvoker() {
      }

      /// <summary>
      /// Gets or sets the name; it is always empty and setting it has no effect
      /// </summary>
      public string Name {
         // Always returns an empty string, never null, so callers can use the name without a null
         // check.
         get {
            return string.Empty;
         }

         // Assignments are dropped and NameChanged is not raised from here.
         set {
         }
      }
   }
}
