using System;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteMezzCard.Update
{
	/// <summary>
	/// Manages the execution of a programming session for the supported Dante card.
	/// </summary>
	internal sealed class MezzCardProgrammingSession : DanteProgrammingSession
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MezzCardProgrammingSession"/> class.
		/// </summary>
		/// <param name="memoryBlockSpecification">The specification of the memory block on the device.</param>
		public MezzCardProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
			: base(memoryBlockSpecification)
		{
		}

		/// <inheritdoc />
		public override TimeSpan StartDownloadCommandTimeout
			=> TimeSpan.FromSeconds(30);

		/// <inheritdoc />
		public override TimeSpan ConfirmPageTimeout
			=> TimeSpan.FromMinutes(1);
	}
}
