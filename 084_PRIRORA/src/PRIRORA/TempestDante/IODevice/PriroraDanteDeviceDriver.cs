using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;
using System;
using PRIRORA.WelveZo.Device;


namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Driver base for this maker's devices, wiring in the Prirora host and messaging gateway.
    /// </summary>
    public abstract class PriroraDanteDeviceDriver<TDeviceParameterId> : DanteDeviceDriver<TDeviceParameterId>
        where TDeviceParameterId : struct
    {
        #region Construction

        protected PriroraDanteDeviceDriver(IHostsDevices host, UInt16 indexOnHost)
            : base(host, indexOnHost)
        {
            PriroraAssert.Assert(host != null);
        }

        #endregion

        #region override DanteDeviceDriver<TDeviceParameterId>

        public override void BuildConMonDeviceHost()
        {
            // Each call replaces the host with a new one bound to this driver.
            this.ConMonDeviceHost = new IxsaRioHost(this);
        }

        protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment)
        {
            // The environment's services must hold a PriroraConMonMessagingGateway for the host
            // to build devices.
            return environment.Services.Get<PriroraConMonMessagingGateway>();
        }
        #endregion
    }
}
