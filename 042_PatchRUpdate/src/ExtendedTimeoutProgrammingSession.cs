/*
 * Makes the Dante programming session wait ten times longer for three device responses: starting a
 * download, confirming a page and ending programming. Each of these timeouts is the base session's
 * value scaled, so any change to the base values carries through. All other session behaviour is
 * inherited unchanged.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace PatchR.Update
{
    internal sealed class ExtendedTimeoutProgrammingSession : DanteProgrammingSession
    {
        private const int TimeoutMultiplier = 10;
        public ExtendedTimeoutProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification) : base(memoryBlockSpecification)
        {
            PriroraAssert.Assert(memoryBlockSpecification != null);
        }

        /// <summary>
        /// Multiplies the raw tick count, so a 2-second base timeout becomes 20 seconds.
        /// </summary>
        private static TimeSpan ScaleTimeout(TimeSpan timeout) { return new TimeSpan(timeout.Ticks * TimeoutMultiplier); }

        public override TimeSpan StartDownloadCommandTimeout { get { return ScaleTimeout(base.StartDownloadCommandTimeout); } }
        public override TimeSpan ConfirmPageTimeout { get { return ScaleTimeout(base.ConfirmPageTimeout); } }
        public override TimeSpan EndProgrammingResponseTimeout { get { return ScaleTimeout(base.EndProgrammingResponseTimeout); } }
    }
}
