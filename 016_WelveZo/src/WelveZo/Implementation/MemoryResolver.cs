/*
 * Classifies Result values and checks that the parameter states given with a result fit that
 * result. Ok, Error and UnknownParameter are the known results, and only Ok and UnknownParameter
 * carry a parameter list. Validate uses both tests to decide what it demands.
 */
using System;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Implementation
{
    internal static class MemoryResolver
    {
        public static bool IsKnownResult(Result result)
        {
            switch (result)
            {
                case Result.Ok:
                case Result.Error:
                case Result.UnknownParameter:
                    return true;
            }
            return false;
        }

        public static bool HasParameterDatumList(Result result)
        {
            switch (result)
            {
                case Result.Ok:
                case Result.UnknownParameter:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A null list throws only for known results, and any other Result accepts null. A non-null
        /// list is checked only for Ok and UnknownParameter, where each collection needs non-null
        /// States with no null entries, so Error accepts any list.
        /// </summary>
        public static void Validate(this Result result, System.Collections.Generic.IEnumerable<ParameterStateCollection> parameterStates)
        {
            if (parameterStates == null)
            {
                if (IsKnownResult(result))
                {
                    throw new ArgumentNullException("parameterStates", "Parameter states must be provided for result " + result);
                }
            }
            else
            {
                var parameterStateCollections = parameterStates as ParameterStateCollection[] ?? parameterStates.ToArray();
                if (HasParameterDatumList(result))
                {
                    if (parameterStateCollections.Any(c => c.States == null) ||
                            parameterStateCollections.SelectMany(c => c.States).Any(p => p == null))
                    {
                        throw new ArgumentException("parameterStates");
                    }
                }
            }
        }
    }
}
