/*
 * Programming session for the mezzanine card that keeps the base session behaviour but sets its
 * own timeouts: 30 seconds for the start-download command and one minute to confirm a page.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using System;

namespace DanteMezzCard.Update
{
    
    internal sealed class MezzCardProgrammingSession : DanteProgrammingSession
    {
        public MezzCardProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification) : base(memoryBlockSpecification)
        {
        }

        public override TimeSpan StartDownloadCommandTimeout
        {
            get { return TimeSpan.FromSeconds(30); }
        }

        public override TimeSpan ConfirmPageTimeout
        {
            get { return TimeSpan.FromMinutes(1); }
        }
    }
}
