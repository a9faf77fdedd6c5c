/*
 * Derived function classes use this base to read a device's manufacturer-versions status. When the
 * device driver changes, it moves its event subscriptions from the old driver to the new one. It
 * also tracks the driver's current routing device and listens for changes to that device's
 * manufacturer-versions status. A new routing device or a status change triggers Refresh. Output
 * is allowed only while a latest status exists.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;

namespace TempestDante.IODevice.GenericControl
{
  internal abstract class ManufacturerVersionsAssignerFunction : DeviceStatusAssignerFunction
  {
    /// <summary>
    /// The routing device whose status event is currently subscribed, kept so that exactly that
    /// device can be unsubscribed later.
    /// </summary>
    private RoutingDevice routingDevice;

    protected ManufacturerVersionsAssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs valueEventArgs = null)
      : base(functionId, displayAs, valueEventArgs)
    {
    }


    protected override bool CanGenerateOutput => base.CanGenerateOutput && QueryManufacturerVersionsStatus(status => status != null);

    protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
    {
      UpdateRoutingDeviceHostSubscription(oldDeviceDriver);
      // Both subscriptions are updated before the base handling runs, so that handling already
      // sees the new driver's routing device.
      UpdateRoutingDeviceSubscription();
      base.HandleDeviceChanged(oldDeviceDriver);
    }


    private void UpdateRoutingDeviceHostSubscription(DanteDeviceDriver oldDeviceDriver)
    {
      if (oldDeviceDriver != null)
        oldDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged -= OnRoutingDeviceChanged;
      if (DanteDeviceDriver != null)
        DanteDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged += OnRoutingDeviceChanged;
    }
    private void UpdateRoutingDeviceSubscription()
    {
      if (routingDevice != null)
      {
        ((TimeoutRetryDeviceStatusHandler)routingDevice.ManufacturerVersionsHandler).StatusChanged -= OnManufacturerVersionsStatusChanged;
      }
      // This is null when there is no driver or the host has no device, leaving no status
      // subscription.
      routingDevice = DanteDeviceDriver?.DanteRoutingDeviceHost.RoutingDevice;
      if (routingDevice != null)
      {
        ((TimeoutRetryDeviceStatusHandler)routingDevice.ManufacturerVersionsHandler).StatusChanged += OnManufacturerVersionsStatusChanged;
      }
    }

    /// <summary>
    /// Derived classes read status fields through this method. It returns default(TResult) when
    /// there is no device or no status, so the bool query in CanGenerateOutput yields false.
    /// </summary>
    protected TResult QueryManufacturerVersionsStatus<TResult>(Func<DeviceManufacturerVersionsStatus, TResult> selector)
    {
      if (routingDevice == null)
        return default(TResult);
      DeviceManufacturerVersionsStatus status = routingDevice.ManufacturerVersionsHandler.LatestStatus;
      if (status == null)
        return default(TResult);
      return selector(status);
    }


    private void OnRoutingDeviceChanged(object sender, EventArgs e)
    {
      // The host swapped devices under the same driver, so the status subscription is moved before
      // refreshing.
      UpdateRoutingDeviceSubscription();
      Refresh();
    }

    private void OnManufacturerVersionsStatusChanged(object sender, EventArgs e)
    {
      Refresh();
    }
  }
}
