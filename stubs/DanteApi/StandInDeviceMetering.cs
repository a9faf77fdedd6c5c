// Stand-in for a placed Dante device's metering (part of StandInDevice, StandInDevice.cs): the
// placing code makes the device send a metering message of its channels' peaks, in the stand-in's
// metering body layout (ConMonMessages.cs). It goes out on the device's metering channel with
// Fenrovo's vendor id and the device's instance as its source; ConMonServer.cs hands it to the
// clients that receive it. A device meters nothing on its own.
using System.Collections.Generic;

public sealed unsafe partial class StandInDevice
{
    /// <summary>conmon_channel_type CONMON_CHANNEL_TYPE_METERING.</summary>
    const ushort MeteringChannel = 2;

    /// <summary>
    /// Makes the device send a metering message: one peak a channel, in whole dB below full scale
    /// (0 a clipped signal), its transmit channels' then its receive channels'.
    /// </summary>
    public void SendMetering(byte[] txPeaks, byte[] rxPeaks)
    {
        var body = new List<byte> { 1, 0, (byte)(txPeaks.Length >> 8), (byte)txPeaks.Length, (byte)(rxPeaks.Length >> 8), (byte)rxPeaks.Length };
        body.AddRange(txPeaks);
        body.AddRange(rxPeaks);
        NativeMethods.SendDeviceMonitoringMessage(this, MeteringChannel, body.ToArray());
    }
}
