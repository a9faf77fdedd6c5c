using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace SB_32_24.Update
{
    /// <summary>
    ///     Dante device firmware programming session with extended timeouts.
    /// </summary>
    internal sealed class DeviceProgrammingSession : DanteProgrammingSession
    {
        /// <summary>
        /// Applied to the base timeouts; for example a 2 second base wait becomes 20 seconds.
        /// </summary>
        const int TimeoutMultiplier = 10;

        public DeviceProgrammingSession(MemoryBlockProgrammingSpecification specification) : base(specification)
        {
            // Runs only after the base constructor has already received the specification.
            PriroraAssert.Assert(specification != null);
        }

        static TimeSpan ScaleTimeout(TimeSpan timeout)
        {
            // Multiplies ticks directly; a base timeout above one tenth of TimeSpan.MaxValue would
            // overflow the long tick count.
            return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
        }

        /// <summary>
        /// Gets the start programming command timeout duration.
        /// </summary>
        public override TimeSpan StartDownloadCommandTimeout => ScaleTimeout(base.StartDownloadCommandTimeout);

        /// <summary>
        /// Gets the programming page completion confirmation timeout duration.
        /// </summary>
        public override TimeSpan ConfirmPageTimeout => ScaleTimeout(base.ConfirmPageTimeout);

        /// <summary>
        /// Gets the end programming command response timeout duration.
        /// </summary>
        public override TimeSpan EndProgrammingResponseTimeout => ScaleTimeout(base.EndProgrammingResponseTimeout);
    }
}
