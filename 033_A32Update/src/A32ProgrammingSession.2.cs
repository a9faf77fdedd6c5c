/*
 * Adapts the base Dante programming session for A32 devices by making three of its timeouts, for
 * the start download command, page confirmation and the end-programming response, ten times
 * longer, while all other session behavior comes from the base class.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.UtilsLib;
using PRIRORA.SerialUpdate;

namespace A32.Update
{
    internal sealed class A32ProgrammingSession : DanteProgrammingSession
    {
        private const int TimeoutFactor = 10;

        public A32ProgrammingSession(MemoryBlockProgrammingSpecification specification)
            : base(specification)
        {
            // The base constructor has already received the specification by the time this check
            // runs.
            PriroraAssert.Assert(specification != null);
        }

        private static TimeSpan ScaleTimeout(TimeSpan timeout)
        {
            // Ticks are multiplied by ten, so a base timeout of 2 seconds becomes 20 seconds.
            return new TimeSpan(timeout.Ticks * 10);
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
