/*
 * Programming session that keeps the base behaviour except for three timeouts (start download
 * command, page confirmation and end programming response), each stretched to ten times the base
 * value.
 */
using System;
using PRIRORA.UtilsLib;
using PRIRORA.SerialUpdate;
using PRIRORA.DanteSerialUpdate;

namespace SB_32_24.Update
{
    internal sealed class FirmwareProgrammingSession : DanteProgrammingSession
    {
        private const int TimeoutFactor = 10;

        public FirmwareProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockProgrammingSpecification)
            : base(memoryBlockProgrammingSpecification)
        {
            // Runs only after the base constructor has already received the specification.
            PriroraAssert.Assert(memoryBlockProgrammingSpecification != null);
        }

        private static TimeSpan ResolveTimeout(TimeSpan timeout)
        {
            // Multiplies the tick count, so a base timeout of 2 seconds becomes 20 seconds.
            return new TimeSpan(timeout.Ticks * TimeoutFactor);
        }

        public override TimeSpan StartDownloadCommandTimeout => ResolveTimeout(base.StartDownloadCommandTimeout);
        public override TimeSpan ConfirmPageTimeout => ResolveTimeout(base.ConfirmPageTimeout);
        public override TimeSpan EndProgrammingResponseTimeout => ResolveTimeout(base.EndProgrammingResponseTimeout);
    }
}
