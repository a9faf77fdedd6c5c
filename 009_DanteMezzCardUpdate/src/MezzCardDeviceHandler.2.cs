/*
 * Declares the device contract versions and model IDs this card handler supports, with the model
 * IDs taken from SupportedModels as the node filter does, and builds a MezzCardProgrammingSession
 * for each memory block specification it receives.
 */
using System.Collections.Generic;

using DanteFacade;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;

namespace DanteMezzCard.Update
{
	/// <summary>
	/// An <see cref="IDanteProgrammableDevice"/> handler that supports updating the card's firmware.
	/// </summary>
	internal sealed class MezzCardDeviceHandler : DanteProgrammableDeviceHandler
	{
		/// <inheritdoc />
		public override IEnumerable<Version> SupportedDeviceContractVersions
		{
			get
			{
				// The iterator lazily yields three entries on each enumeration: Version.None, then
				// 1.0 and 2.0.
				yield return Version.None;
				yield return new Version(1, 0);
				yield return new Version(2, 0);
			}
		}

		/// <inheritdoc />
		protected override IEnumerable<Id64> SupportedModelIds
			=> SupportedModels.ModelIds;

		/// <inheritdoc />
		public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
			=> new MezzCardProgrammingSession(memoryBlockSpecification);
	}
}
