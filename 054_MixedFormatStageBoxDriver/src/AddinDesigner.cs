/*
 * Supplies the digital input pair builder: the SourceDeviceIOBuilder base calls BuildOne once per
 * slot and channel number.
 */
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.SolraLor.Domains;

namespace MixedFormatStageBox.Driver
{
    // ReSharper disable SuggestBaseTypeForParameter
    // ReSharper disable ConvertClosureToMethodGroup

    internal sealed class AddinDesigner : SourceDeviceIOBuilder<DigitalInputPairDriver>
    {
        /// <summary>
        /// Each call makes a new DigitalInputPairDriver from the slot and number it is given.
        /// </summary>
        protected override DigitalInputPairDriver BuildOne(Slot slot, int number) => new DigitalInputPairDriver(slot, number);
    }
}
