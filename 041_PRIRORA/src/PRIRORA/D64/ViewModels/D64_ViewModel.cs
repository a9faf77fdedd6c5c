/*
 * Models a D64 stage box for control. The public constructor fixes 64 inputs and 64 outputs. It
 * then builds two power-supply entries, one temperature sensor, an ownership model and an AES
 * channel model, and registers each as a child. After construction, every sample-rate change
 * re-runs the handler that enables or disables AES channel pairs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.MixedFormatStageBox.ViewModels;



namespace PRIRORA.D64.ViewModels
{
    /// <summary>
    /// The viewmodel for the D64.  This class expresses the generic properties and collections that are pertinent to the control of the
    /// device, but doesn't expose any network-specific details.
    /// </summary>
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    [ScopeNamePrefix("NetIoD64.")]
    [DeviceClassification(nameof(PRIRORA.D64), false)]
    public class D64_ViewModel : MixedFormatStageBoxViewModel, IOwnable, INotifyPropertyChanged, IHasPsus, IHasAesChannels
    {
        #region Polymorphic Accessors

        /// <summary>
        /// Exposes a one-based number derived from Index, so Index 0 yields Regular 1.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        #endregion

        #region Accessors

        [AssignableComponent("Ownership")]
        public IOwnership Ownership
        {
            get => _ownership;
            private set => _ownership = value;
        }
        [AssignableComponent("AesChannels")]
        public IAesChannelsVm AesChannels
        {
            get => _aesChannels;
            private set => _aesChannels = value;
        }

        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus
        {
            get => _psus;
            private set => _psus = value;
        }

        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors
        {
            get => _temperatureSensors;
            private set => _temperatureSensors = value;
        }
        #endregion

        #region Fields

        IOwnership _ownership;
        IAesChannelsVm _aesChannels;
        ReadOnlyObservableCollection<PsuViewModel> _psus;
        ReadOnlyObservableCollection<TemperatureSensorViewModel> _temperatureSensors;

        #endregion

        #region Construction

        /// <summary>
        /// Uses 64 input and 64 output channels, which are passed on to the AES channel model built
        /// in the private constructor.
        /// </summary>
        public D64_ViewModel() : this(64, 64) { }

        private D64_ViewModel(ushort inputChannels, ushort outputChannels)
        {
            // Subscribed once here; the handler reads AesChannels, which is only assigned further
            // down in this constructor.
            SampleRate.ValueChanged += OnSampleRateChanged;
            Psus = BuildCollection<PsuViewModel>(2, number => new PsuViewModel { Number = number });
            TemperatureSensors = BuildCollection<TemperatureSensorViewModel>(1, number => new TemperatureSensorViewModel() { Number = number });
            AddChildren(Psus);
            AddChildren(TemperatureSensors);
            // Each assignment expression yields the new object. It is cast back to its concrete
            // type so it can be registered as a child, while the property keeps the interface
            // type.
            AddChildren(
                (Ownership = new DeviceOwnershipViewModel()) as DeviceOwnershipViewModel,
                (AesChannels = new DigitalChannelsViewModel(inputChannels, outputChannels)) as DigitalChannelsViewModel);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Recomputes Enabled for each AES input and output pair; items that are not the expected
        /// pair view model types are skipped.
        /// </summary>
        void OnSampleRateChanged(object sender, EventArgs e)
        {
            foreach (var channel in AesChannels.AesInputPairs)
            {
                // At any rate other than 96 kHz every pair is enabled. At 96 kHz only pairs whose
                // Index is at most half the count stay enabled, so with 32 pairs Index 16 stays on
                // and Index 17 goes off.
                if (channel is DigitalInputChannelPairViewModel dicpvm)
                    dicpvm.Enabled = SampleRate.Value != NetworkTypes.SampleRate.Rate96000 || !(dicpvm.Index > AesChannels.AesInputPairs.Count / 2 /*Big assumption that the dictionary and collection orders haven't changed!*/);
            }

            foreach (var channel in AesChannels.AesOutputPairs)
            {
                // Applies the same half-count rule to output pairs, using the output collection's
                // own count.
                if (channel is DigitalOutputChannelPairViewModel docpvm)
                    docpvm.Enabled = SampleRate.Value != NetworkTypes.SampleRate.Rate96000 || !(docpvm.Index > AesChannels.AesOutputPairs.Count / 2 /*Big assumption that the dictionary and collection orders haven't changed!*/);
            }
        }

        #endregion
    }
}
