/*
 * Shares one lazily created provider. Its DeviceFactory is read from
 * ProcessorProvider.Instance.Processor once, on first access of Instance, and is then returned
 * unchanged through the static singleton.
 */
using System;
using PRIRORA.DanteDotNet.Routing;

namespace TempestDante
{
	sealed class RoutingDeviceFactoryProvider : IProvidesDeviceFactory
	{
		private RoutingDeviceFactoryProvider()
		{
		    this.deviceFactory = ProcessorProvider.Instance.Processor.DeviceFactory;
		}

		private static readonly Lazy<RoutingDeviceFactoryProvider> INSTANCE_SINGLETON = new Lazy<RoutingDeviceFactoryProvider>(() => new RoutingDeviceFactoryProvider());

		public static RoutingDeviceFactoryProvider Instance { get { return INSTANCE_SINGLETON.Value; } }

		#region IProvidesDeviceFactory Members

        public PRIRORA.DanteDotNet.Routing.DeviceFactory DeviceFactory { get { return this.deviceFactory; } }

		#endregion

		private readonly PRIRORA.DanteDotNet.Routing.DeviceFactory deviceFactory;
	}
}
