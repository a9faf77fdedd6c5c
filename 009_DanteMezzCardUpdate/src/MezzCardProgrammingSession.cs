using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using System;

namespace DanteMezzCard.Update
{
    /// <summary>
    /// Programming session of the mezzanine card.
    /// </summary>
    internal sealed class MezzCardProgrammingSession : DanteProgrammingSession
	{
        public MezzCardProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
			: base(memoryBlockSpecification)
		{
		}

        /// <summary>
        /// StartDownloadCommandTimeout = 30 s
        /// </summary>
		public override TimeSpan StartDownloadCommandTimeout
		{
			get
			{
                return TimeSpan.FromSeconds(30.0);
			}
		}

        /// <summary>
        /// ConfirmPageTimeout = 1 min
        /// </summary>
		public override TimeSpan ConfirmPageTimeout
		{
			get
			{
				return TimeSpan.FromMinutes(1.0);
			}
		}
	}
}
