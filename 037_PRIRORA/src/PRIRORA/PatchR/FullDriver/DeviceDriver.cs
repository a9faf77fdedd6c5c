/*
 * Defines the PatchR driver as a thin subclass of the shared mixed-format stage box driver, with
 * its hardware described by attributes. DriverComposer.ComposeDriver builds a
 * DeviceClassification, wraps it in the nested Factory and registers that factory with the global
 * Dante driver factory. The factory's CreateDevice then builds one DeviceDriver for each host and
 * index it is given. The driver itself adds only its two trace sources.
 */
using System;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.MixedFormatStageBox.Annotations;




namespace PRIRORA.PatchR.FullDriver
{
	/// <summary>
	/// Hardware layout: 16 audio and 16 AES channels in each direction, mic-capable inputs 9 to 12,
	/// four GPIs and four GPOs, one temperature sensor, two PSUs and no fans.
	/// </summary>
	[DeviceClassification ("PatchR", false)]
	[PRIRORA.MixedFormatStageBox.Driver.DeviceSpecification (
		audioInputCount		: 16,
		audioOutputCount		: 16,
		audioInputsWithMic	: new ushort [] { 9, 10, 11, 12 },
		lineOnlyInputsHaveGain	: false,
		gpiInputCount		: 4,
		gpiOutputCount		: 4,
		gposHaveOwnership				: false,
		aesInputCount				: 16,
		aesOutputCount				: 16,
		temperatureSensorCount		: 1,
		psuCount	: 2,
		fanCount	: 0,
		ImplementsPriroraConMonProtocol = true)]
	[DeviceContracts]
	public class DeviceDriver : PRIRORA.MixedFormatStageBox.Driver.DeviceDriver
	{
		#region Construction

		public DeviceDriver (IHostsDevices host, UInt16 indexOnHost)
			: base (host, indexOnHost)
		{
		}
		#endregion

		#region Trace

		static readonly SeverityTraceSource sevTrace       = new SeverityTraceSource ("PatchR.Driver.DeviceDriver");
		// This second source is fixed at Information level and is what InfoTrace returns.
		static readonly SeverityTraceSource sevTraceInfo   = new SeverityTraceSource ("PatchR.Driver.DeviceDriver(info)", System.Diagnostics.SourceLevels.Information);

		#endregion

		#region Monitoring
		public override SeverityTraceSource Trace
		{
			get { return sevTrace; }
		}

		public override SeverityTraceSource InfoTrace
		{
			get { return sevTraceInfo; }
		}
		#endregion

		internal sealed class Factory : DriverFactory<DeviceDriver>
		{
			internal Factory (DeviceClassification c)
				: base (c)
			{
			}

			protected override DeviceDriverBase CreateDevice (IHostsDevices host, UInt16 indexOnHost)
			{
				return new DeviceDriver (host, indexOnHost);
			}
		}
	}


	public static class DriverComposer
	{
		public static void ComposeDriver()
		{
			GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory
				(new DeviceDriver.Factory (new DeviceClassification()));
		}
	}
}
