/*
 * Event argument that carries an array of DanteDeviceIO channel drivers; the constructor keeps the
 * array reference it is given and the property returns that same array.
 */
using DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;
using PRIRORA.Utils;
using TempestDante.IODevice;

namespace PRIRORA.TempestDante.IODevice
{
    public sealed class ChannelDriversEventArgs : System.EventArgs
    {
        private readonly DanteDeviceIO[] channelDrivers;

        public ChannelDriversEventArgs(DanteDeviceIO[] channelDrivers)
        {
            this.channelDrivers = channelDrivers;
        }

        public DanteDeviceIO[] ChannelDrivers
        {
            get { return channelDrivers; }
        }
    }
}
