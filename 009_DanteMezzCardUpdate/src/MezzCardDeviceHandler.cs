/*
 * Describes the mezzanine card to the Dante update framework by listing the device contract
 * versions and model ids it supports, and builds a card-specific programming session from a memory
 * block specification.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;
using System.Collections.Generic;

namespace DanteMezzCard.Update
{
    /// <summary>
    /// Device handler of the mezzanine card.
    /// </summary>
	internal sealed class MezzCardDeviceHandler : DanteProgrammableDeviceHandler
	{
		public MezzCardDeviceHandler()
		{
		}

		/// <inheritdoc />
		public override IEnumerable<Version> SupportedDeviceContractVersions
		{
			get
			{
				// Version.None is listed alongside 1.0 and 2.0, so a device that reports no
				// contract version is also among the supported values.
				yield return Version.None;
				yield return new Version(1, 0);
				yield return new Version(2, 0);
				yield break;
			}
		}

		/// <inheritdoc />
		protected override IEnumerable<DanteFacade.Id64> SupportedModelIds
		{
			get
			{
				// Reads the shared model list, so this handler and the node filter provider match
				// the same ids.
				return MezzCardModels.ModelIds;
			}
		}

		/// <inheritdoc />
		public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
		{
			// Each call creates a new session that carries the card's own start-download and
			// page-confirm timeouts.
			return new MezzCardProgrammingSession(memoryBlockSpecification);
		}
	}
}
