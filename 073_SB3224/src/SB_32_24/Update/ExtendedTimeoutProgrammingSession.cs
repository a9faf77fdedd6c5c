/*
 * Stretches a Dante programming session's waits: three timeouts are read from the base session and
 * multiplied tenfold before the updater uses them, while all other behaviour stays as inherited.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace SB_32_24.Update
{
	internal sealed class ExtendedTimeoutProgrammingSession : DanteProgrammingSession
	{
        /// <summary>
        /// Factor applied to tick counts, so a 3-second base timeout becomes 30 seconds.
        /// </summary>
        const Int32 TimeoutMultiplier = 10;

        public ExtendedTimeoutProgrammingSession( MemoryBlockProgrammingSpecification specification )
			: base( specification )
		{
			PriroraAssert.Assert( specification != null );
		}

		#region Private Methods

		static TimeSpan ScaleTimeout( TimeSpan timeout )
		{
			return new TimeSpan( timeout.Ticks * TimeoutMultiplier );
		}

		#endregion

		#region Overrides

		public override TimeSpan StartDownloadCommandTimeout { get { return ScaleTimeout( base.StartDownloadCommandTimeout ); } }

		public override TimeSpan ConfirmPageTimeout { get { return ScaleTimeout( base.ConfirmPageTimeout ); } }

		public override TimeSpan EndProgrammingResponseTimeout { get { return ScaleTimeout( base.EndProgrammingResponseTimeout ); } }

		#endregion
	}
}
