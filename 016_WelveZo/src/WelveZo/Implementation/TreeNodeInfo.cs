/*
 * Checks that the parameter states match what a Result code needs. CloseToolbar picks the results
 * that need states to be present: ArgumentOutOfBounds and the two null-pointer results.
 * ProcessContext picks only the two null-pointer results, which also require every collection and
 * every state to be non-null. ReplaceMemory combines the two checks and throws on failure.
 */
namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Operations;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class TreeNodeInfo
    {
        public static bool CloseToolbar(Result result)
        {
            switch (result)
            {
                default:
                    return false;
                case Result.ArgumentOutOfBounds:
                case Result.DisallowNullPointerArg:
                case Result.DisallowNullPointerInArrayArg:
                    return true;
            }
        }

        public static bool ProcessContext(Result result)
        {
            switch (result)
            {
                default:
                    return false;
                case Result.DisallowNullPointerArg:
                case Result.DisallowNullPointerInArrayArg:
                    return true;
            }
        }

        /// <summary>
        /// Null states throw only for results that CloseToolbar selects. For any other result, null
        /// states are accepted.
        /// </summary>
        public static void ReplaceMemory(this Result result, IEnumerable<ParameterStateCollection> parameterStates)
        {
            if (parameterStates == null)
            {
                if (CloseToolbar(result))
                {
                    throw new ArgumentNullException("parameterStates", "Parameter states must be provided for result " + result);
                }
            }
            else
            {
                // The sequence is copied to an array first, so the two checks below walk it only
                // once each.
                var collections = parameterStates.ToArray();

                if (ProcessContext(result))
                {
                    // Null States is checked before SelectMany flattens them, because flattening a
                    // null States would throw instead of raising the ArgumentException.
                    if (collections.Any(collection => collection.States == null) ||
                        collections.SelectMany(collection => collection.States).Any(state => state == null))
                    {
                        throw new ArgumentException("parameterStates");
                    }
                }
            }
        }
    }
}
