/*
 * Supplies the SourceDeviceIOBuilder base with a new DigitalInputPairDriver for each BuildOne
 * call, passing the slot and number through unchanged.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{

    internal sealed class DigitalInputPairBuilder : SourceDeviceIOBuilder<DigitalInputPairDriver>
	{
        public DigitalInputPairBuilder() { }

        protected override DigitalInputPairDriver BuildOne(Slot slot, int number) => new DigitalInputPairDriver(slot, number);
    }
}
