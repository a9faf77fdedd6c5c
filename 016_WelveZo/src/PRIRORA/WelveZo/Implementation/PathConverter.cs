/*
 * Classifies operation results and checks that the parameter states passed with a result fit it.
 * Three receive failures require states to be present, and two of those three also require every
 * state entry to be non-null.
 */
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PRIRORA.WelveZo.Implementation
{
    static class PathConverter
    {
        public static bool ReplaceContext( Result result )
        {
            return result == Result.ReceiveCanDetachFailure ||
                   result == Result.ReceiveMemberNotFound ||
                   result == Result.ReceiveMemberDoesNotOwn;
        }
        public static bool ProcessTextFile( Result result )
        {
            return result == Result.ReceiveMemberNotFound || result == Result.ReceiveMemberDoesNotOwn;
        }

        /// <summary>
        /// Returns without error when states are null for any other result, and when states are
        /// given for a result outside the two checked ones.
        /// </summary>
        public static void BatchBuildPackage( this Result result, IEnumerable<ParameterStateCollection> parameterStates )
        {
            if (parameterStates == null)
            {
                if (ReplaceContext( result ))
                    throw new ArgumentNullException( "parameterStates", "Parameter states must be provided for result " + result );
            }
            else
            {
                var states = parameterStates.ToArray();

                if (ProcessTextFile( result ))
                {
                    // Null States collections are tested first so the SelectMany never
                    // dereferences null; ReceiveCanDetachFailure with states present skips this
                    // check entirely.
                    if (states.Any( s => s.States == null ) ||
                        states.SelectMany( s => s.States.AsEnumerable() ).Any( p => p == null ))
                        throw new ArgumentException( "parameterStates" );
                }
            }
        }
    }
}
