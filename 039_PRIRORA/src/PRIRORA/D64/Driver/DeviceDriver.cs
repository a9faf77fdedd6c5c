/*
 * Drives the D64 stage box on top of the mixed-format stage box driver, declaring 64 primary and
 * 64 secondary inputs, one analog input, two analog outputs and no digital buses through
 * attributes. It rebuilds the routing channel mapping whenever online state or sample rate
 * changes, and the nested factory creates instances.
 */
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox.Annotations;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.D64.Driver
{
	[
	DeviceClassification("D64", false),
	DeviceSpecification(
		0,0,	// Dante ID Codes
		new ushort[] { },
		false,
		0,0,
		true,
		64,64,	// input channelcounts: primary, secondary
		1,2,	// analog in, analog out
		0,		// number of digital io busses
		ImplementsPriroraConMonProtocol = true
	),
	DeviceContracts]
	public sealed class DeviceDriver : MixedFormatStageBox.Driver.DeviceDriver
	{
	    public DeviceDriver(IHostsDevices host, ushort indexOnHost)
		: base(host, indexOnHost)
		{ }

	    static readonly SeverityTraceSource trace = new SeverityTraceSource("D64.Driver.DeviceDriver");
	    // Unlike the general trace, the info trace is created at Information level.
	    static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("D64.Driver.DeviceDriver(info)", SourceLevels.Information);
	    public override SeverityTraceSource Trace { get { return trace; } }
	    public override SeverityTraceSource InfoTrace { get { return infoTrace; } }


	    // Overheating is never announced for this device.
	    public override bool ShouldAnnounceOverheating
	    {
	        get { return false; }
	    }


	    protected override void HandleIsOnlineChanged()
	    {
	        // The base handling runs first, and the mapping refresh follows it.
	        base.HandleIsOnlineChanged();
	        RefreshRoutingDeviceChannelMapping();
        }


	    protected override void HandleSampleRateChanged()
	    {
	        base.HandleSampleRateChanged();
	        RefreshRoutingDeviceChannelMapping();
        }


	    internal sealed class DeviceFactory : DriverFactory<DeviceDriver>
		{
			internal DeviceFactory(DeviceClassification classification) : base(classification) { }


			/// <summary>
			/// Each call creates a new driver bound to the given host and index.
			/// </summary>
			protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
			{
				return new DeviceDriver(host, indexOnHost);
			}
		}
	}
}
