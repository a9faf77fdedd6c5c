using System.Collections.ObjectModel;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Input and output channels, each with at most one selected channel.
    /// </summary>
    public interface IChannelsVm
    {
        /// <summary>
        /// Gets Channel input
        /// </summary>
        ReadOnlyObservableCollection<IChannelVm> Inputs { get; }

        /// <summary>
        /// Gets or sets the Selected Channel input
        /// </summary>
        IChannelVm SelectedInputChannel { get; set; }

        /// <summary>
        /// Gets Channel output
        /// </summary>
        ReadOnlyObservableCollection<IChannelVm> Outputs { get; }

        /// <summary>
        /// Gets or sets the Selected Channel Output
        /// </summary>
        IChannelVm SelectedOutputChannel { get; set; }

        /// <summary>
        /// Set the selected channel
        /// </summary>
        /// <param name="isInput">True if input is selected</param>
        /// <param name="isOutput">True if output is selected</param>
        /// <param name="reset">True to reset as deselected, this overrides isInput and isOutput</param>
        void SetSelectedChannel(bool isInput, bool isOutput, bool reset = false);
    }
}
