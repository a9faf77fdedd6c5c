using System;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// The common class for all Dante Device ViewModels.
    /// <para>See DanteDeviceClassificationsHandler for the general structure of the ViewModel-Assignment-Loader-Component system.</para>
    /// </summary>
    public abstract class DanteDeviceViewModel : ContainerViewModel, IHasIpAddresses
    {
        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// Default set of regularities used by all DanteDeviceViewModels.
        /// </summary>
        protected const AssignerRegularity Regularity = AssignerRegularity.PerRemoteIODevice;
        private bool _isValid;
        /// <summary>Index used by the client to manipulate the device through it's native backend code. It's analagous to a pointer to the device.</summary>
        private int _index;

        private bool _isHidden;
        private EventHandler _isHiddenChanged;
        private LedAssignerControlViewModel _isOnline;
        private LedAssignerControlViewModel _hasBeenBrowsed;
        private StringListAssignerControlViewModel _ipAddresses;
        private LabelDisplayViewModel _manufacturer;
        private LabelDisplayViewModel _model;
        private SampleRateAssignerControlViewModel _sampleRate;
        private ValueDisplayStringViewModel _name;

        /// <summary>
        /// Creates a new DanteDeviceViewModel and builds all the collections and sub view models.
        /// Note that no assignment, by component or in bulk, happens in this constructor.
        /// </summary>
        protected DanteDeviceViewModel()
        {
            // Each assignment inside the AddChildren call sets the property and registers the
            // child at once, so every sub view model is both reachable and owned by this container
            // before Load runs.
            AddChildren(
                (IsOnline = new LedAssignerControlViewModel()),
                (HasBeenBrowsed = new LedAssignerControlViewModel()),
                (IpAddresses = new StringListAssignerControlViewModel()),
                (Manufacturer = new LabelDisplayViewModel()),
                (Model = new LabelDisplayViewModel()),
                (SampleRate = new SampleRateAssignerControlViewModel()),
                (Name = new ValueDisplayStringViewModel()));
        }

        /// <summary>
        /// Utility function to create a readonly observable collection from
        /// an int count and a function to build one instance of the return type.
        /// </summary>
        protected static ReadOnlyObservableCollection<T> BuildCollection<T>(int count, Func<int, T> buildOne)
        {
            // Indices passed to buildOne start at 1, not 0; for example count 3 calls buildOne
            // with 1, 2 and 3. A count of 0 gives an empty collection.
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T> (Enumerable.Range(1, count).Select(buildOne)));
        }

        /// <summary>
        /// Gets a user friendly name for this device.
        /// </summary>
        protected virtual string UserFriendlyClassification
        {
            // Reads the Classification property, so a derived class without
            // DeviceClassificationAttribute, or with an overridden Classification, changes this
            // text.
            get { return Classification.UserFriendlyName; }
        }

        /// <summary>
        /// Gets or sets an index which is set by the native client and used by the EthernetControl.
        /// It is analogous to a network pointer to the device. Users should not directly set it.
        /// </summary>
        public int Index
        {
            get { return _index; }
            // Only this assembly can set the index; DanteDeviceClassificationsHandler sets it
            // before the device is added to the registry.
            internal set { _index = value; }
        }

        /// <summary>
        /// The user friendly named classification of this device.
        /// </summary>
        public string DeviceType
        {
            get { return UserFriendlyClassification; }
        }

        /// <summary>
        /// Gets whether the ViewModel is displaying valid values, initially false.
        /// Must be set by one parts of the AssignableProperties attribute and/or
        /// SetValidation.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            private set
            {
                // IsValidChanged is raised before PropertyChanged, and only when the value really
                // flips.
                if (_isValid == value)
                    return;
                _isValid = value;
                OnIsValidChanged();
                OnPropertyChanged("IsValid");
            }
        }
        /// <summary>
        /// Gets or sets whether the device ViewModel needs to be hidden in the main view.
        /// </summary>
        public bool IsMarkedHiddenInMainView
        {
            get { return _isHidden; }
            set
            {
                if (_isHidden == value)
                    return;
                _isHidden = value;
                OnPropertyChanged("IsMarkedHiddenInMainView");
                // The hidden-changed event is raised after PropertyChanged and only on an actual
                // change, so handlers already see the new value.
                if (_isHiddenChanged != null)
                    _isHiddenChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This event gets invoked each time the <see cref="IsMarkedHiddenInMainView"/> value changes.
        /// </summary>
        public event System.EventHandler IsMarkedHiddenInMainViewChanged
        {
            add { _isHiddenChanged += value; }
            remove { _isHiddenChanged -= value; }
        }

        private void UpdateIsValid()
        {
            // Reading Name once means the null check and the InputText read use the same instance.
            var deviceName = Name; // Take a local copy
            // A device stays invalid until its name is non-empty; a null or empty name gives
            // false.
            IsValid = deviceName != null && !string.IsNullOrEmpty(deviceName.InputText);
        }

        /// <summary>
        /// Gets the device classification specified by constructors of derived classes.
        /// The Hardware Management classifications system produces a Classification which
        /// are mapped to ViewModels by the <see cref="DanteDeviceClassificationsHandler"/> derived classes.
        /// See the class comment for the <see cref="DanteDeviceClassificationsHandler"/> for a description
        /// of the Assignment system.
        /// </summary>
        public virtual Classification Classification
        {
            // The classification comes from a DeviceClassificationAttribute on the concrete type,
            // read each time the property is accessed.
            get { return AttributeHelpers.GetValueFromAttribute<DeviceClassificationAttribute,Classification>(this, d=>d.Classification); }
        }

        /// <summary>
        /// Backend wrapper for the online/offline status of the device.
        /// </summary>
        [AssignableControl("IsOnlineLed", "DeviceIsOnline")]
        [UsedImplicitly]
        public LedAssignerControlViewModel IsOnline
        {
            get { return _isOnline; }
            private set { _isOnline = value; }
        }
        /// <summary>
        /// Backend wrapper for whether the device has been browsed by this environment.
        /// </summary>
        [AssignableControl("HasBeenBrowsed", "DeviceHasBeenBrowsed")]
        [UsedImplicitly]
        public LedAssignerControlViewModel HasBeenBrowsed
        {
            get { return _hasBeenBrowsed; }
            private set { _hasBeenBrowsed = value; }
        }
        /// <summary>
        /// Backend wrapper for the collection of ip addresses corresponding to this device.
        /// </summary>
        [AssignableControl("IpAddresses", "DeviceIpAddresses")]
        [UsedImplicitly]
        public StringListAssignerControlViewModel IpAddresses
        {
            get { return _ipAddresses; }
            private set { _ipAddresses = value; }
        }
        /// <summary>
        /// Backend wrapper for the manufacturer of this device.
        /// </summary>
        [AssignableControl("Manufacturer", "DeviceManufacturer")]
        [UsedImplicitly]
        public LabelDisplayViewModel Manufacturer
        {
            get { return _manufacturer; }
            private set { _manufacturer = value; }
        }
        /// <summary>
        /// Backend wrapper for the model name of this device.
        /// </summary>
        [AssignableControl("Model", "DeviceModel")]
        [UsedImplicitly]
        public LabelDisplayViewModel Model
        {
            get { return _model; }
            private set { _model = value; }
        }
        /// <summary>
        /// Backend wrapper for the sampling rate of this device.
        /// </summary>
        [AssignableControl("SampleRate", "DeviceSampleRate")]
        [UsedImplicitly]
        public SampleRateAssignerControlViewModel SampleRate
        {
            get { return _sampleRate; }
            private set { _sampleRate = value; }
        }
        /// <summary>
        /// Backend wrapper for the user friendly name of this device
        /// as set by the Dante Controller. This displayed name is
        /// assigned by Dante Hardware Management.
        /// </summary>
        [AssignableControl("Name", "DeviceName")]
        [UsedImplicitly]
        public ValueDisplayStringViewModel Name
        {
            get { return _name; }
            private set { _name = value; }
        }
        /// <summary>Gets a shorter display name than <see cref="DisplayName"/> for this device.</summary>
        public string ShortDisplayName
        {
            // Name is dereferenced without a check; it is set in the constructor, so this only
            // works while that child exists. Example: classification "Foo" and name "Stage1" give
            // "Foo - Stage1".
            get { return UserFriendlyClassification + " - " + Name.InputText; }
        }
        /// <summary>Gets the name of this device for display purposes.</summary>
        public string DisplayName
        {
            // Builds on ShortDisplayName, for example "Net I/O Foo - Stage1".
            get { return "Net I/O " + ShortDisplayName; }
        }

        /// <summary>
        /// Invoked after the assignment to this device is complete.
        /// </summary>
        public override void Load()
        {
            // The base Load runs first, so the name handler is attached only after assignment and
            // loading of children are complete.
            base.Load();
            Name.InputTextChanged += OnNameInputTextChanged;
            // Validity is computed once here because the name may already be set before the
            // handler was attached.
            UpdateIsValid();
        }

        private void OnNameInputTextChanged(object sender, EventArgs e)
        {
            UpdateIsValid();
            // Only DisplayName is announced; ShortDisplayName changes too but raises no
            // notification of its own.
            OnPropertyChanged("DisplayName");
        }

        /// <summary>
        /// An event corresponding to the IsValidChanged.
        /// </summary>
        public event EventHandler IsValidChanged;

        /// <summary>
        /// Invocator.
        /// </summary>
        protected virtual void OnIsValidChanged()
        {
            // Copying the delegate first keeps a handler removed on another thread from causing a
            // null call between the check and the invoke.
            var handle = IsValidChanged;
            if (handle != null) handle(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the ViewModel is disposed.
        /// </summary>
        /// <param name="disposing">true if disposed by the user.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Subscribers are dropped and the name handler removed only on explicit disposal;
                // the finally block always lets the base class release its children.
                if(disposing)
                {
                    IsValidChanged = null;
                    Name.InputTextChanged -= OnNameInputTextChanged;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>Gets whether this implements <see cref="IOwnable"/>.</summary>
        public bool IsOwnable { get { return this is IOwnable; } }
        /// <summary>Gets whether this implements <see cref="IHasChannels"/>.</summary>
        public bool HasChannels { get { return this is IHasChannels; } }
        /// <summary>Gets whether this implements <see cref="IHasAesChannels"/>.</summary>
        public bool HasAesChannels { get { return this is IHasAesChannels; } }
        /// <summary>Gets whether this implements <see cref="IHasChannelSwitches"/>.</summary>
        public bool HasChannelSwitches { get { return this is IHasChannelSwitches; } }
        /// <summary>Gets whether this implements <see cref="IHasGpio"/>.</summary>
        public bool HasGpio { get { return this is IHasGpio; } }
        /// <summary>Gets whether this implements <see cref="IHasPsus"/>.</summary>
        public bool HasPsus { get { return this is IHasPsus; } }
        /// <summary>Gets whether this implements <see cref="IHasFans"/>.</summary>
        public bool HasFans { get { return this is IHasFans; } }
        /// <summary>Gets whether this implements <see cref="IHasTemperatureSensors"/>.</summary>
        public bool HasTemperatureSensors { get { return this is IHasTemperatureSensors; } }
        /// <summary>Gets whether this implements <see cref="IHasOperatingLevel"/>.</summary>
        public bool HasOperatingLevel { get { return this is IHasOperatingLevel; } }
        /// <summary>Gets whether this implements <see cref="IHasAutoPad"/>.</summary>
        public bool HasAutoPad { get { return this is IHasAutoPad; } }
        /// <summary>Gets whether this device has a sample rate; always true.</summary>
        public bool HasSampleRate { get { return true; } }
        /// <summary>Gets whether this implements <see cref="IHasDanteModules"/>.</summary>
        public bool HasDanteModules { get { return this is IHasDanteModules; } }
        /// <summary>Gets whether this implements <see cref="PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device.IHasRecalibrateAll"/>.</summary>
        public bool HasRecalibrateAll { get { return this is IHasRecalibrateAll; } }
        /// <summary>Gets whether this implements <see cref="PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device.IHasDeviceProtect"/>.</summary>
        public bool HasDeviceProtect { get { return this is IHasDeviceProtect; } }
        /// <summary>Gets whether this implements <see cref="IResettable"/>.</summary>
        public bool IsResettable { get { return this is IResettable; } }
    }
}
