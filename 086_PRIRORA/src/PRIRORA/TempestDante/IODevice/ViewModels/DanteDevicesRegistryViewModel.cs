/*
 * Keeps one process-wide registry of Dante device view models and derives two display lists from
 * it: a filtered, sorted current list and a main list that also drops devices marked hidden.
 * Devices enter through Add and leave through RemoveIndexedDevice, both running their work inside
 * UpdateUI. The backing collection's change event attaches per-device name, address, online and
 * hidden-flag handlers, and these handlers re-run filtering or sorting. Per-type hide toggles and
 * per-device hide flags are stored through the user settings utility and reloaded at construction.
 * A separate set tracks devices whose IsValid is true, and ValidDevicesCollectionChanged is raised
 * when its membership changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using AttachedCommandBehavior;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public class DanteDevicesRegistryViewModel : ViewModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DanteDevicesRegistryViewModel));
        private static readonly DanteUserSettingsUtils s_userSettingsUtils = DanteUserSettingsUtils.Instance;

        /// <summary>
        /// Lazy builds the single instance on first access to Instance; the constructor is private,
        /// so this is the only way to obtain one.
        /// </summary>
        private static readonly Lazy<DanteDevicesRegistryViewModel> s_instance = new Lazy<DanteDevicesRegistryViewModel>(() => new DanteDevicesRegistryViewModel());
        /// <summary>
        /// Read-only view over _backingUnsortedDevices in insertion order, exposed as All; it
        /// reflects later adds and removals.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DanteDeviceViewModel> _all;
        /// <summary>
        /// Guards membership checks on the backing collection and on _validDevices; filtering and
        /// display-list rebuilds run outside it.
        /// </summary>
        private readonly object _sync = new object();
		/// <summary>
		/// The current list minus devices with IsMarkedHiddenInMainView; replaced only through the
		/// MainDeviceList setter, so the property change is raised.
		/// </summary>
		private RangeEnabledObservableCollection<DanteDeviceViewModel> _mainDeviceList;
        /// <summary>
        /// Result of the latest filter and sort, rebuilt by ShowCurrentDevices; RefreshDevice and
        /// the sorter handler re-sort it in place of refiltering.
        /// </summary>
        private readonly RangeEnabledObservableCollection<DanteDeviceViewModel> _currentDeviceList;
        private readonly ObservableCollection<DanteDeviceViewModel> _backingUnsortedDevices = new ObservableCollection<DanteDeviceViewModel>();
        private IDanteDeviceSorter _deviceSorter;
        /// <summary>
        /// One entry per DeviceType except None; a true Value removes devices of that type from the
        /// current list, or offline devices for the Offline entry.
        /// </summary>
        private Dictionary<DeviceType, DanteDevicesHideValueSetting> _danteDevicesHideSettings;
        /// <summary>
        /// Devices currently reporting IsValid; the bool results of Add and Remove decide whether
        /// the event fires, so repeated notifications raise nothing.
        /// </summary>
        private readonly HashSet<DanteDeviceViewModel> _validDevices = new HashSet<DanteDeviceViewModel>();
        /// <summary>
        /// Second view over the same backing collection, used by Dispose to detach IsValidChanged
        /// handlers before the collection is cleared.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DanteDeviceViewModel> _all_ = null;
        /// <summary>
        /// Each device's subscribed lambda is stored so the same delegate instance can be
        /// unsubscribed later, because a newly built lambda would not match it.
        /// </summary>
        private Dictionary<DanteDeviceViewModel, EventHandler<StringListValueEventArgs>> _dictIpAddressChanged = null;
        private Dictionary<DanteDeviceViewModel, EventHandler> _dictDeviceNameChanged = null;
        public RangeEnabledObservableCollection<DanteDeviceViewModel> CurrentDeviceList { get { return _currentDeviceList; } }

        public RangeEnabledObservableCollection<DanteDeviceViewModel> MainDeviceList
        {
            get { return _mainDeviceList; }
            private set
            {
                if (value == _mainDeviceList) return;
                _mainDeviceList = value;
                OnPropertyChanged("MainDeviceList");
            }
        }

        public static DanteDevicesRegistryViewModel Instance { get { return s_instance.Value; } }
        public ReadOnlyObservableCollection<DanteDeviceViewModel> All { get { return _all; } }
        public IDanteDeviceSorter DeviceSorter { get { return _deviceSorter; } private set { _deviceSorter = value; } }
        public Dictionary<DeviceType, DanteDevicesHideValueSetting> DanteDevicesHideSettings { get { return _danteDevicesHideSettings; } set { _danteDevicesHideSettings = value; } }
        public ICommand SortDevicesCommand { get; private set; }
        public ICommand ShowAllCommand { get; private set; }
        public ICommand ShowHideDeviceTypeCommand { get; private set; }

        private DanteDevicesRegistryViewModel()
        {
            _all = new ReadOnlyObservableCollection<DanteDeviceViewModel>(_backingUnsortedDevices);
            _all_ = new ReadOnlyObservableCollection<DanteDeviceViewModel>(_backingUnsortedDevices);
            _currentDeviceList = new RangeEnabledObservableCollection<DanteDeviceViewModel>();
            MainDeviceList = new RangeEnabledObservableCollection<DanteDeviceViewModel>();
            // Subscribed before any device can be added, so every added device gets its handlers.
            _backingUnsortedDevices.CollectionChanged += MonitorNameAndAddressChanges;
            _dictIpAddressChanged = new Dictionary<DanteDeviceViewModel, EventHandler<StringListValueEventArgs>>();
            _dictDeviceNameChanged = new Dictionary<DanteDeviceViewModel, EventHandler>();

            // The sorter is set before LoadHideDeviceTypeParameters, whose final FilterDevices
            // call sorts through DeviceSorter.
            SetDeviceSorter(new DanteDeviceSorter());
            DanteDevicesHideSettings = new Dictionary<DeviceType, DanteDevicesHideValueSetting>();
            // Every DeviceType except None gets a setting starting at false; FilterDevices and the
            // loader index this dictionary by type, so each toggled type needs an entry here.
            foreach (DeviceType deviceTypeName in Enum.GetValues(typeof(DeviceType)))
            {
                if (deviceTypeName == DeviceType.None)
                    continue;
                DanteDevicesHideSettings.Add(deviceTypeName, new DanteDevicesHideValueSetting(false));
            }

            ShowAllCommand = new SimpleCommand { ExecuteDelegate = OnShowAll };
            ShowHideDeviceTypeCommand = new SimpleCommand { ExecuteDelegate = OnShowHideDeviceType };
            SortDevicesCommand = new SimpleCommand { ExecuteDelegate = OnSortDevices };


            // Must run after the dictionary is filled because it writes into each entry by type.
            LoadHideDeviceTypeParameters();

        }

        /// <summary>
        /// preparationAction sees the device first, and a false result abandons the add. A device
        /// already in the collection is ignored.
        /// </summary>
        public void Add(DanteDeviceViewModel device, Func<DanteDeviceViewModel, bool> preparationAction = null)
        {
            UpdateUI(() =>
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Add: {0} ({1})", device.Index, device.Classification.Name);
                if (preparationAction != null)
                {
                    if (!preparationAction(device))
                        return;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Add: Loading ViewModel ({0})", device.GetType().Name);
                }

                // The valid-set change is recorded under the lock, but the event is raised after
                // the lock is released, so handlers never run while _sync is held.
                bool shouldRaiseValidChanged = false;
                lock (_sync)
                {
                    if (_backingUnsortedDevices.Contains(device))
                        return;
                    // ObservableCollection raises CollectionChanged synchronously here, so
                    // MonitorNameAndAddressChanges subscribes this device's handlers before the
                    // next line.
                    _backingUnsortedDevices.Add(device);
                    device.IsValidChanged += OnDeviceIsValidChanged;
                    if (device.IsValid)
                        shouldRaiseValidChanged = TrackValid(device);
                }
                if (shouldRaiseValidChanged)
                    RaiseValidDevicesCollectionChanged();
                // The persisted hide-in-view flag is restored before refiltering;
                // FilterDevices(None) reapplies the current type toggles without flipping any.
                ApplyHideInViewSetting(device);
                FilterDevices(DeviceType.None);
            });
        }

        /// <summary>
        /// Removes every device whose Index equals index, not only the first, and returns without
        /// refiltering when none match. For each removed device the persisted hide entry is deleted
        /// and the settings file is written.
        /// </summary>
        public void RemoveIndexedDevice(int index, Action<DanteDeviceViewModel> continuationAction = null)
        {
            UpdateUI(() =>
            {
                var devicesToBeRemoved = new List<DanteDeviceViewModel>();
                bool shouldRaiseValidChanged = false;
                lock (_sync)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "RemoveIndexedDevice: {0}", index);
                    var nonGenericDevice = _backingUnsortedDevices.All(x => x.Index != index);
                    if (nonGenericDevice)
                        return;

                    // ToList takes a snapshot of the matches, so removing from the collection does
                    // not disturb the enumeration.
                    foreach (var device in _backingUnsortedDevices.Where(x => x.Index == index).ToList())
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "RemoveIndexedDevice: Device Found ({0})", device.Classification.Name);
                        device.IsValidChanged -= OnDeviceIsValidChanged;
                        if (!_backingUnsortedDevices.Remove(device))
                            PriroraAssert.Assert(false);
                        s_userSettingsUtils.RemoveHideInViewUserProperty(GetDeviceKey(device));
                        s_userSettingsUtils.WriteDanteDeviceUserSettingsToConfigurationFile();
                        // The |= keeps true if any removed device was valid, so a batch raises the
                        // event at most once.
                        shouldRaiseValidChanged |= UntrackValid(device);
                        devicesToBeRemoved.Add(device);
                    }
                }
                if (shouldRaiseValidChanged)
                    RaiseValidDevicesCollectionChanged();

                // continuationAction runs once per removed device, after the lock is released and
                // after the valid event.
                if (continuationAction != null)
                    foreach (var device in devicesToBeRemoved)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "RemoveIndexedDevice: Unloading ViewModel ({0})", device.GetType().Name);
                        continuationAction(device);
                    }
                FilterDevices(DeviceType.None);
            });
        }

        /// <summary>
        /// Routes to TrackValid or UntrackValid by the current IsValid value; two true
        /// notifications in a row add once and raise once.
        /// </summary>
        private void OnDeviceIsValidChanged(object sender, EventArgs e)
        {
            var device = (DanteDeviceViewModel)sender;
            bool shouldRaiseValidChanged;
            lock (_sync)
            {
                shouldRaiseValidChanged = device.IsValid ? TrackValid(device) : UntrackValid(device);
            }
            if (shouldRaiseValidChanged)
                RaiseValidDevicesCollectionChanged();
        }

        public event EventHandler ValidDevicesCollectionChanged;
        private void RaiseValidDevicesCollectionChanged()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            var copy = ValidDevicesCollectionChanged;
            if (copy != null)
                copy(this, EventArgs.Empty);
        }

        private bool TrackValid(DanteDeviceViewModel device)
        {
            return _validDevices.Add(device);
        }
        private bool UntrackValid(DanteDeviceViewModel device)
        {
            return _validDevices.Remove(device);
        }

        private void MonitorNameAndAddressChanges(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newDevice in e.NewItems)
                {
                    var device = (DanteDeviceViewModel)newDevice;

                    // Hidden in main view changes
                    device.IsMarkedHiddenInMainViewChanged += OnIsMarkedHiddenInMainViewChanged;

                    // Online state changes
                    device.IsOnline.BoolStateChanged += OnIsOnlineChanged;

                    // Track name and ip address changes
                    EventHandler<StringListValueEventArgs> lambdaIpAddress = (sender1, e1) => RefreshDevice(device);
                    // Dictionary.Add throws on a repeated key; the Contains check in Add keeps a
                    // device from entering the collection twice.
                    _dictIpAddressChanged.Add(device, lambdaIpAddress);
                    device.IpAddresses.StringListDisplayListChanged += lambdaIpAddress;
                    EventHandler lambdaDeviceName = (sender1, e1) => RefreshDevice(device);
                    _dictDeviceNameChanged.Add(device, lambdaDeviceName);
                    device.Name.InputTextChanged += lambdaDeviceName;
                }
            }

            if (e.OldItems != null)
            {
                foreach (var oldDevice in e.OldItems)
                {
                    var device = (DanteDeviceViewModel)oldDevice;
                    device.IsMarkedHiddenInMainViewChanged -= OnIsMarkedHiddenInMainViewChanged;
                    device.IsOnline.BoolStateChanged -= OnIsOnlineChanged;
                    // The indexer needs the entry made in the NewItems branch; the same stored
                    // delegate is removed from the event before its entry is dropped.
                    device.IpAddresses.StringListDisplayListChanged -= _dictIpAddressChanged[device];
                    _dictIpAddressChanged.Remove(device);
                    device.Name.InputTextChanged -= _dictDeviceNameChanged[device];
                    _dictDeviceNameChanged.Remove(device);
                }
            }
        }
        private void OnIsOnlineChanged(object sender, EventArgs e)
        {
            FilterDevices(DeviceType.None);
        }
        /// <summary>
        /// The device key depends on name and first IP, so the hide flag is read again; the current
        /// list is then re-sorted, not refiltered.
        /// </summary>
        private void RefreshDevice(DanteDeviceViewModel device)
        {
            ApplyHideInViewSetting(device);
            ShowCurrentDevices(_currentDeviceList);
        }

        /// <summary>
        /// The flag is stored under the device key and the main list is updated directly; a device
        /// that is shown again is appended at the end until the next rebuild restores sorted order.
        /// </summary>
        private void OnIsMarkedHiddenInMainViewChanged(object sender, EventArgs e)
        {
            var device = sender as DanteDeviceViewModel;
            if (device != null)
            {
                StoreHideInViewParameters(GetDeviceKey(device), device.IsMarkedHiddenInMainView);
                if (device.IsMarkedHiddenInMainView)
                    MainDeviceList.Remove(device);
                else
                    MainDeviceList.Add(device);
            }
        }

        /// <summary>
        /// The old sorter's handler is detached before the new one is attached, so only one sorter
        /// drives re-sorting. With null, ShowCurrentDevices keeps the input order.
        /// </summary>
        public void SetDeviceSorter(IDanteDeviceSorter sorter)
        {
            if (DeviceSorter != null)
            {
                DeviceSorter.SorterParametersChanged -= SortedCollectionChangedHandler;
                DeviceSorter = null;
            }

            if (sorter != null)
            {
                DeviceSorter = sorter;
                DeviceSorter.SorterParametersChanged += SortedCollectionChangedHandler;
            }
        }

        private void SortedCollectionChangedHandler(object sender, EventArgs e)
        {
            ShowCurrentDevices(_currentDeviceList);
        }

        /// <summary>
        /// Both lists are rebuilt only when the sorted result differs from the current list or the
        /// current list is empty. For example, current [A,B] sorted to [A,B] changes nothing;
        /// sorted to [B,A], both lists are refilled and the main list omits hidden devices.
        /// </summary>
        private void ShowCurrentDevices(IEnumerable<DanteDeviceViewModel> devices)
        {
            IEnumerable<DanteDeviceViewModel> sortedDevices;
            if (DeviceSorter == null)
            {
                var defaultSortedDevices = devices.ToList();
                sortedDevices = defaultSortedDevices;
            }
            else
                sortedDevices = DeviceSorter.GetSortedNodes(devices);

            // When the current list is empty, the rebuild runs even for an empty input, which also
            // empties the main list.
            if (_currentDeviceList.Count == 0 || !_currentDeviceList.SequenceEqual(sortedDevices))
            {
                _currentDeviceList.ClearAndAddRange(sortedDevices);
                _mainDeviceList.ClearAndAddRange(sortedDevices.Where(device => !device.IsMarkedHiddenInMainView));
            }
        }
        private void OnSortDevices(object obj)
        {
            var strdata = obj.ToString();
            DanteDeviceSortParameter parameter;
            // The command parameter applies only when it parses as a DanteDeviceSortParameter and
            // the sorter lists the name among its valid values.
            if (EnumExtensions.TryGetEnumValue(strdata, out parameter) && DeviceSorter.ValidValueNames.Contains(strdata))
                DeviceSorter.ApplySorting(parameter);
        }
        private void OnShowAll(object obj)
        {
            FilterDevices(DeviceType.None, true);
        }

        private void OnShowHideDeviceType(object obj)
        {
            // The parameter must be a DeviceType; None refilters without toggling anything.
            FilterDevices((DeviceType)obj);
        }

        

        /// <summary>
        /// With all set, every type toggle is cleared and stored, and the full device list is
        /// shown. Otherwise deviceType, unless None, is flipped and stored, and devices of every
        /// hidden type are removed from a copy.
        /// </summary>
        private void FilterDevices(DeviceType deviceType,bool all =false)
        {
            // Nothing is filtered while the registry is empty, and the displayed lists are
            // emptied.
            if (_backingUnsortedDevices == null || _backingUnsortedDevices.Count < 1)
            {
                ShowCurrentDevices(new List<DanteDeviceViewModel>());
                return;
            }
            // Filtering works on a copy, so RemoveAll never touches the backing collection.
            List<DanteDeviceViewModel> devices = _backingUnsortedDevices.ToList();
            if (all)
            {

                foreach (DeviceType deviceTypeName in _danteDevicesHideSettings.Keys.ToList())
                {
                    _danteDevicesHideSettings[deviceTypeName].Value = false;
                }
                StoreHideDeviceTypeParameters(DeviceType.None,false,true);
            }
            else
            {
                if (deviceType != DeviceType.None)
                {
                    // Each call flips the setting, so toggling the same type twice restores it.
                    _danteDevicesHideSettings[deviceType].Value = !_danteDevicesHideSettings[deviceType].Value;
                    StoreHideDeviceTypeParameters(deviceType, _danteDevicesHideSettings[deviceType].Value);
                }

                foreach (DeviceType deviceTypeName in _danteDevicesHideSettings.Keys.ToList())
                {
                    if (_danteDevicesHideSettings[deviceTypeName].Value == true)
                    {
                        // Offline is matched by online state (BoolLedState false), not by the
                        // device's type string.
                        if (object.Equals(deviceTypeName, DeviceType.Offline))
                            devices.RemoveAll(x => !x.IsOnline.BoolLedState);
                        else
                            devices.RemoveAll(delegate (DanteDeviceViewModel dv) { return dv.DeviceType == deviceTypeName.ToDescription(); });
                    }
                }
            }
            ShowCurrentDevices(devices);

        }
        /// <summary>
        /// updateAll with None writes false for every type; otherwise only the given type is
        /// written. On failure the error is logged and rethrown only when
        /// UnhandledExceptionsTerminateProcess is set; the debug name is always cleared in finally.
        /// </summary>
        private void StoreHideDeviceTypeParameters(DeviceType deviceType, bool hide, bool updateAll = false)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDevicesRegistryViewModel.StoreHideDeviceTypeParameters");
                if (updateAll && deviceType == DeviceType.None)
                {
                    foreach (DeviceType deviceTypeName in _danteDevicesHideSettings.Keys.ToList())
                    {
                        if (deviceTypeName != DeviceType.None)
                            s_userSettingsUtils.SetHideDeviceTypeUserProperty(deviceTypeName, false);
                    }
                }
                else
                {
                    s_userSettingsUtils.SetHideDeviceTypeUserProperty(deviceType, hide);
                }
                s_userSettingsUtils.WriteDanteDeviceUserSettingsToConfigurationFile();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sorting parameters {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Follows the same write, log and rethrow pattern as StoreHideDeviceTypeParameters, keyed
        /// by GetDeviceKey.
        /// </summary>
        private void StoreHideInViewParameters(string key, bool hide)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DanteDevicesRegistryViewModel.StoreHideInViewParameters");
                s_userSettingsUtils.SetHideInViewUserProperty(key, hide);
                s_userSettingsUtils.WriteDanteDeviceUserSettingsToConfigurationFile();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sorting parameters {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void LoadHideDeviceTypeParameters()
        {
            foreach (DeviceType deviceTypeName in System.Enum.GetValues(typeof(DeviceType)))
            {
                if (deviceTypeName == DeviceType.None)
                    continue;
                bool _hide;
                // On a miss TryGetValue sets _hide to false, so a type with no stored entry is
                // shown.
                s_userSettingsUtils.HideDeviceTypeCfg.TryGetValue(deviceTypeName, out _hide);
                _danteDevicesHideSettings[deviceTypeName].Value = _hide;
            }
            // At construction no device is registered yet, so this takes the empty branch and
            // clears both lists.
            FilterDevices(DeviceType.None);
        }
        
        /// <summary>
        /// A device with no stored entry is unhidden. It is added to the main list only if it is
        /// already in the current list, so devices removed by the type filter stay out of the main
        /// view.
        /// </summary>
        private void ApplyHideInViewSetting(DanteDeviceViewModel device)
        {
            bool hide = false;
            s_userSettingsUtils.HideDeviceInViewCfg.TryGetValue(GetDeviceKey(device), out hide);
            device.IsMarkedHiddenInMainView = hide;
            if (hide)
                MainDeviceList.Remove(device);
            else
                if (CurrentDeviceList.Contains(device) && !MainDeviceList.Contains(device))
                MainDeviceList.Add(device);
        }

        /// <summary>
        /// Refilters with the toggles unchanged.
        /// </summary>
        public void UpdateSortingAfterDomainChange()
        {
            FilterDevices(DeviceType.None);
        }

        /// <summary>
        /// Subscribers are dropped first so that clearing the valid set raises nothing.
        /// ShowCurrentDevices on the emptied collection then clears both lists; base.Dispose runs
        /// in finally even if cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ValidDevicesCollectionChanged = null;

                    lock (_sync)
                    {
                        foreach (var device in _all_)
                        {
                            device.IsValidChanged -= OnDeviceIsValidChanged;
                        }
                        _backingUnsortedDevices.Clear();

                        _validDevices.Clear();

                        ShowCurrentDevices(_backingUnsortedDevices);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        private string GetDeviceKey(DanteDeviceViewModel device)
        {
            string key = (from t in device.Name.InputText where !char.IsWhiteSpace(t) select t).Aggregate(String.Empty, (current, val) => current + val); // Name without white space
            key += (from t in device.DeviceType where !char.IsWhiteSpace(t) select t).Aggregate(String.Empty, (current, val) => current + val); // Device type without white space
            key += (device.IpAddresses.StringListDisplayList != null   // Digits of the first ip address
                 && device.IpAddresses.StringListDisplayList.Any()) ? (from t in device.IpAddresses.StringListDisplayList.First() where Char.IsNumber(t) select t).Aggregate(String.Empty, (current, val) => current + val) : String.Empty;
            return key;
        }
    }
}
