/*
 * Groups functions so that a quick tap on any one clears the pending press timing of every
 * registered member, the caller included.
 */
using System.Collections.Generic;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class MomentaryIntercancelSet
    {
        private readonly List<LatchToMomentarySwitch.ICancelsPendingMomentary> momentaryIntercancellingFunctions = new List<LatchToMomentarySwitch.ICancelsPendingMomentary>();
        public MomentaryIntercancelSet() { }

        /// <summary>
        /// Members are visited in registration order.
        /// </summary>
        public void CancelPendingMomentaryReleases()
        {
            foreach (var momentaryIntercancellingFunction in momentaryIntercancellingFunctions)
            {
                momentaryIntercancellingFunction.CancelPendingMomentaryAction();
            }
        }

        /// <summary>
        /// Duplicates are not checked, so a function registered twice is cancelled twice.
        /// </summary>
        public void RegisterFunction(LatchToMomentarySwitch.ICancelsPendingMomentary momentaryIntercancellingFunction)
        {
            momentaryIntercancellingFunctions.Add(momentaryIntercancellingFunction);
        }
    }
}
