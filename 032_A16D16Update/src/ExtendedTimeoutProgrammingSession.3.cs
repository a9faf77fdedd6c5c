/*
 * Lengthens three waits used while programming a device's memory blocks. Each timeout the base
 * session reports is multiplied by ten. The affected waits are the start of a download, each page
 * confirmation and the end-of-programming response. Every other session behaviour is inherited
 * unchanged. The handler builds one of these sessions for each memory block specification.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace A16_D16.Update
{
    sealed class ExtendedTimeoutProgrammingSession : DanteProgrammingSession
    {
        /// <summary>
        /// Factor applied to every overridden timeout; raising it lengthens all three waits
        /// together.
        /// </summary>
        private const int TimeoutMultiplier = 10;

         
        public ExtendedTimeoutProgrammingSession(MemoryBlockProgrammingSpecification specification)
            : base(specification)
        {
            PriroraAssert.Assert(specification != null);
        }

          
        private static TimeSpan ScaleTimeout(TimeSpan timeout)
        {
            // Scales by ticks rather than seconds, so fractional durations keep their precision,
            // e.g. 2.5 s becomes 25 s.
            return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
        }

         
        public override TimeSpan StartDownloadCommandTimeout
        {
            get
            {
                // Each getter reads the base value on every call, so a changed base timeout is
                // scaled as well.
                return ScaleTimeout(base.StartDownloadCommandTimeout);
            }
        }

         
        public override TimeSpan ConfirmPageTimeout
        {
            get
            {
                return ScaleTimeout(base.ConfirmPageTimeout);
            }
        }

         
        public override TimeSpan EndProgrammingResponseTimeout
        {
            get
            {
                return ScaleTimeout(base.EndProgrammingResponseTimeout);
            }
        }
    }
}
