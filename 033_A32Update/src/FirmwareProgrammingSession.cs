/*
 * Programming session that keeps the base protocol but multiplies three of its response timeouts
 * tenfold: starting the download, confirming a page and ending programming.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace A32.Update
{
    internal sealed class FirmwareProgrammingSession : DanteProgrammingSession
    {
        private const int TimeoutMultiplier = 10;
        public FirmwareProgrammingSession(MemoryBlockProgrammingSpecification specification)
            : base(specification)
        {
            PriroraAssert.Assert(specification != null);
        }
        private static TimeSpan ExtendTimeout(TimeSpan timeout)
            => new TimeSpan(timeout.Ticks * TimeoutMultiplier);

        public override TimeSpan StartDownloadCommandTimeout => FirmwareProgrammingSession.ExtendTimeout(base.StartDownloadCommandTimeout);

        public override TimeSpan ConfirmPageTimeout => ExtendTimeout(base.ConfirmPageTimeout);
        public override TimeSpan EndProgrammingResponseTimeout => ExtendTimeout(base.EndProgrammingResponseTimeout);

    }
}
