/*
 * A GPIO32 programming session that keeps the base Dante session behaviour but stretches three
 * timeouts to ten times their base value: start download, page confirmation and end of
 * programming.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.UtilsLib;
using PRIRORA.SerialUpdate;
using System;

namespace GPIO32.Update
{
	sealed class Gpio32ProgrammingSession : DanteProgrammingSession
	{
		const int TimeoutMultiplier = 10;

		public Gpio32ProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification) 
			: base(memoryBlockSpecification)
		{
			PriroraAssert.Assert(memoryBlockSpecification != null);
		}

		/// <summary>
		/// Multiplies the tick count, so a 2 s base timeout becomes 20 s.
		/// </summary>
		private static TimeSpan ExtendTimeout(TimeSpan timeout)
		{
			return new TimeSpan(timeout.Ticks * TimeoutMultiplier);
		}

		public override TimeSpan StartDownloadCommandTimeout
		{
			get
			{
				return ExtendTimeout(base.StartDownloadCommandTimeout);
			}
		}

		public override TimeSpan ConfirmPageTimeout
		{
			get
			{
				return ExtendTimeout(base.ConfirmPageTimeout);
			}
		}

		public override TimeSpan EndProgrammingResponseTimeout
		{
			get
			{
				return ExtendTimeout(base.EndProgrammingResponseTimeout);
			}
		}
	}
}
