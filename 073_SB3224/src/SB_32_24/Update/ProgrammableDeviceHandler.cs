/*
 * Describes which devices this updater may program and how: it lists the accepted contract
 * versions and model IDs, and every session it builds uses the lengthened timeouts of
 * ExtendedTimeoutProgrammingSession.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.SerialUpdate;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SB_32_24.Update;

namespace SB_32_24.Update
{
    internal sealed class ProgrammableDeviceHandler : DanteProgrammableDeviceHandler
    {
        public ProgrammableDeviceHandler()
        {
        }

		#region Overrides

		public override IEnumerable<Version> SupportedDeviceContractVersions
		{
			get
			{
                // The iterator body runs afresh on each enumeration, yielding versions 1.0, 2.0
                // and 3.0 in that order.
                yield return new Version(1, 0);
                yield return new Version(2, 0);
                yield return new Version(3, 0);
                yield break;
			}
		}

		protected override IEnumerable<Id64> SupportedModelIds
		{
			get { return ModelIdsProvider.SupportedModelIds; }
		}

        public override ProgrammingSession BuildProgrammingSession( MemoryBlockProgrammingSpecification memoryBlockSpecification )
		{
			return new ExtendedTimeoutProgrammingSession( memoryBlockSpecification );
		}

		#endregion
    }
}
