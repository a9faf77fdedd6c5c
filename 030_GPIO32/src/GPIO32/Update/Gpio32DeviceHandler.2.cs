/*
 * Registers GPIO32 hardware with the Dante update framework: it advertises device contract
 * versions 2.0 and 3.0, takes its model IDs from ModelIdsProvider, and turns each memory block
 * specification into a Gpio32ProgrammingSession.
 */
using System.Collections.Generic;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.GPIO32.Update;
using PRIRORA.SerialUpdate;

namespace GPIO32.Update
{
	sealed class Gpio32DeviceHandler : DanteProgrammableDeviceHandler
	{
		public Gpio32DeviceHandler()
		{
		}

		public override IEnumerable<Version> SupportedDeviceContractVersions
		{
			get
			{
				// The iterator runs lazily, so each enumeration yields new Version objects in this
				// order.
				yield return new Version(2, 0);
				yield return new Version(3, 0);
			}
		}

		protected override IEnumerable<DanteFacade.Id64> SupportedModelIds
		{
			get
			{
				return ModelIdsProvider.SupportedModelIds;
			}
		}

		public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
		{
			return new Gpio32ProgrammingSession(memoryBlockSpecification);
		}
	}
}
