namespace SolraLor {
   using System.Collections.Generic;
   using System.Linq;

   using PRIRORA.SolraLor;

   /// <summary>
   /// Manages the StateMachine
   /// </summary>
   internal abstract class QueueScope : INetDecoratableParts {
      /// <summary>
      /// protected constructor
      /// </summary>
      protected QueueScope() {
      }

      /// <summary>
      /// A Configuration Scope doesn't have any standard parts
      /// </summary>
      /// <param name="netManager">The NetworkManager</param>
      /// <param name="flags">The flags</param>
      /// <returns>Empty</returns>
      IEnumerable<string> INetDecoratableParts.GetStandardParts(IManagesNetwork netManager, DecoratedStringFlags flags) {
         // Always empty, so decorating this scope contributes no standard text.
         return Enumerable.Empty<string>();
      }

      /// <summary>
      /// A Configuration Scope doesn't have any verbose parts
      /// </summary>
      /// <param name="netManager">The NetworkManager</param>
      /// <param name="flags">The flags</param>
      /// <returns>Empty</returns>
      IEnumerable<string> INetDecoratableParts.GetVerboseParts(IManagesNetwork netManager, DecoratedStringFlags flags) {
         // Always empty, so verbose decoration adds nothing for this scope either.
         return Enumerable.Empty<string>();
      }
   }
}
