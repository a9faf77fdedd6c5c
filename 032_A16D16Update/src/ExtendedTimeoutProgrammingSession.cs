/*
 * Provides a Dante programming session that lengthens three of the base session's timeouts:
 * starting a download, confirming a page and waiting for the end-of-programming response. Each
 * override reads the base value and passes it through one scaling helper.
 */
using System;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace A16_D16.Update
{
    internal sealed class ExtendedTimeoutProgrammingSession : DanteProgrammingSession
    {
        private const int TimeoutMultiplier = 10;

        public ExtendedTimeoutProgrammingSession(MemoryBlockProgrammingSpecification specification)
            : base(specification)
        {
            PriroraAssert.Assert(specification != null);
        }

        private static TimeSpan ExtendTimeout(TimeSpan timeout)
        {
            // Multiplies the tick count, so a 2-second base timeout becomes 20 seconds.
            return new TimeSpan(timeout.Ticks*TimeoutMultiplier);
        }

        public override TimeSpan StartDownloadCommandTimeout => ExtendTimeout(base.StartDownloadCommandTimeout);
        public override TimeSpan ConfirmPageTimeout => ExtendTimeout(base.ConfirmPageTimeout);
        public override TimeSpan EndProgrammingResponseTimeout => ExtendTimeout(base.EndProgrammingResponseTimeout);
    }
}
