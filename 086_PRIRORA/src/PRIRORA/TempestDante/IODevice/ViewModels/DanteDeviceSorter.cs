/*
 * Chooses and remembers how the Dante device list is ordered, and produces that ordering on
 * request. The constructor fixes the permitted sort keys. It then restores the key and order saved
 * under the "DanteController" profile, and only then calls the base class's
 * CallFilterParametersChanged. ApplySorting handles a user's choice: it changes the key or flips
 * the direction, notifies listeners, and writes both values to the user settings file.
 * GetSortedNodes reads the current key on every call and keeps no state of its own.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

using PRIRORA.Severity;

using PRIRORA.UIFramework.Sorter;

using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Sort keys for the device list. None has no branch in GetSortedNodes, so choosing it leaves
    /// the input order untouched.
    /// </summary>
    public enum DanteDeviceSortParameter
    {
        [System.ComponentModel.Description("None")]
        None,
        [System.ComponentModel.Description("Alphanumeric")]
        Alphanumeric,
        [System.ComponentModel.Description("DeviceType")]
        DeviceType,
        [System.ComponentModel.Description("IpAddress")]
        IpAddress,
        [System.ComponentModel.Description("Discovered")]
        Discovered
    }

    public enum DanteControllerSortingUserSettingProperty
    {
        DanteSortParameterCfg,
        SortOrderCfg
    }

    public class DanteDeviceSorter : BaseSorter<DanteDeviceSortParameter>, IDanteDeviceSorter
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("DanteDeviceSorter");
        private static readonly DanteUserSettingsUtils UserSettingsUtils = DanteUserSettingsUtils.Instance;

        private readonly bool haveUserSettings;
        /// <summary>
        /// Key under which both the sort key and the sort order are stored in, and read from, the
        /// user settings dictionaries.
        /// </summary>
        private readonly string cfgProfile;

        public string ValueName => CurrentSortParam.ToDescription();

        /// <summary>
        /// Wraps the base CurrentSortParam so that a change raises PropertyChanged. Assigning the
        /// value already held raises nothing.
        /// </summary>
        public DanteDeviceSortParameter SortParam
        {
            get => CurrentSortParam;
            protected set
            {
                if (CurrentSortParam != value)
                {
                    CurrentSortParam = value;
                    OnPropertyChanged();
                }
            }
        }

        public DanteDeviceSorter()
        {
            haveUserSettings = true;

            cfgProfile = "DanteController";
            AllowedSortParameters = new[]
            {
                DanteDeviceSortParameter.Alphanumeric,
                DanteDeviceSortParameter.Discovered,
                DanteDeviceSortParameter.DeviceType,
                DanteDeviceSortParameter.IpAddress,
                DanteDeviceSortParameter.None
            };
            // Must follow the AllowedSortParameters assignment because it projects that array, so
            // the two lists stay index-aligned.
            ValidValueNames = new List<string>(AllowedSortParameters.Select(x => x.ToDescription()));

            // Restored before the notice below, so the first notification already carries the
            // saved key and order rather than the defaults.
            LoadUserSortSetting();

            CallFilterParametersChanged();
        }

        /// <summary>
        /// Choosing the key already in use flips the direction, while choosing another key switches
        /// to it and resets the order to Descending. Example: from Alphanumeric/Descending,
        /// Alphanumeric again inverts the order, and IpAddress then gives IpAddress/Descending.
        /// Every call ends with notifications and a settings write.
        /// </summary>
        public void ApplySorting(DanteDeviceSortParameter param)
        {
            if (param == CurrentSortParam)
            {
                InvertSortOrder();
            }
            else
            {
                SortParam = param;
                SortOrder = SortOrder.Descending;
            }

            OnPropertyChanged(nameof(IsReverseSort));
            CallFilterParametersChanged();
            StoreSortingParametersIfRequired();
        }

        /// <summary>
        /// Returns the input reference itself when it is null, is empty, or the key is None.
        /// Otherwise it returns a new list ordered by the key's string through NaturalSortComparer.
        /// ToList makes the sort run once rather than on every enumeration.
        /// </summary>
        public IEnumerable<DanteDeviceViewModel> GetSortedNodes(IEnumerable<DanteDeviceViewModel> devices)
        {
            var filteredDevices = devices;

            if (devices != null && devices.Any())
            {
                switch (SortParam)
                {
                    case DanteDeviceSortParameter.Alphanumeric:
                        filteredDevices = devices.OrderBy(dd => dd.Name.InputText, NaturalSortComparer).ToList();
                        break;

                    case DanteDeviceSortParameter.DeviceType:
                        filteredDevices = devices.OrderBy(dd => dd.DeviceType, NaturalSortComparer).ToList();
                        break;

                    case DanteDeviceSortParameter.Discovered:
                        // Index is padded to at least two digits: 3 becomes "03" and 12 stays
                        // "12", while 100 or more keeps all its digits.
                        filteredDevices = devices.OrderBy(dd => dd.Index.ToString("D2"), NaturalSortComparer).ToList();
                        break;

                    case DanteDeviceSortParameter.IpAddress:
                        // Only the first displayed address counts. A null or empty list yields the
                        // key "" through DefaultIfEmpty, so First cannot throw for a device
                        // without addresses.
                        filteredDevices = devices.OrderBy(dd => (dd.IpAddresses.StringListDisplayList ?? Enumerable.Empty<string>()).DefaultIfEmpty(string.Empty).First(), NaturalSortComparer).ToList();
                        break;
                }
            }

            return filteredDevices;
        }

        /// <summary>
        /// Starts from Alphanumeric/Descending and overrides each value independently, so a profile
        /// with only a saved key keeps the default order. Saved ints are cast straight back to the
        /// enums, so reordering enum members changes what existing saved values mean.
        /// </summary>
        private void LoadUserSortSetting()
        {
            SortParam = DanteDeviceSortParameter.Alphanumeric;
            SortOrder = SortOrder.Descending;

            if (haveUserSettings)
            {
                if (UserSettingsUtils.SortParametersCfg.TryGetValue(cfgProfile, out int savedValue))
                {
                    SortParam = (DanteDeviceSortParameter)savedValue;
                }

                if (UserSettingsUtils.SortOrdersCfg.TryGetValue(cfgProfile, out int savedSortOrder))
                {
                    SortOrder = (SortOrder)savedSortOrder;
                }
            }
        }

        /// <summary>
        /// Writes both values under cfgProfile, then writes the whole settings file. The thread
        /// debug name is cleared in finally, even on failure. A failure is traced as an error and
        /// swallowed, unless ProcessUtil.UnhandledExceptionsTerminateProcess is set, in which case
        /// it propagates to ApplySorting's caller.
        /// </summary>
        private void StoreSortingParametersIfRequired()
        {
            try
            {
                ThreadManager.AddAndSetDebugName($"{nameof(DanteDeviceSorter)}.StoreSortingParameters");
                UserSettingsUtils.SetSortingUserProperty(SortingUserSettingProperty.SortParameterCfg, cfgProfile, (int)SortParam);
                UserSettingsUtils.SetSortingUserProperty(SortingUserSettingProperty.SortOrderCfg, cfgProfile, (int)SortOrder);
                UserSettingsUtils.WriteDanteDeviceUserSettingsToConfigurationFile();
            }
            catch (Exception exception)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sorting parameters {0}", exception);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
