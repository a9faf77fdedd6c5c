/*
 * Declares the contract for an object that owns a gain parameter and a set of gain adjustment
 * handlers, and whose gain adjustment is populated from an auto-pad enable switch.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.DanteStageBox.Driver.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    internal interface IGainAdjustmentOwner
    {
        GainDeviceParameter Gain { get; }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Cannot see a better way of doing this.")]
        IEnumerable<GainAdjustmentHandler> GainAdjustmentHandlers { get; }

        void PopulateGainAdjustment(SwitchDeviceParameter autoPadEnable);
    }
}
