/*
 * Defines the driver for a 16-input, 0-output stage box and the factory that builds it. The
 * driver's constructor is private, so the nested StubTable, created with an
 * UncompensatedSixteenInClassification, is the only path to an instance here: its JoinPane
 * override passes the construction arguments straight to that constructor. The base class receives
 * fixed channel ranges, and FinishInit runs after base construction has finished.
 */
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;

namespace DanteStageBox.Driver
{
	[DeviceClassification("16 In Dante Stage Box", false)]
	[StageBoxSpecification(16, 0, 4, 4)]
	[StageBoxDeviceContracts]
	internal sealed class AddinDesigner : ConditionInfo
	{
		public const ushort childSession = 16;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver");

		private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver(info)", System.Diagnostics.SourceLevels.Information);

		/// <summary>
		/// The first range carries 16 and the second 0, matching the 16 and 0 at the start of the
		/// StageBoxSpecification attribute; one instance is shared by every driver.
		/// </summary>
		private static readonly DanteChannelRanges channelRanges = new DanteChannelRanges(new RangeSpecifier(16u, 0u), new RangeSpecifier(0u, 0u));

		public override SeverityTraceSource Trace => trace;

		public override SeverityTraceSource InfoTrace => infoTrace;

		private AddinDesigner(DeviceDriverConstructionArgs args)
			: base(args, channelRanges)
		{
			PriroraAssert.Assert(args != null);
			FinishInit();
		}

		internal sealed class StubTable : DeploymentInvoker<AddinDesigner>
		{
			internal StubTable(UncompensatedSixteenInClassification classification)
				: base(classification)
			{
			}

			protected override DeviceDriverBase JoinPane(DeviceDriverConstructionArgs args)
			{
				return new AddinDesigner(args);
			}
		}
	}
}
