/*
 * Provides the single lazily created host for Dante devices, which accepts attachments and reports
 * itself online from construction onward. It keeps supported classifications free of nulls and
 * duplicates, and hands out each new device the lowest hosting index not yet in use.
 */
using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.SolraLor;

namespace PRIRORA.TempestDante.IODevice
{
	public sealed class DanteDevicesHost  : DevicesHost
	{
        private DanteDevicesHost()
            : base()
        {
            AcceptsAttachments = true;
            base.NetworkStatus = NetworkStatus.Online;
        }

		private static readonly Lazy<DanteDevicesHost> instance =
			new Lazy<DanteDevicesHost>(() => new DanteDevicesHost());

        public static DanteDevicesHost Instance => instance.Value;

		public void RegisterSupportedClassification(DanteDeviceClassification classification)
		{
			// Null and already registered classifications are ignored silently.
			if (classification == null || SupportedClassifications.Contains(classification))
			{
				return;
			}

			base.AddSupportedClassification(classification);
		}

        public override int Id => 0;

		public override string BuildDeviceName(DeviceDriverBase deviceDriver) => deviceDriver.Name;

        public bool GenerateHostingIndex(out ushort hostingIndex)
		{
			// Scans 0 to 65534 and picks the first index no hosted device uses; with 0, 1 and 3
			// taken it gives 2. 65535 is never produced, and if every scanned index is taken First
			// throws InvalidOperationException.
			hostingIndex = Enumerable.Range(0, 65_535).Select(index => (ushort)index).First(IsIndexFree);
			return true;
		}


		public override string ToString() => "Dante";

		private bool IsIndexFree(ushort index)
		{
			return HostedDevices.All(device => !(device.IndexOnHost == index));
		}
	}
}
