/*
 * Describes PatchR devices to the Dante layer: it passes the tag "PatchR" to the base class, lists
 * one fixed model id, and supplies a fixed default device name.
 */
using System;
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.TempestDante.IODevice;


namespace PRIRORA.PatchR.FullDriver
{
	public sealed class DeviceClassification : DanteDeviceClassification
	{

		public DeviceClassification()
			: base ("PatchR")
		{
		}


		public override IEnumerable<Id64> ModelIds
		{
			get
			{
				yield return modelId;
			}
		}

		public override string DefaultName
		{
			get { return "PRIRORA-NetIO-PatchR"; }
		}

		readonly static Id64 modelId = new Id64 (new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xab, 0x17, 0x9e }); // Don't change : Model Number

	}
}
