/*
 * Lengthens the waits of a Dante programming session. The start-download, page-confirmation and
 * end-programming response timeouts each return the base value multiplied by ten. All other
 * session behaviour comes from the base class.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;
using System;

namespace SB_16_12.Update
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
            // Scales the tick count, so fractions of a second carry through; for example, a 1.5
            // second base timeout becomes 15 seconds.
            return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
        }

        public override TimeSpan StartDownloadCommandTimeout => ExtendTimeout(base.StartDownloadCommandTimeout);

        public override TimeSpan ConfirmPageTimeout => ExtendTimeout(base.ConfirmPageTimeout);

        public override TimeSpan EndProgrammingResponseTimeout => ExtendTimeout(base.EndProgrammingResponseTimeout);
    }
}
