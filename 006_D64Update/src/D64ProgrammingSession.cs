/*
 * A programming session that keeps the base Dante session behaviour but makes three response
 * timeouts ten times longer: start download, confirm page and end programming. Each overridden
 * property reads the base value first and scales it through ExtendTimeout, so a change to a base
 * default carries through here.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace D64.Update
{
    internal sealed class D64ProgrammingSession : DanteProgrammingSession
    {
        private const int TimeoutMultiplier = 10;

        public D64ProgrammingSession(MemoryBlockProgrammingSpecification specification)
            : base(specification)
        {
            // The base constructor has already run with this argument when this check is reached.
            PriroraAssert.Assert(specification != null);
        }

        private static TimeSpan ExtendTimeout(TimeSpan timeout)
        {
            // Multiplies ticks, so a base timeout of 2 seconds (20,000,000 ticks) becomes
            // 200,000,000 ticks, which is 20 seconds.
            return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
        }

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
