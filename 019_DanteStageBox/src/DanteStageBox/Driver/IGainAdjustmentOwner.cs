using System.Collections.Generic;
using PRIRORA.TempestDante.IODevice.Control;

namespace DanteStageBox.Driver
{
    /// <summary>
    ///     Interface for a driver device that owns a gain adjustment counter.
    /// </summary>
    internal interface IGainAdjustmentOwner
    {
        /// <summary>
        ///     Gain parameter for this driver's set of adjustments.
        /// </summary>
        GainDeviceParameter Gain { get; }

        /// <summary>
        ///     Handlers for this driver's set of gain adjustments.
        /// </summary>
        IEnumerable<GainAdjustmentHandler> GainAdjustmentHandlers { get; }

        /// <summary>
        ///     Populates the driver's Gain adjustment counter object.
        /// </summary>
        void PopulateGainAdjustment(SwitchDeviceParameter aSwitchDeviceParameter);
    }
}
