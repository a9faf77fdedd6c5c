using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Name, label and number of one channel, plus a control to reset its label.
    /// </summary>
    public interface IChannelVm
    {
        LabelDisplayViewModel Name { get; }

        /// <summary>
        /// Gets or sets the channel number.
        /// </summary>
        int ChannelNumber { get; set; }

        ValueDisplayStringViewModel Label { get; }

        LedSwitchAssignerControlViewModel ResetLabel { get; }
    }
}
