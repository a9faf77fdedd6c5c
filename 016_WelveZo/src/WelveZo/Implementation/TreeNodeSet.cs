/*
 * Checks that a Result comes with the parameter state collections it needs. FOUND, MORE_DATA and
 * NO_MORE_DATA require a non-null sequence, and the last two also require that no collection's
 * States and no state inside it is null. SplitToolbox and SplitClient classify the results, and
 * UncheckGroup throws on a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Implementation
{
    internal static class TreeNodeSet
	{
        public static bool SplitToolbox(Result result)
        {
            switch (result)
            {
                case Result.FOUND:
                case Result.MORE_DATA:
                case Result.NO_MORE_DATA:
                    return true;
                default:
                    return false;
            }
        }

        public static bool SplitClient(Result result)
        {
            switch (result)
            {
                case Result.MORE_DATA:
                case Result.NO_MORE_DATA:
                    return true;
                default:
                    return false;
            }
        }

        public static void UncheckGroup(this Result result, IEnumerable<ParameterStateCollection> parameterStatesArray)
        {
            if (parameterStatesArray is null)
            {
                if (SplitToolbox(result))
                    throw new ArgumentNullException("parameterStates",
                        $"Parameter states must be provided for result {result.ToString()}");
            }
            else
            {
                // Materialized once because the sequence is scanned twice below.
                var states = parameterStatesArray.ToArray();
                // FOUND passes with any non-null sequence; only the two data results have their
                // contents checked.
                if (SplitClient(result))
                {
                    if (states.Any(c => c.States == null) ||
                        states.SelectMany(c => c.States).Any(s => s is null))
                        throw new ArgumentException("parameterStates");
                }
            }
        }
    }
}
