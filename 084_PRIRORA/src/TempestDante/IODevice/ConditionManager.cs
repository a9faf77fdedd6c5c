using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.Metering;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ConditionManager
    {
        [ImportingConstructor]
        private ConditionManager(ToolbarQueue environment)
        {
            this.environment = environment;
        }


        private readonly ToolbarQueue environment;

        private static readonly TraceSource traceSource = new SeverityTraceSource(
            "TempestDante.IODevice.Construction.DeviceDriverIntegrator");


        /// <summary>
        ///     Attempts to integrate a specified device driver into the environment.
        /// </summary>
        /// <param name="deviceDriver">The device driver to attempt to integrate.</param>
        /// <param name="deviceOrigin">The origin of the device being driven.</param>
        /// <returns><b>true</b> if the driver was successfully integrated into the environment; <b>false</b> otherwise.</returns>
        public bool AddWindow(DanteDeviceDriver deviceDriver, DeviceOrigin deviceOrigin)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");

            // The assert only fires in debug builds, so this logs the null case; execution still
            // continues and Integration will fail on the null driver.
            if (deviceDriver == null)
                traceSource.TraceEvent(TraceEventType.Error, 0, "Device Driver is Null.");

            // The Integration object only borrows the driver and environment; disposing it clears
            // its references, not the objects themselves.
            using (var integration = new Integration(deviceDriver, deviceOrigin, environment))
                return integration.Integrate();
        }


        /// <summary>
        ///     Applies browsed properties to a specified device driver and attempts to build
        ///     channel metering for it.
        /// </summary>
        /// <param name="deviceDriver">The device driver to attempt to build metering into.</param>
        /// <param name="browsedDeviceProperties">The properties that the browse captured about the device.</param>
        /// <returns>
        ///     <b>true</b> if the driver's metering was built; <b>false</b> if the driver has not been
        ///     <see cref="DanteDeviceDriver.HasBeenBrowsed">browsed</see>.
        /// </returns>
        public bool QuoteSolution(DanteDeviceDriver deviceDriver, BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");


            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");

            // Browsed properties are applied before building metering because
            // MeteringBuilder.Build returns false for a driver that has not been browsed.
            deviceDriver.AllocateEmulator(browsedDeviceProperties);

            using (var meteringBuilder = new MeteringBuilder(deviceDriver, environment))
                return meteringBuilder.Build();
        }


        /// <summary>
        ///     Packages together device driver integration in order to create
        ///     subscriptions as required by the device driver previously fetched
        ///     via <see cref="DeviceDriverLookup.GetDeviceDrivers">DeviceDriverLookup.GetDeviceDrivers(...)</see>.
        /// </summary>
        private sealed class Integration : DisposableObject
        {
            public Integration(DanteDeviceDriver deviceDriver, DeviceOrigin deviceOrigin, ToolbarQueue environment)
            {
                PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");

                if (deviceDriver == null)
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Device Driver is Null.");

                if (environment == null)
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Integration Environment is Null.");

                this.deviceDriver = deviceDriver;
                this.deviceOrigin = deviceOrigin;
                this.environment = environment;
            }

            /// <summary>
            ///     Performs device driver integration.
            ///     Will fail and return <b>false</b> if the device driver cannot be
            ///     integrated into its environment.
            /// </summary>
            /// <returns><b>true</b> if the driver was integrated; <b>false</b> otherwise.</returns>
            public bool Integrate()
            {

                // If the driver cannot join the environment, grouping, subscription and metering
                // are all skipped, so a failed driver leaves no partial setup behind.
                if (!deviceDriver.IntegrateIntoEnvironment(environment.AllocatePath))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                        "Device driver for {0} failed to integrate into environment.",
                        deviceDriver.Name);
                    return false;
                }


                // Grouping comes before channel subscription and metering; all three rely on the
                // driver having been integrated first.
                AssignToGroup(); 
                SubscribeChannels(); 

                // The metering result is ignored: a driver not yet browsed still counts as
                // integrated, and its metering is built later when QuoteSolution runs on first
                // browse.
                using (var meteringBuilder = new MeteringBuilder(deviceDriver, environment))
                    meteringBuilder.Build();

                return true;
            }


            private void AssignToGroup()
            {
                // The group comes from the device origin alone, so all drivers from one origin
                // share a group keyed by the driver's network host address.
                var groupID = GroupingIdsProvider.Instance.GetGroupingId(deviceOrigin);
                environment.AllocatePath.Services.Get<NetManager>().Domains.AssignToGroup(deviceDriver.NetHost.Address,
                    groupID);
            }


            private void SubscribeChannels()
            {
                environment.FindSymbol.ClosePath(deviceDriver);

                // The self-channel subscription is made only when the environment's ExitOptions
                // flag is set; ClosePath above runs either way.
                if (environment.ExitOptions)
                    using (var channelSubscription = new IconResolver(
                        environment.ConMonClient.ChannelsSubscriber,
                        DanteFacade.ConMon.ChannelType.Self))
                        channelSubscription.FormatGroup(deviceDriver.Name);
            }


            /// <summary>
            /// Only references are dropped here; the driver and environment are owned elsewhere and
            /// stay alive.
            /// </summary>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        deviceDriver = null;
                        environment = null;
                    }
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }


            private DanteDeviceDriver deviceDriver;
            private readonly DeviceOrigin deviceOrigin;
            private ToolbarQueue environment;
        }


        /// <summary>
        ///     Packages together the processing required in order to
        ///     set up metering and begin polling of controls and meters for a device driver.
        /// </summary>
        private sealed class MeteringBuilder : DisposableObject
        {
            public MeteringBuilder(DanteDeviceDriver deviceDriver, ToolbarQueue environment)
            {
                PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");

                this.deviceDriver = deviceDriver;
                this.environment = environment;
            }


            /// <summary>
            ///     Attempts to rebuild metering for the builder's driver. This cannot be successful unless the driver has been browsed.
            /// </summary>
            /// <returns><b>true</b> if the driver has been browsed; <b>false</b> otherwise.</returns>
            public bool Build()
            {
                // Without a browse the driver has no Dante device id or channel ranges to meter,
                // so nothing is attempted.
                if (!deviceDriver.HasBeenBrowsed)
                    return false;

                ConfigureMetering();
                return true;
            }


            private void ConfigureMetering()
            {
                // When the metering server is not started this returns silently and Build still
                // reports true.
                if (!MeteringServer.Instance.IsStarted)
                    return;

                var deviceId = deviceDriver.DanteDeviceId;
                PriroraAssert.Assert(deviceId != null, "danteDeviceId != null");
                // A failed client connection is only traced; Build still returns true, so its
                // result means "browsed", not "metering running".
                if (!MeteringServer.Instance.ConnectClient(
                    new PackageContext(deviceDriver, deviceId, deviceDriver.DanteChannelRanges)))
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                        "Failed to configure channel metering for Dante device \"{0}\".",
                        deviceDriver.Name);
            }

            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        deviceDriver = null;
                        environment = null;
                    }
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }

            private DanteDeviceDriver deviceDriver;
            private ToolbarQueue environment;
        }
    }
}
