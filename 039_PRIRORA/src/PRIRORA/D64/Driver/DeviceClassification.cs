/*
 * Identifies D64 devices to the driver layer through a fixed classification name, one model ID and
 * a default display name.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.TempestDante.IODevice;

namespace PRIRORA.D64.Driver
{
	public sealed class DeviceClassification : PriroraDeviceClassification
	{
		public DeviceClassification() : base("D64") { }

		static readonly Id64 modelId = new Id64(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xAB, 0x17, 0x9B });
		/// <summary>
		/// The sequence holds only the single static model ID.
		/// </summary>
		public override IEnumerable<Id64> ModelIds { get { yield return modelId; } }

		public override string DefaultName { get { return "PRIRORA-NetIO-SBd64"; } }
	}
}
