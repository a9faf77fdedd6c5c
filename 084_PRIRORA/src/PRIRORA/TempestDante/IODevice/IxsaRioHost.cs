/*
 * Wraps a DanteDeviceDriver so that it can be turned into an IxsaRio ConMon device. The
 * constructor reads the driver's attributes once: whether the driver speaks the ConMon protocol
 * and which versions it supports. It also subscribes to the driver's name changes.
 * BuildConMonDevice must run before ComposeConMonDevice. The first asks the messaging gateway for
 * an online or offline device and keeps it in m_ixsaRio, and the second fills that device with
 * parameters gathered from the driver and its IO. Name changes are copied onto the built device
 * until Dispose detaches from the driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.ConMon;
using DanteFacade;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo.Device;
using Version = PRIRORA.WelveZo.Version;

namespace PRIRORA.TempestDante.IODevice
{
    public class IxsaRioHost : ConMonDeviceHost
    {
        #region Construction
        public IxsaRioHost(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);
            this.m_deviceDriver = deviceDriver;

            // Both values come from attributes on the driver and stay fixed for the host's
            // lifetime. A missing versions attribute yields null, which is replaced by an empty
            // array so later reads of m_versions never see null.
            this.m_implementsConMonProtocol = GetImplementsConMonProtocol(this.m_deviceDriver);
            this.m_versions = GetVersions(this.m_deviceDriver) ?? new Version[0];

            this.m_deviceDriver.NameChanged += this.HandleDeviceNameChanged;
        }

        private static bool GetImplementsConMonProtocol(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            return
                DeviceSpecificationAttribute.GetValue(deviceDriver,
                                                      specAttribute =>
                                                      specAttribute.ImplementsPriroraConMonProtocol);
        }

        private static Version[] GetVersions(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            return
                AttributeHelpers.GetValueFromAttribute<VersionsAttribute, Version[]>(
                    deviceDriver,
                    versionsAttribute => versionsAttribute.Versions,
                    null);
        }

        #endregion

        #region Public properties
        public override ConMonDevice ConMonDevice
        {
            get { return this.m_ixsaRio; }
        }

        public override bool DeviceImplementsConMonProtocol
        {
            get { return this.m_implementsConMonProtocol; }
        }
        #endregion

        #region Private/Protected properties
        internal virtual Version[] Versions
        {
            // Returns a copy so callers cannot alter the stored versions array.
            get { return (Version[]) this.m_versions.Clone(); }
        }

        private IEnumerable<IBuildsIxsaRioParameters>
            DeviceParametersBuilders
        {
            get
            {
                // This is a lazy iterator, so the driver and its IO are queried again on every
                // enumeration. The device-level builder, if any, comes first, then one builder per
                // IO entry that has one; null builders are skipped.
                IBuildsIxsaRioParameters deviceParametersBuilder =
                    this.m_deviceDriver.GetIxsaRioParametersBuilder();
                if (deviceParametersBuilder != null)
                    yield return deviceParametersBuilder;

                foreach (IBuildsIxsaRioParameters ioParametersBuilder in
                         this.m_deviceDriver.DanteDeviceIO
                             .Select(input => input.GetIxsaRioParametersBuilder())
                             .WhereNotNull())
                {
                    yield return ioParametersBuilder;
                }
            }
        }
        #endregion

        #region Methods
        internal override bool BuildConMonDevice
            (ConMonMessagingGateway messagingGateway, Client conMonClient)
        {
            PriroraAssert.Assert(messagingGateway != null);
            PriroraAssert.Assert(conMonClient != null);

            // Drivers without the protocol get no ConMon device. The false result tells the caller
            // nothing was built, and m_ixsaRio stays null.
            if (!this.DeviceImplementsConMonProtocol)
                return false;

            Version[] versions = this.Versions;

            var deviceArgs = new PriroraDeviceConstructionArguments
                (this.m_deviceDriver.Name, conMonClient,
                 versions != null ? new HashSet<Version>(versions) : new HashSet<Version>(),
                 this.m_deviceDriver);

            DeviceId deviceId = this.m_deviceDriver.DanteDeviceId;

            // A driver with a Dante device id gets an online device; a driver whose id is null
            // gets an offline one.
            ConMonDevice conMonDevice = deviceId != null
                                            ? messagingGateway.
                                                  BuildOnlineDevice(deviceId, deviceArgs)
                                            : messagingGateway.
                                                  BuildOfflineDevice(deviceArgs);

            // If the gateway returns a ConMonDevice that is not an IxsaRio, the cast leaves
            // m_ixsaRio null while true is still returned.
            this.m_ixsaRio = conMonDevice as IxsaRio;

            return true;
        }

        /// <summary>
        /// Call only after BuildConMonDevice has built the device; a null device here throws.
        /// </summary>
        internal override void ComposeConMonDevice()
        {
            if (!this.DeviceImplementsConMonProtocol)
                return;

            // Flattens every builder's parameters, drops null ones and keys the rest by Id. Two
            // parameters with the same Id make ToDictionary throw ArgumentException. A parameter
            // that is not an IxsaRioComponent fails the cast with InvalidCastException.
            this.m_ixsaRio.Compose(this.DeviceParametersBuilders
                .SelectMany(builder => builder.BuildIxsaRioParameters()).WhereNotNull().
                ToDictionary(deviceParameter => deviceParameter.Id,
                             deviceParameter => (IxsaRioComponent) deviceParameter));
        }
        #endregion

        #region Event Handlers

        private void HandleDeviceNameChanged(object sender,
                                             EventArgs eventArgs)
        {
            // The field is copied into a local so that Dispose clearing it between the null test
            // and the assignment cannot cause a NullReferenceException. Before BuildConMonDevice
            // runs, the change is ignored; the device later takes the driver's current name from
            // the construction arguments.
            IxsaRio ixsaRio = this.m_ixsaRio;
            if (ixsaRio != null)
            {
                // The sender is taken to be the driver, since the constructor attaches this
                // handler only to that driver's NameChanged event.
                ixsaRio.Name = ((DanteDeviceDriver) sender).Name;
            }
        }
        #endregion

        #region IDisposable members
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    var deviceDriver = this.m_deviceDriver;
                    if (deviceDriver != null)
                    {
                        // Detaching stops the driver from calling into, and keeping a reference
                        // to, a disposed host.
                        deviceDriver.NameChanged -= this.HandleDeviceNameChanged;
                    }

                    // Clearing the field makes a second Dispose skip the unsubscribe.
                    this.m_deviceDriver = null;

                    this.m_ixsaRio = null;
                }
            }
            finally
            {
                // This sits in finally so the base class is disposed even if the cleanup above
                // throws.
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion

        #region Private vars
        private readonly bool m_implementsConMonProtocol;
        private readonly Version[] m_versions;
        private DanteDeviceDriver m_deviceDriver;
        public IxsaRio m_ixsaRio;
        #endregion
    }
}
