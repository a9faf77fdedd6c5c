/*
 * Programming session for GPIO32 devices that keeps the base behaviour but multiplies three
 * timeouts by ten: start download, page confirmation and end programming response.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace GPIO32.Update
{
    internal sealed class Gpio32ProgrammingSession : DanteProgrammingSession
    {
        private const int TimeoutMultiplier = 10;
        public Gpio32ProgrammingSession(MemoryBlockProgrammingSpecification specification)
            : base(specification)
        {
            // The assertion runs only after the base constructor has already received the
            // specification.
            PriroraAssert.Assert(specification != null);
        }

        /// <summary>
        /// Multiplies the tick count by ten, so a 2 second base timeout becomes 20 seconds.
        /// </summary>
        private static TimeSpan ScaleTimeout(TimeSpan timeout)
        {
            return new TimeSpan(timeout.Ticks * 10L);
        }
        
        public override TimeSpan StartDownloadCommandTimeout
        {
            get { return ScaleTimeout(base.StartDownloadCommandTimeout); }
        }

        public override TimeSpan ConfirmPageTimeout
        {
            get { return ScaleTimeout(base.ConfirmPageTimeout); }
        }

        public override TimeSpan EndProgrammingResponseTimeout
        {
            get { return ScaleTimeout(base.EndProgrammingResponseTimeout); }
        }
    }
}
