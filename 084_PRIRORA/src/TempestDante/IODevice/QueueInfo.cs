/*
 * Integrates built Dante device drivers into the environment held by ConMonClientHost.
 * IntegrateDeviceDriver runs an IntegrationTransaction in which the driver first integrates itself
 * into the environment. Only on success is its network host assigned to the group for its origin,
 * subscribed for metering when each device is subscribed separately, and offered to the metering
 * server. CreateDeviceDriverEnvironmentObjects applies late browsed properties and then runs the
 * metering step alone. Both transactions are short-lived disposables that drop their references
 * when the using block ends.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.Metering;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;

namespace TempestDante.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class DeviceDriverIntegrator
    {
        #region Instance variables

        /// <summary>
        /// Gives access to the environment, the ConMon client and the subscription mode; supplied
        /// by MEF.
        /// </summary>
        private readonly ConMonClientHost environment;

        #endregion //Instance variables

        #region Trace.Source

        private static readonly TraceSource traceSource = new SeverityTraceSource("TempestDante.IODevice.Construction.DeviceDriverIntegrator");

        #endregion // Trace.Source

        #region Constructor & Destructor

        [ImportingConstructor]
        private DeviceDriverIntegrator(ConMonClientHost environment)
        {
            this.environment = environment;
        }

        #endregion // Constructor & Destructor

        #region Instance methods

        /// <summary>
        /// Returns false only when the driver's own environment integration fails; exceptions from
        /// grouping, subscription or metering propagate to the caller.
        /// </summary>
        public bool IntegrateDeviceDriver(DanteDeviceDriver deviceDriver, DeviceOrigin origin)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            if (deviceDriver == null)            
                 traceSource.TraceEvent(TraceEventType.Error, 0, "Device Driver is Null."); 

            // The using block disposes the transaction as soon as Integrate returns.
            using (var integrationTransaction = new IntegrationTransaction(deviceDriver, origin, environment))
                return integrationTransaction.Integrate();
        }

        /// <summary>
        /// Returns the metering result: false when the driver has not been browsed, and true
        /// otherwise, even when the metering server is not started or the client could not be
        /// connected.
        /// </summary>
        public bool CreateDeviceDriverEnvironmentObjects(DanteDeviceDriver deviceDriver, BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");

            // Applied first, so the metering step sees the driver with its late browsed
            // properties.
            deviceDriver.ApplyLateBrowsedProperties(browsedDeviceProperties);

            using (var t = new MeteringTransaction(deviceDriver, environment)) return t.TryConfigureMetering();
        }

        #endregion // Instance methods

        #region Nested types

        /// <summary>
        /// Carries one driver, its origin and the host through the integration steps for a single
        /// call.
        /// </summary>
        private sealed class IntegrationTransaction : DisposableObject
        {
            #region Instance variables

            private DanteDeviceDriver deviceDriver;
            private readonly DeviceOrigin origin;
            private ConMonClientHost environment;

            #endregion // Instance variables

            public IntegrationTransaction(DanteDeviceDriver deviceDriver, DeviceOrigin origin, ConMonClientHost environment)
            {
                PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");
                if (deviceDriver == null)       
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Device Driver is Null."); 
                if (environment == null)                 
                      traceSource.TraceEvent(TraceEventType.Error, 0, "Integration Environment is Null."); 
                
                this.deviceDriver = deviceDriver;
                this.origin = origin;
                this.environment = environment;
            }

            public bool Integrate()
            {
                // Nothing else is done when this fails, so no group, subscription or metering is
                // set up.
                if (!deviceDriver.IntegrateIntoEnvironment(environment.Environment))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                                                         "Device driver for {0} failed to integrate into environment.",
                                                         new object[] {deviceDriver.Name});
                    return false;
                }

                // The order is grouping, then subscription, then metering; the metering result is
                // ignored, so integration reports success even when metering was not configured.
                AssignDeviceToGroup();
                ConfigureSubscription();
                using (var t = new MeteringTransaction(deviceDriver, environment)) t.TryConfigureMetering();

                return true;
            }

            /// <summary>
            /// The grouping id is chosen from the origin, and the device's net host address is
            /// assigned to that group through the NetManager registered in the environment
            /// services.
            /// </summary>
            private void AssignDeviceToGroup()
            {
                // Add device to group
                GroupingID grouping = GroupingIdsProvider.Instance.GetGroupingId(origin);
                environment.Environment.Services.Get<NetManager>().Domains.AssignToGroup(
                    deviceDriver.NetHost.Address, grouping);

            }



            private void ConfigureSubscription()
            {
                // ConMonClient may still be null if no client has been handed over; this relies on
                // SubscribesEachDevice being true only when one exists.
                if (environment.SubscribesEachDevice)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Configuring {0} subscription for {1}.", new object[] { DanteFacade.ConMon.ChannelType.Metering, deviceDriver.Name });
                    environment.ConMonClient.DeviceChannelSubscriber.Subscribe(new DanteFacade.ConMon.SubscriptionRequest(DanteFacade.ConMon.ChannelType.Metering, deviceDriver.Name));
                }

            }

            /// <summary>
            /// Clears both references on an explicit dispose; base.Dispose sits in finally, so it
            /// runs even if clearing throws.
            /// </summary>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        // Remove references
                        deviceDriver = null;
                        environment = null;
                    }
                }
                finally
                    {
                        base.Dispose(canDisposeManagedResources);
                    }
            }
        }

        /// <summary>
        /// Submits one driver's sources to the metering server; used both after integration and
        /// after late browsed properties.
        /// </summary>
        private sealed class MeteringTransaction : DisposableObject
        {
            #region Instance variables

            private DanteDeviceDriver deviceDriver;
            private ConMonClientHost environment;
       
            #endregion // Instance variables
            
            public MeteringTransaction(DanteDeviceDriver deviceDriver, ConMonClientHost environment)
            {
                PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");
            
                this.deviceDriver = deviceDriver;
                this.environment = environment;
            }

            public bool TryConfigureMetering()
            {
                // An unbrowsed driver is skipped and reported as false.
                if (!deviceDriver.HasBeenBrowsed)
                    return false;

                // See if we should monitor input sources for metering
                SubmitSourcesForMetering();
                return true;
            }

            //Submit the sources for this device for metering
            private void SubmitSourcesForMetering()
            {
                // A stopped metering server is skipped silently, and TryConfigureMetering still
                // returns true.
                if (!MeteringServer.Instance.IsStarted)
                    return;
                var danteDeviceId = deviceDriver.DanteDeviceId;
                PriroraAssert.Assert(danteDeviceId != null, "danteDeviceId != null");

                // The metering client is built from the driver, its Dante device id and its
                // channel ranges; a refused connection is only traced.
                if (!MeteringServer.Instance.ConnectClient(new DanteDeviceIOMeteringClient(deviceDriver, danteDeviceId,
                                                                              deviceDriver.DanteChannelRanges)))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                                               "Failed to configure channel metering for Dante device \"{0}\".",
                                               new object[] {deviceDriver.Name});
                }
            }

            protected override void Dispose(bool canDisposeManagedResources)
            {
                try {
                    if (canDisposeManagedResources) {
                        // Remove references
                        deviceDriver = null;
                        environment = null;
                    }
                }
            finally {
                    base.Dispose(canDisposeManagedResources);
                }
            }
        }
        #endregion // Nested types
    }
}
