/*
 * Builds one digital input pair driver for a given slot and number, passing both straight to its
 * constructor.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class File : SourceDeviceIOBuilder<DigitalInputPairDriver>
    {
        #region InstanceMethods

        protected override DigitalInputPairDriver BuildOne(Slot slot, int number)
        {
            return new DigitalInputPairDriver(slot, number);
        }

        #endregion
    }
}
