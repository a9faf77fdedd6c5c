namespace PRIRORA.WelveZo.Device
{
    using DanteFacade;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;

    /// <summary>
    /// Implements the required construction arguments for an <see cref="IxsaRio"/>.
    /// </summary>
    public sealed class DeviceConstructionArguments : DisposableObject
    {
        private readonly string initialDeviceName;
        private Client conMonClient;
        /// <summary>
        /// Never exposed directly; the property hands out copies, so this set stays as given by the
        /// caller.
        /// </summary>
        private readonly HashSet<Version> supportedDeviceContractVersions;
        private object deviceContext;

        /// <summary>
        /// Initialises a new <see cref="DeviceConstructionArguments"/>.
        /// </summary>
        /// <param name="initialDeviceName">The initial value of the <see cref="InitialDeviceName"/> property.</param>
        /// <param name="conMonClient">The value of the <see cref="ConMonClient"/> property.</param>
        /// <param name="supportedDeviceContractVersions">The initial value of the <see cref="SupportedDeviceContractVersions"/> property.</param>
        /// <param name="deviceContext">The value of the <see cref="DeviceContext"/> property.</param>
        public DeviceConstructionArguments(string initialDeviceName, Client conMonClient, HashSet<Version> supportedDeviceContractVersions, object deviceContext = null)
        {
            this.initialDeviceName = initialDeviceName;
            this.conMonClient = conMonClient;
            this.supportedDeviceContractVersions = supportedDeviceContractVersions;
            this.deviceContext = deviceContext;
        }

        /// <summary>
        /// The initial <see cref="IxsaRio.Name"/>. This could be effectively anything
        /// provided it is really a device, such as an IP Address or IP Address and network
        /// interface, the Dante Primary name of the device or as an OCA network path.
        /// </summary>
        public string InitialDeviceName
        {
            get
            {
                return initialDeviceName;
            }
        }

        /// <summary>
        /// Gives the <see cref="Client"/> that will be used to communicate with the device.
        /// </summary>
        public Client ConMonClient
        {
            get
            {
                return conMonClient;
            }
        }

        /// <summary>
        /// Gives the value of the <see cref="IxsaRio.DeviceContext"/>.
        /// </summary>
        public object DeviceContext
        {
            get
            {
                return deviceContext;
            }
        }

        /// <summary>
        /// Gives the value of the <see cref="IxsaRio.SupportedDeviceContractVersions"/>.
        /// </summary>
        public HashSet<Version> SupportedDeviceContractVersions
        {
            get
            {
                // Returns a new set on every read, so callers may add or remove versions without
                // changing the set these arguments were built with. Each read allocates a copy.
                return new HashSet<Version>(supportedDeviceContractVersions);
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // A null context is printed as "no context", so the text always shows two bracketed
            // parts, e.g. DeviceConstructionArguments["dev1"][no context].
            return string.Format("DeviceConstructionArguments[\"{0}\"][{1}]", InitialDeviceName, DeviceContext ?? "no context");
        }

        /// <summary>
        /// Disposes, or appears to dispose, of the object's unmanaged resources.
        /// </summary>
        /// <param name="canDisposeManagedResources">If true then the derived can and should dispose of any managed resources being held. If false it should not, although if it is holding managed resources and has no other reference to them it should either a) assert or b) leak the managed resource.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Only the references are dropped; the client is not disposed here, so whoever
                // supplied it keeps ownership.
                if (canDisposeManagedResources)
                {
                    conMonClient = null;
                    deviceContext = null;
                }
            }
            finally
            {
                // Runs in finally so the base disposal happens even if releasing the fields
                // throws.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
