/*
 * Ties this function's output to the manufacturer-versions status of the current driver's routing
 * device. When the driver changes, handlers move from the old driver's routing device host and
 * routing device to the new ones, and later routing-device swaps rebind the status handler. Each
 * of these events calls Refresh, and subclasses read the latest status through RemoveProcess.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Utils.Extension;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice.GenericControl
{
	abstract class VectorConverter : PRIRORA.TempestDante.IODevice.GenericControl.DeviceStatusAssignerFunction
	{
		/// <summary>
		/// Device whose status event is currently subscribed, kept so that handler can be detached
		/// when the device is replaced.
		/// </summary>
		private RoutingDevice routingDevice;

		protected VectorConverter(FunctionId functionId, DisplayAs displayAs, ValueEventArgs valueArgs = null)
            : base(functionId, displayAs, valueArgs)
		{
		}

		protected override bool CanGenerateOutput
		{
			get
			{
				if(!base.CanGenerateOutput)
					return false;

				// The selector runs only for a non-null status, so this is true once a status
				// exists and false otherwise.
				return RemoveProcess(status => status != null);
			}
		}

		protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
		{
			UpdateRoutingDeviceHostSubscription(oldDeviceDriver);
			UpdateRoutingDeviceSubscription();

			base.HandleDeviceChanged(oldDeviceDriver);
		}

		private void UpdateRoutingDeviceHostSubscription(DanteDeviceDriver oldDeviceDriver)
		{
			if(oldDeviceDriver != null)
				oldDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged -= OnRoutingDeviceChanged;

			if(DanteDeviceDriver != null)
				DanteDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged += OnRoutingDeviceChanged;
		}

		private void UpdateRoutingDeviceSubscription()
		{
			// Detach from the previous device before overwriting the field, otherwise its status
			// events would keep refreshing this function.
			if(routingDevice != null)
				((TimeoutRetryDeviceStatusHandler)routingDevice.ManufacturerVersionsHandler).StatusChanged -= OnManufacturerVersionsStatusChanged;

			routingDevice = DanteDeviceDriver == null ? null : DanteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice;

			if(routingDevice != null)
				((TimeoutRetryDeviceStatusHandler)routingDevice.ManufacturerVersionsHandler).StatusChanged += OnManufacturerVersionsStatusChanged;
		}

		protected TResult RemoveProcess<TResult>(Func<DeviceManufacturerVersionsStatus, TResult> selector)
		{
			// Returns default(TResult), such as false or null, without calling the selector when
			// no device or no status is available.
			if(routingDevice == null)
				return default(TResult);

			DeviceManufacturerVersionsStatus status = routingDevice.ManufacturerVersionsHandler.LatestStatus;

			if(status == null)
				return default(TResult);

			return selector(status);
		}

		private void OnRoutingDeviceChanged(object sender, EventArgs e)
		{
			UpdateRoutingDeviceSubscription();
			Refresh();
		}

		private void OnManufacturerVersionsStatusChanged(object sender, EventArgs e)
		{
			Refresh();
		}
	}
}
