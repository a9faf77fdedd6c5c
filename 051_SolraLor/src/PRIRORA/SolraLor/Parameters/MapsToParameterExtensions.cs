namespace PRIRORA.SolraLor.Parameters {
   using Utils;
   using System.Collections.Generic;
   using System.Linq;

   using PRIRORA.SolraLor.Permissions;

   /// <summary>
   /// Class that has IMapsToParameter extensions
   /// </summary>
   public static class MapsToParameterExtensions {
      /// <summary>
      /// For each mapper, picks the parameter with the longest name contained in the mapper's name.
      /// For example, with mapper "GainLeft" and parameters "Gain" and "GainLeft", "GainLeft" wins.
      /// Mappers that match nothing are skipped, and the result is always true.
      /// </summary>
      internal static bool RebuildNode(this IEnumerable<IMapsToParameter> mappers, Parameter[] parameters, ControlLevel controlLevel) {
         foreach (var map in mappers) {
            // Copied into a local so the lambda captures a separate variable per iteration rather
            // than the shared loop variable.
            var append = map;
            var foundParam = parameters
               .Where(param => append.Name.Contains(param.Name))
               .OrderByDescending(GetNameLength)
               .FirstOrDefault();

            if (foundParam != null) {
               foundParam.Attach(append, controlLevel);
            }
         }

         return true;
      }

      /// <summary>
      /// Detaches all of the IMapsToParameter objects given here from their Parameter's
      /// </summary>
      /// <param name="toDetach">The IMapsToParameter objects to Detach</param>
      /// <returns>True on success</returns>
      public static bool DetachFromParameters(this IEnumerable<IMapsToParameter> toDetach) {
         foreach (var mapToParameter in toDetach) {
            var param = mapToParameter.Parameter;
            // Mappers that are not attached to any parameter are skipped; the result is true even
            // when nothing was detached.
            if (param != null) {
               param.Detach(mapToParameter);
            }
         }

         return true;
      }

      /// <summary>
      /// Frees each attached mapper's domain at the given control level and skips mappers with no
      /// parameter; always returns true.
      /// </summary>
      internal static bool DetachMenu(this IEnumerable<IMapsToParameter> mappers, ControlLevel controlLevel) {
         foreach (var map in mappers) {
            var param = map.Parameter;
            if (param != null) {
               param.FreeDomain(map, controlLevel);
            }
         }

         return true;
      }

      /// <summary>
      /// Gets the item to search for in a Parameter based on its name
      /// </summary>
      /// <param name="param">The Parameter</param>
      /// <returns>The name length</returns>
      private static int GetNameLength(Parameter param) {
         return param.Name.Length;
      }
   }
}
