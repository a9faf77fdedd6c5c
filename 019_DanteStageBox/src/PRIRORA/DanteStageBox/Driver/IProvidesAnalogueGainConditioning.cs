using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.DanteStageBox.Driver
{
    /// <summary>
    ///      Marker and contract interface for controls having reference level,
    ///      and a analogue gain control state.
    /// </summary>
    /// <see cref="DsbAnalogueReferenceLevels"/>
    /// <see cref="DsbImpAnalogueGain"/>
    public interface IProvidesAnalogueGainConditioning
    {
        /// <summary>
        ///     Defines the dBu acceptable input/output level on the control.
        /// </summary>
        IntDeviceParameter OperatingLevel { get; }
        /// <summary>
        ///     Determines whether the device automatically attempts to select the correct reference level.
        /// </summary>
        SwitchDeviceParameter AutoPadEnable { get; }
    }
}
