/*
 * Classifies operation results and checks that the parameter-state collections are present as each
 * result requires. ConnectConfig is true for UnacknowledgedOk, SequentialOk and IndependentOk.
 * JoinPlugin is true only for the last two. AddWindow throws when the collections are null for any
 * of the three OK results. For SequentialOk and IndependentOk it also throws when any collection's
 * States is null or holds a null entry. Any other result passes unchecked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Implementation
{
    internal static class DriveEditor
    {
        public static bool ConnectConfig(Result result)
        {
            switch (result)
            {
                case Result.UnacknowledgedOk:
                case Result.SequentialOk:
                case Result.IndependentOk:
                    return true;
                default:
                    return false;
            }
        }

        public static bool JoinPlugin(Result result)
        {
            if (result == Result.SequentialOk ||
                result == Result.IndependentOk)
            {
                return true;
            }
            return false;
        }

        public static void AddWindow(this Result result, IEnumerable<ParameterStateCollection> collections)
        {
            if (collections == null)
            {
                if (ConnectConfig(result))
                {
                    // A null collection is accepted only for results outside the three OK values.
                    throw new ArgumentNullException("parameterStates", "Parameter states must be provided for result " + result);
                }
                return;
            }

            // The input is copied once, so the two checks below do not enumerate the caller's
            // sequence twice.
            var collectionsList = collections.ToArray();
            if (JoinPlugin(result))
            {
                // UnacknowledgedOk skips this block, so its collections are required to exist but
                // their contents are not checked.
                if (collectionsList.Any(coll => coll.States == null) ||
                    collectionsList.SelectMany(coll => coll.States).Any(data => data == null))
                {
                    throw new ArgumentException("parameterStates");
                }
                return;
            }
        }
    }
}
