/*
 * Records which Result values need parameter states and which also need parameter data, and checks
 * a supplied sequence against those rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Implementation
{
    static class ResultExtensions
    {
        public static bool RequiresParameterStates(Result result)
        {
            return result == Result.Get ||
                   result == Result.Set ||
                   result == Result.Update;
        }

        public static bool RequiresParameterData(Result result)
        {
            return result == Result.Set ||
                   result == Result.Update;
        }
        
        public static void ValidateParameterStates(this Result result, IEnumerable<ParameterStateCollection> parameterStates)
        {
            if (parameterStates == null)
            {
                // A missing sequence is an error only for Get, Set and Update; all other results
                // accept null.
                if (RequiresParameterStates(result))
                    throw new ArgumentNullException("parameterStates", "Parameter states must be provided for result " + result);

                return;
            }

            var states = parameterStates.ToArray();
            if (RequiresParameterData(result))
            {
                // For Set and Update, each collection needs a non-null States list with no null
                // entries; Get accepts collections without data.
                if (states.Any(ps => ps.States == null) || states.SelectMany(ps => ps.States).Any(s => s == null))
                    throw new ArgumentException("parameterStates");
            }
        }
    }
}
