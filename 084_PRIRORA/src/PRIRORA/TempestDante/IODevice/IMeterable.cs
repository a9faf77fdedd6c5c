/*
 * Exposes the meter slot and signal overload flag parameters of a metered component.
 */
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice
{
    public interface IMeterable
    {
        MeterSlotDeviceParameter MeterSlotParameter { get; }
        SignalOverloadFlagDeviceParameter SignalOverloadFlagParameter { get; }
    }
}
