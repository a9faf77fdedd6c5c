/*
 * Declares the eight-input, eight-output stage box driver through its attributes and adds no
 * behaviour of its own; the constructor only forwards host, index and resources to StageBoxDriver.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;


namespace DanteStageBox.Driver
{
    [StageBoxSpecification(8, 8)]
    [DeviceClassification("8 I/O Dante Stage Box", false)]
    internal sealed class EightInOutStageBoxDriver : StageBoxDriver
    {
        internal EightInOutStageBoxDriver(IHostsDevices host, ushort indexOnHost, MenuItem resources)
            : base(host, indexOnHost, resources)
        {
            
        }
    }
}
