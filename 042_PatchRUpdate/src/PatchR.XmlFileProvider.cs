namespace PatchR.Update
{
    using System;

    using PRIRORA.DanteSerialUpdate;

    using PRIRORA.SerialUpdate;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// Programming session with timeouts extended by a fixed scale factor.
    /// </summary>
    internal sealed class FirmwareProgrammingSession : DanteProgrammingSession
    {
        /// <summary>
        /// The timeout scale factor.
        /// </summary>
        private const int timeoutScaleFactor = 10;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareProgrammingSession" /> class.
        /// </summary>
        /// <param name="memoryBlockSpecification">The memory block specification.</param>
        public FirmwareProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
            : base(memoryBlockSpecification)
        {
            // The check runs only after the base constructor has already received the
            // specification, so a null value reaches the base first.
            PriroraAssert.Assert(memoryBlockSpecification != null);
        }

        /// <summary>
        /// Scales the timeout by the timeout scale factor.
        /// </summary>
        /// <param name="defaultDelay">The default timeout.</param>
        /// <returns>The scaled timeout.</returns>
        private static TimeSpan ScaleTimeout(TimeSpan defaultDelay)
        {
            // Multiplies ticks, so a 2 second default becomes 20 seconds; a default beyond roughly
            // a tenth of TimeSpan.MaxValue overflows the long multiplication, silently when
            // unchecked.
            return new TimeSpan(defaultDelay.Ticks * timeoutScaleFactor);
        }

        /// <summary>
        /// Gets the duration of time to wait for a device to respond to the command to start the download.
        /// </summary>
        /// <value>The duration of time to wait for a device to respond to the command to start the download.</value>
        public override TimeSpan StartDownloadCommandTimeout
        {
            get
            {
                // Computed from the base value on each read, so any change to the default carries
                // through scaled by 10.
                return ScaleTimeout(base.StartDownloadCommandTimeout);
            }
        }

        /// <summary>
        /// Gets the duration of time to wait for a device to confirm it has programmed a memory page.
        /// </summary>
        /// <value>The duration of time to wait for a device to confirm it has programmed a memory page.</value>
        public override TimeSpan ConfirmPageTimeout
        {
            get
            {
                // Applies per page, so the total worst-case wait grows with the page count, each
                // page allowing ten times the default.
                return ScaleTimeout(base.ConfirmPageTimeout);
            }
        }

        /// <summary>
        /// Gets the duration of time to wait for a device to respond to the command to end programming.
        /// </summary>
        /// <value>The duration of time to wait for a device to respond to the command to end programming.</value>
        public override TimeSpan EndProgrammingResponseTimeout
        {
            get
            {
                // Scaled like the other two waits; timeouts not overridden here keep their
                // defaults.
                return ScaleTimeout(base.EndProgrammingResponseTimeout);
            }
        }
    }
}
