using System.Collections.Generic;
using PRIRORA.TempestDante.IODevice;
using DanteFacade;

namespace PRIRORA.A32.Driver
{
	/// <summary>
	/// Maps an <see cref="UnknownDevice"/> to a proper driver for the device
	/// </summary>
	public sealed class DeviceClassification : PriroraDeviceClassification
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public DeviceClassification() : base("A32") { }

		/// <summary>
		/// Return the model IDs of the device
		/// </summary>
		public override IEnumerable<Id64> ModelIds =>
			 GetModelIds();

		/// <summary>
		/// Enumerates the model IDs
		/// </summary>
		static IEnumerable<Id64> GetModelIds()
		{
			// Exactly one model ID is yielded, so only units reporting this ID are matched to this
			// classification.
			yield return modelId;
		}
		/// <summary>
		/// Built once and shared; every enumeration of ModelIds yields this same instance.
		/// </summary>
		private static readonly Id64 modelId = new Id64(new byte[] { 0, 0, 0, 0, 0, 0xab, 0x17, 0x9a });

		/// <summary>
		/// Return default name hardcoded here.
		/// </summary>
		public override string DefaultName
		{
			// Returns the same name on every read.
			get
			{
				// A fixed literal, so every unit of this model gets the same default name.
				return "PRIRORA-NetIO-SBa32";
			}
		}
	}
}
