/*
 * Contract for a channel gain: a selectable real value and its label display.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IChannelGainVm
    {
        ValueDisplayStringViewModel GainLabel { get; }

        ISelectableRealValue Gain { get; }
    }
}
