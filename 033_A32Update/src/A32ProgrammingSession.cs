/*
 * Programming session that keeps the base Dante session behaviour but lengthens three timeouts.
 * Each overridden property reads the base class value and passes it through ExtendTimeout, which
 * scales it by TimeoutMultiplier.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;
using System;

namespace A32.Update
{
    internal sealed class A32ProgrammingSession : DanteProgrammingSession
    {
        /// <summary>
        /// ExtendTimeout multiplies every overridden timeout by this factor.
        /// </summary>
        private const int TimeoutMultiplier = 10;

        public A32ProgrammingSession(MemoryBlockProgrammingSpecification specification) : base(specification)
        {
            // The specification has already been passed to the base constructor when this check
            // runs.
            PriroraAssert.Assert(specification != null);
        }

        private static TimeSpan ExtendTimeout(TimeSpan timeout)
        {
            // Scales the tick count directly, so a 2-second base timeout becomes 20 seconds.
            return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
        }

        /// <summary>
        /// Other timeouts keep their base values because they are not overridden here.
        /// </summary>
        public override TimeSpan StartDownloadCommandTimeout
        {
            get
            {
                return ExtendTimeout(base.StartDownloadCommandTimeout);
            }
        }

        public override TimeSpan ConfirmPageTimeout
        {
            get
            {
                return ExtendTimeout(base.ConfirmPageTimeout);
            }
        }

        public override TimeSpan EndProgrammingResponseTimeout
        {
            get
            {
                return ExtendTimeout(base.EndProgrammingResponseTimeout);
            }
        }
    }
}
