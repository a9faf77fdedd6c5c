namespace SolraLor {
   using PRIRORA.SolraLor.Parameters;

   /// <summary>
   /// A parameter mapper that never attaches
   /// </summary>
   internal abstract class FormQueue : IMapsToParameter {
      /// <summary>
      /// protected constructor
      /// </summary>
      protected FormQueue() {
      }

      /// <summary>
      /// Gets the name
      /// </summary>
      public string Name {
         // The empty name contains no parameter name longer than zero characters, so RebuildNode
         // matches this mapper only to a parameter whose own name is empty.
         get {
            return string.Empty;
         }
      }

      /// <summary>
      /// Gets the current Parameter
      /// </summary>
      public abstract PRIRORA.SolraLor.Parameters.Parameter Parameter {
         get;
      }

      /// <summary>
      /// Refuses to begin attaching
      /// </summary>
      /// <param name="attachingParameter">The Parameter being attached</param>
      /// <returns>False</returns>
      public bool BeginAttaching(Parameter attachingParameter) {
         // All six attach, detach and refresh hooks return false, refusing the operation, and
         // change no state.
         return false;
      }

      /// <summary>
      /// Refuses to end attaching
      /// </summary>
      /// <param name="attachingParameter">The Parameter being attached</param>
      /// <returns>False</returns>
      public bool EndAttaching(Parameter attachingParameter) {
         return false;
      }

      /// <summary>
      /// Refuses to begin detaching
      /// </summary>
      /// <param name="detachingParameter">The Parameter being detached</param>
      /// <returns>False</returns>
      public bool BeginDetaching(Parameter detachingParameter) {
         return false;
      }

      /// <summary>
      /// Refuses to end detaching
      /// </summary>
      /// <param name="detachingParameter">The Parameter being detached</param>
      /// <returns>False</returns>
      public bool EndDetaching(Parameter detachingParameter) {
         return false;
      }

      /// <summary>
      /// Refuses to begin refreshing the attachment
      /// </summary>
      /// <param name="refreshingParameter">The Parameter being refreshed</param>
      /// <returns>False</returns>
      public bool BeginRefreshingAttachment(Parameter refreshingParameter) {
         return false;
      }

      /// <summary>
      /// Refuses to end refreshing the attachment
      /// </summary>
      /// <param name="refreshingParameter">The Parameter being refreshed</param>
      /// <returns>False</returns>
      public bool EndRefreshingAttachment(Parameter refreshingParameter) {
         return false;
      }
   }
}
