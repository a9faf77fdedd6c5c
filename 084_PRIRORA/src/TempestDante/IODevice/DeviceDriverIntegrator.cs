/*
 * Attaches Dante device drivers to the shared environment held in a PaneQueue.
 * IntegrateDeviceDriver runs a short-lived DeviceDriverIntegration that integrates the driver,
 * assigns its net host to a domain group, subscribes to its bitmap channel when the environment
 * allows, and then runs a metadata update. CreateDeviceDriverEnvironmentObjects removes the
 * driver's page for the browsed properties and runs only the metadata update. The metadata update
 * connects a metering client for browsed drivers while the metering server is running; both
 * helpers are disposed after each call, releasing their references.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.Metering;
using PRIRORA.Severity;

namespace TempestDante.IODevice
{
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DeviceDriverIntegrator
    {
        /// <summary>
        /// Private and marked for import, so MEF builds the single shared instance and supplies the
        /// environment.
        /// </summary>
        [ImportingConstructor]
        private DeviceDriverIntegrator(PaneQueue environment)
        {
            _environment = environment;
        }
        
        private static readonly TraceSource _source = new SeverityTraceSource(
            "TempestDante.IODevice.Construction.DeviceDriverIntegrator");

        public bool IntegrateDeviceDriver(DanteDeviceDriver deviceDriver, DeviceOrigin deviceOrigin)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");

            // A null driver is only traced here; execution continues into the integration below.
            if (deviceDriver == null)
            {
                _source.TraceEvent(
                    TraceEventType.Error, 0, "Device Driver is Null.");
            }

            using (var deviceDriverIntegration = new DeviceDriverIntegration(deviceDriver, deviceOrigin, _environment))
            {
                return deviceDriverIntegration.Integrate();
            }
        }

        public bool CreateDeviceDriverEnvironmentObjects(
            DanteDeviceDriver deviceDriver, BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");

            // The page is removed before the metadata update; the result is false if the driver
            // has not been browsed.
            deviceDriver.RemovePage(browsedDeviceProperties);

            using (var deviceDriverUpdateMetadata = new DeviceDriverUpdateMetadata(deviceDriver, _environment))
            {
                return deviceDriverUpdateMetadata.Update();
            }
        }
        
        /// <summary>
        /// Performs one driver's integration, holding the driver, its origin and the environment
        /// for a single Integrate call.
        /// </summary>
        private sealed class DeviceDriverIntegration : DisposableObject
        {
            public DeviceDriverIntegration(
                DanteDeviceDriver deviceDriver, DeviceOrigin deviceOrigin, PaneQueue environment)
            {
                PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");

                if (deviceDriver == null)
                {
                    _source.TraceEvent(
                        TraceEventType.Error, 0, "Device Driver is Null.");
                }

                if (environment == null)
                {
                    _source.TraceEvent(
                        TraceEventType.Error, 0, "Integration Environment is Null.");
                }

                _deviceDriver = deviceDriver;
                _deviceOrigin = deviceOrigin;
                _environment = environment;                
            }

            public bool Integrate()
            {
                // If the driver fails to integrate, no domain group, subscription or metering is
                // set up and false is returned.
                if (!_deviceDriver.IntegrateIntoEnvironment(_environment.SaveBuilder))
                {
                    _source.TraceEvent(TraceEventType.Error, 0,
                        "Device driver for {0} failed to integrate into environment.", _deviceDriver.Name);
                    return false;
                }
                
                AddToDomainGroup();
                
                SubscribeToBitmapChannel();

                using (var deviceDriverUpdateMetadata = new DeviceDriverUpdateMetadata(_deviceDriver, _environment))
                {
                    // The update's result is ignored, so Integrate returns true even for a driver
                    // not yet browsed.
                    deviceDriverUpdateMetadata.Update();
                }

                return true;
            }

            private void AddToDomainGroup()
            {
                // The group comes from the driver's origin; the cast requires NetHost to be a
                // Domain, otherwise it throws InvalidCastException.
                var groupingId = GroupingIdsProvider.Instance.GetGroupingId(_deviceOrigin);
                _environment.SaveBuilder.Services.Get<PRIRORA.SolraLor.NetManager>()
                    .Domains.AssignToGroup(((PRIRORA.SolraLor.Domains.Domain)_deviceDriver.NetHost).Address, groupingId);
            }

            private void SubscribeToBitmapChannel()
            {
                // Subscribes only when SortEditor is set on the environment, requesting the Bitmap
                // channel by driver name.
                if (_environment.SortEditor)
                {
                    _environment.ConMonClient.DeviceChannelSubscriber.Subscribe(
                        new DanteFacade.ConMon.SubscriptionRequest(
                            DanteFacade.ConMon.ChannelType.Bitmap, _deviceDriver.Name));
                }
            }

            protected override void Dispose(bool canDisposeManagedResources)
            {
                // References are cleared only on managed disposal; the base Dispose runs in
                // finally even if clearing fails.
                try
                {
                    if (canDisposeManagedResources)
                    {
                        _deviceDriver = null;
                        _environment = null;
                    }
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }

            private DanteDeviceDriver _deviceDriver;
            private readonly DeviceOrigin _deviceOrigin;
            private PaneQueue _environment;
        }

        /// <summary>
        /// Refreshes metering for one driver; used after integration and from
        /// CreateDeviceDriverEnvironmentObjects.
        /// </summary>
        private sealed class DeviceDriverUpdateMetadata : DisposableObject
        {
            public DeviceDriverUpdateMetadata(DanteDeviceDriver deviceDriver, PaneQueue environment)
            {
                PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");

                _deviceDriver = deviceDriver;
                _environment = environment;
            }

            public bool Update()
            {
                // Unbrowsed drivers are skipped with false; otherwise true is returned even if
                // metering is not set up.
                if (!_deviceDriver.HasBeenBrowsed)
                {
                    return false;
                }
               
                UpdateMeteringClient();
                return true;
            }

            private void UpdateMeteringClient()
            {
                // Nothing to connect while the metering server is stopped.
                if (!MeteringServer.Instance.IsStarted)
                {
                    return;
                }

                var danteDeviceId = _deviceDriver.DanteDeviceId;
                PriroraAssert.Assert(danteDeviceId != null, "danteDeviceId != null");

                // The client covers the driver's Dante channel ranges; a failed connect is traced
                // as an error but does not change Update's result.
                var meteringClient = new StoreStream(_deviceDriver, danteDeviceId, _deviceDriver.DanteChannelRanges);
                if (!MeteringServer.Instance.ConnectClient(meteringClient))
                {
                    _source.TraceEvent(TraceEventType.Error, 0, 
                        "Failed to configure channel metering for Dante device \"{0}\".", _deviceDriver.Name);
                }
            }

            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        _deviceDriver = null;
                        _environment = null;
                    }
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }

            private DanteDeviceDriver _deviceDriver;
            private PaneQueue _environment;
        }

        private readonly PaneQueue _environment;
    }
}
