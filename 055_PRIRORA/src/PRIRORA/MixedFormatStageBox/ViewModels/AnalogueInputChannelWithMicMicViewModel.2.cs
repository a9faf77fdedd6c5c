/*
 * Builds the mic gain container, creating its gain control and gain label as children so a parent
 * channel can reach both through IChannelGainVm.
 */
using MixedFormatStageBox;
using MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.MixedFormatStageBox.DeviceCommon.Protocol;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using UIFramework.Assigner.Remote;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public partial class AnalogueInputChannelWithMicMicViewModel:ContainerViewModel, IChannelGainVm
    {
        public AnalogueInputChannelWithMicMicViewModel()
        {
            // Gain and GainLabel are set in the same call that registers them.
            AddChildren(
                Gain = new AnalogueInputChannelWithMicGainViewModel(),
                GainLabel = new ValueDisplayStringViewModel()
            );
        }
    }
}
