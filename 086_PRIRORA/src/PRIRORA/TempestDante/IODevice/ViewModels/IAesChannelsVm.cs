using System.Collections.ObjectModel;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// AES inputs and outputs, each also offered in pairs, with one selected channel per direction.
    /// </summary>
    public interface IAesChannelsVm
    {
        /// <summary>
        /// Gets the AESInput channels
        /// </summary>
        ReadOnlyObservableCollection<IChannelVm> AesInputs { get; }

        /// <summary>
        /// Gets the AESInput channels as pairs if available
        /// </summary>
        ReadOnlyObservableCollection<IChannelPairVm> AesInputPairs { get; }

        /// <summary>
        /// Gets the AESOutput channels
        /// </summary>
        ReadOnlyObservableCollection<IChannelVm> AesOutputs { get; }

        /// <summary>
        /// Gets the AESOutput channels as pairs if available
        /// </summary>
        ReadOnlyObservableCollection<IChannelPairVm> AesOutputPairs { get; }

        // AESInput channels

        /// <summary>
        /// Gets or sets the Selected AESInput channel. If null the no channel is selected.
        /// </summary>
        IChannelVm SelectedInputChannel { get; set; }

        /// <summary>
        /// Gets or sets the Selected AESOutput channel. If null the no channel is selected.
        /// </summary>
        IChannelVm SelectedOutputChannel { get; set; }

        /// <summary>
        /// Selects the AESInput / AESOutput channel in the next available available, if none are available sets the value to null.
        /// </summary>
        /// <param name="isInput">True to select input channel</param>
        /// <param name="isOutput">True to select output channel</param>
        void SelectFirstAvailableChannel(bool isInput, bool isOutput);
    }
}
