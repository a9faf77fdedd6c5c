/*
 * Contract for a gain compensation that can be tied to a switch parameter and exposes its
 * compensating gain parameter and gain adjustment handlers.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    internal interface IGainCompensation
    {
        void AttachCompensationSwitch(PRIRORA.TempestDante.IODevice.Control.SwitchDeviceParameter parameter);
        PRIRORA.TempestDante.IODevice.Control.GainDeviceParameter CompensatingGain { get; }
        System.Collections.Generic.IEnumerable<PRIRORA.TempestDante.IODevice.Control.GainAdjustmentHandler> GainAdjustmentHandlers { get; }
    }
}
