/*
 * Programming session for this device that keeps the base Dante session behaviour but multiplies
 * three of its timeouts by ten: start download, page confirmation and end-of-programming response.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace SB_16_12.Update
{
    internal sealed class Sb1612ProgrammingSession : DanteProgrammingSession
    {
        /// <summary>
        /// Factor applied to the base timeouts; for example, a base of 2 seconds becomes 20
        /// seconds.
        /// </summary>
        const int TimeoutMultiplier = 10;

        public Sb1612ProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
            : base(memoryBlockSpecification)
        {
            // The check runs after the base constructor has already received the specification.
            PriroraAssert.Assert(memoryBlockSpecification != null);
        }


        private static TimeSpan ScaleTimeout(TimeSpan timeout)
        {
            // Scales the raw tick count so no precision is lost; for example, 500 ms (5,000,000
            // ticks) becomes 50,000,000 ticks, which is 5 s.
            return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
        }

        public override TimeSpan StartDownloadCommandTimeout
        {
            get
            {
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
