/*
 * The concrete classifications that the driver factories are built with; each passes a title equal
 * to its driver's DeviceClassification string and supplies a default device name.
 */
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;

namespace PRIRORA.DanteStageBox.Driver.Models
{
	/// <summary>
	/// Its title equals the DeviceClassification string on OutlineSettings, whose IconHelper
	/// factory takes this type.
	/// </summary>
	public sealed class UncompensatedEightInOutClassification : EightInOutClassification
	{
		public override string DefaultName => "PRIRORA-NetIO-SBi8o8";

		public UncompensatedEightInOutClassification()
			: base("8 I/O Dante Stage Box")
		{
		}
	}
	/// <summary>
	/// Concrete classification for the 16 in box; its title matches the DeviceClassification
	/// attribute on UncompensatedSixteenInDeviceDriver.
	/// </summary>
	public sealed class UncompensatedSixteenInClassification : SixteenInClassification
	{
		public override string DefaultName => "PRIRORA-NetIO-SBi16";

		public UncompensatedSixteenInClassification()
			: base("16 In Dante Stage Box")
		{
		}
	}
}
