namespace SolraLor {
   using PRIRORA.SolraLor;

   /// <summary>
   /// Client half of a netstream
   /// </summary>
   internal abstract class ClientStream : IHasMutableData {
      /// <summary>
      /// protected constructor
      /// </summary>
      protected ClientStream() {
      }

      /// <summary>
      /// Gets whether the data has changed since it was last reset
      /// </summary>
      public abstract bool DataChanged { get; }

      /// <summary>
      /// Resets whether the data has changed
      /// </summary>
      public abstract void ResetDataChanged();
   }
}
