/*
 * Wraps the standard Dante programming session and makes three of its timeouts ten times longer:
 * start-download, page confirmation and end-of-programming response. All other behaviour comes
 * from the base class. Each property reads the base value on every access and scales it then.
 */
namespace SB_16_12.Update
{
    using System;
    using PRIRORA.DanteSerialUpdate;
    using PRIRORA.UtilsLib;

    internal sealed class ExtendedTimeoutProgrammingSession : DanteProgrammingSession
    {
        /// <summary>
        /// Applied by ExtendTimeout to each overridden timeout.
        /// </summary>
        private const int TimeoutMultiplier = 10;

        public ExtendedTimeoutProgrammingSession(PRIRORA.SerialUpdate.MemoryBlockProgrammingSpecification specification)
            : base(specification)
        {
            PriroraAssert.Assert(specification != null);
        }

        private static TimeSpan ExtendTimeout(TimeSpan timeout)
        {
            // Scales the tick count, so a 2-second base (20,000,000 ticks) becomes 20 seconds;
            // bases above a tenth of the long tick range would overflow.
            return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
        }

        public override System.TimeSpan StartDownloadCommandTimeout
        {
            get
            {
                return ExtendTimeout(base.StartDownloadCommandTimeout);
            }
        }

        public override System.TimeSpan ConfirmPageTimeout
        {
            get
            {
                return ExtendTimeout(base.ConfirmPageTimeout);
            }
        }
        public override System.TimeSpan EndProgrammingResponseTimeout
        {
            get
            {
                return ExtendTimeout(base.EndProgrammingResponseTimeout);
            }
        }
    }
}
