/*
 * Builds the view-model tree for a device's digital (AES) channels: numbered input and output
 * channel view models, plus pair view models that group consecutive channels two at a time. The
 * constructor first creates the channels, exposes them as read-only collections and registers them
 * as children. It then builds the pairs by indexing into those already-assigned collections, so
 * AesInputs and AesOutputs must be set before any pair is created. One input and one output
 * channel can be selected; the selection setters call OnPropertyChanged only when the reference
 * actually changes, and SelectFirstAvailableChannel sets them to the first channel or null.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Channel view models are referenced from two places: as children of this container and as
    /// First/Second of the pair view models, but only this container registers them as children.
    /// </summary>
    public class DigitalChannelsViewModel : ContainerViewModel, IAesChannelsVm
    {
        /// <summary>
        /// Each of the four collections wraps a local ObservableCollection built in the
        /// constructor; only the read-only wrappers are kept, so no code here can add or remove
        /// items after construction.
        /// </summary>
        private ReadOnlyObservableCollection<IChannelVm> aesInputs;
        private ReadOnlyObservableCollection<IChannelVm> aesOutputs;
        private ReadOnlyObservableCollection<IChannelPairVm> aesInputPairs;
        private ReadOnlyObservableCollection<IChannelPairVm> aesOutputPairs;
        /// <summary>
        /// Both selections stay null until a selection is made, for example by
        /// SelectFirstAvailableChannel.
        /// </summary>
        private IChannelVm selectedInputChannel;
        private IChannelVm selectedOutputChannel;

        //Constructor
        public DigitalChannelsViewModel(int digitalInputCount, int digitalOutputCount)
        {
            #region Add inputs

            // Channels are numbered from 1, so for 4 inputs ChannelNumber runs 1 to 4 while their
            // list positions run 0 to 3; a negative count makes Enumerable.Range throw, and zero
            // yields an empty list.
            var inputs = new ObservableCollection<IChannelVm>(Enumerable.Range(1, digitalInputCount)
                                                                        .Select(channelNumber => new DigitalInputChannelViewModel
                                                                                            {
                                                                                                ChannelNumber = channelNumber,
                                                                                            }));
            AesInputs = new ReadOnlyObservableCollection<IChannelVm>(inputs);
            #endregion

            #region Add outputs

            var outputs = new ObservableCollection<IChannelVm>(Enumerable.Range(1, digitalOutputCount)
                                                                         .Select(channelNumber => new DigitalOutputChannelViewModel
                                                                                             {
                                                                                                 ChannelNumber = channelNumber,
                                                                                             }));
            AesOutputs = new ReadOnlyObservableCollection<IChannelVm>(outputs);
            #endregion

            // Channels are registered as children here; the pairs built below only reference them
            // and do not register them again.
            AddChildren(inputs.Cast<DigitalInputChannelViewModel>());
            AddChildren(outputs.Cast<DigitalOutputChannelViewModel>());

            #region Add input pairs
            // Integer division drops an odd last channel: with 5 inputs, 2 pairs are built from
            // channels 1 to 4 and channel 5 belongs to no pair. This must run after AesInputs is
            // assigned, because CreateInputPair reads from it.
            var inputPairs = new ObservableCollection<IChannelPairVm>(Enumerable.Range(1, digitalInputCount / 2)
                                                                                .Select(this.CreateInputPair));
            AesInputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(inputPairs);
            #endregion

            #region Add output pairs
            var outputPairs = new ObservableCollection<IChannelPairVm>(Enumerable.Range(1, digitalOutputCount / 2)
                                                                                 .Select(this.CreateOutputPair));
            AesOutputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(outputPairs);
            #endregion

            AddChildren(inputPairs.Cast<DigitalInputChannelPairViewModel>());
            AddChildren(outputPairs.Cast<DigitalOutputChannelPairViewModel>());
        }


        [AssignableComponent("AesInputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesInputs
        {
            get
            {
                return this.aesInputs;
            }
            private set
            {
                this.aesInputs = value;
            }
        }

        [AssignableComponent("AesOutputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesOutputs
        {
            get
            {
                return this.aesOutputs;
            }
            private set
            {
                this.aesOutputs = value;
            }
        }

        [AssignableComponent("AesInputPairs")]
        public ReadOnlyObservableCollection<IChannelPairVm> AesInputPairs
        {
            get
            {
                return this.aesInputPairs;
            }
            private set
            {
                this.aesInputPairs = value;
            }
        }

        [AssignableComponent("AesOutputPairs")]
        public ReadOnlyObservableCollection<IChannelPairVm> AesOutputPairs
        {
            get
            {
                return this.aesOutputPairs;
            }
            private set
            {
                this.aesOutputPairs = value;
            }
        }

        public IChannelVm SelectedInputChannel
        {
            get
            {
                return this.selectedInputChannel;
            }
            set
            {
                // Interface references compare by reference, so assigning the same channel again
                // calls OnPropertyChanged no second time.
                if (value == this.selectedInputChannel)
                {
                    return;
                }

                this.selectedInputChannel = value;
                this.OnPropertyChanged();
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get
            {
                return this.selectedOutputChannel;
            }
            set
            {
                if (value == this.selectedOutputChannel)
                {
                    return;
                }

                this.selectedOutputChannel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each flag is handled on its own and both false does nothing; a null or empty collection
        /// sets the selection to null, which counts as a change if something was selected.
        /// </summary>
        public void SelectFirstAvailableChannel(bool isInput, bool isOutput)
        {
            if (isInput)
                this.SelectedInputChannel = this.AesInputs?.FirstOrDefault();

            if (isOutput)
                this.SelectedOutputChannel = this.AesOutputs?.FirstOrDefault();
        }

        //Fuction
        private DigitalInputChannelPairViewModel CreateInputPair(int index)
        {
            // Pair index is 1-based: index 1 takes positions 0 and 1, and index 3 takes positions
            // 4 and 5. Index is copied onto the pair, where it is marked as the scope index.
            return new DigitalInputChannelPairViewModel(this.AesInputs[index * 2 - 2],
                                                        this.AesInputs[index * 2 - 1])
                   {
                       Index = index,
                   };
        }

        private DigitalOutputChannelPairViewModel CreateOutputPair(int index)
        {
            // Unlike input pairs, no Index is set, since DigitalOutputChannelPairViewModel has no
            // such property.
            return new DigitalOutputChannelPairViewModel(this.AesOutputs[index * 2 - 2],
                this.AesOutputs[index * 2 - 1]);
        }
    }
}
