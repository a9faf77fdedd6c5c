using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace A16_D16.Update
{
    /// <summary>
    /// ProgrammingSession with longer timeouts than the default ones.
    /// </summary>
    internal sealed class ExtendedTimeoutProgrammingSession : DanteProgrammingSession
    {
        /// <summary>
        /// Every overridden timeout is multiplied by this factor; timeouts not overridden keep the
        /// base values.
        /// </summary>
        private const int TimeoutFactor = 10;

        public ExtendedTimeoutProgrammingSession(MemoryBlockProgrammingSpecification specification) : base(specification)
        {
            // The check runs after the base constructor, which has already received the
            // specification.
            PriroraAssert.Assert(specification != null);
        }

        private static TimeSpan ExtendTimeout(TimeSpan timeout)
        {
            // Ticks are multiplied directly, so 2 seconds becomes 20 seconds; a timeout above
            // about one tenth of TimeSpan.MaxValue would overflow the long.
            return new TimeSpan(timeout.Ticks * TimeoutFactor);
        }

        /// <summary>
        /// Start Programming command may take longer on this device.
        /// </summary>
        public override TimeSpan StartDownloadCommandTimeout
        {
            get { return ExtendTimeout(base.StartDownloadCommandTimeout); }
        }

        /// <summary>
        /// Write Page command may take longer on this device.
        /// </summary>
        public override TimeSpan ConfirmPageTimeout
        {
            get { return ExtendTimeout(base.ConfirmPageTimeout); }
        }

        /// <summary>
        /// End Programming command may take longer on this device.
        /// </summary>
        public override TimeSpan EndProgrammingResponseTimeout
        {
            get { return ExtendTimeout(base.EndProgrammingResponseTimeout); }
        }
    }
}
