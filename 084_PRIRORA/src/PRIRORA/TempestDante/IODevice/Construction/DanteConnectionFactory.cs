/*
 * Shared MEF part that registers a connection with the network manager once a Dante device has
 * been integrated, and that builds a device's Dante terminal from its host domain address.
 * Construction pairs the local network id with port number 0 into a terminal kept in a readonly
 * field.
 */
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(DeviceComponentBuilder))]
    public sealed partial class DanteConnectionFactory : DeviceComponentBuilder
    {
        public const short RemoteDeviceDantePortNumber = 0;
        private readonly Terminal danteTerminalProvider;

        private DanteConnectionFactory()
        {
            danteTerminalProvider = new Terminal(NetManager.Instance.LocalId, RemoteDeviceDantePortNumber);
        }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceIntegrated(danteDeviceDriver);
            // The base hook runs first, then the network manager registers whatever
            // UnregisterNetwork returns for this driver and signal value.
            NetManager.Instance.Connections.Register(UnregisterNetwork(danteDeviceDriver, (Signals)13));
        }

        public static Terminal BuildDanteTerminal(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            var hostDomain = danteDeviceDriver.NetHost;
            if (hostDomain == null)
            {
                throw new System.ArgumentException("Device has null host domain", nameof(danteDeviceDriver));
            }
            return  hostDomain.Address.HostID.BuildDanteTerminal();
        }
        
    }
}
