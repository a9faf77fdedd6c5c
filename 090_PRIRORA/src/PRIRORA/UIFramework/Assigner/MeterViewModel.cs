/*
 * Turns meter prepare data into the primary and secondary bar lists that a meter view binds to.
 * HandlePrepare keeps the latest MeterPrepareEventArgs and sets the DAW and overload flags. It
 * then has MeterFormatConverter.ProcessPrepareData split the data into the two lists, capped by
 * MaxDisplayBars and MaxSecondaryDisplayBars. Changing either cap later rebuilds both lists from
 * the stored args. Assigning the primary list also sets IsVisible, and assigning either list
 * re-announces LargestNumMeterBars.
 */
using System.Collections.Generic;
using System.Windows;

using PRIRORA.UtilsLib;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.Meters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class MeterViewModel : AssignerControlViewModel
    {
        #region Primary MeterBars member and properties

        /// <summary>
        /// Null until first assigned; the setter and LargestNumMeterBars treat null the same as an
        /// empty list.
        /// </summary>
        private List<MeterFormatConverter.SingleMeterBarInfo> _singleMeterBars;
        public MeterViewModel()
        {
        }

        /// <summary>
        /// Set only from HandlePrepare, which clears it whenever the prepare data is missing or the
        /// output is invalid.
        /// </summary>
        public bool IsDawMeter
        {
            get { return _isDawMeter; }
            set
            {
                if (_isDawMeter != value)
                {
                    _isDawMeter = value;
                    OnPropertyChanged("IsDawMeter");
                }
            }
        }

        public bool InputSourceIsOffline
        {
            get
            {
                return _inputSourceIsOffline;
            }
            set
            {
                if (_inputSourceIsOffline == value) return;
                _inputSourceIsOffline = value;
                OnPropertyChanged("InputSourceIsOffline");
            }
        }

        public Visibility IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                if (value == _isVisible) return;
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public bool ShowOverload
        {
            get
            {
                return _showOverload;
            }

            set
            {
                if (_showOverload == value) return;
                _showOverload = value;
                OnPropertyChanged("ShowOverload");
            }
        }

        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get
            {
                return _singleMeterBars;
            }

            set
            {
                // List<T> does not override Equals, so this compares references. A new list with
                // identical contents still raises every notification below.
                if (Equals(value, _singleMeterBars)) return;
                _singleMeterBars = value;
                OnPropertyChanged("SingleMeterBars");
                // LargestNumMeterBars is computed from both lists, so it has to be re-announced
                // whenever either list changes.
                OnPropertyChanged("LargestNumMeterBars");
                // The hook runs before IsVisible is updated, so a derived class sees the new list
                // while IsVisible still holds its previous value.
                OnSingleMeterBarsChanged();

                if (_singleMeterBars != null)
                {
                    // For example, an empty list gives Hidden and a list of 3 bars gives Visible.
                    // Hidden keeps the layout space in WPF, unlike Collapsed.
                    IsVisible = _singleMeterBars.Count > 0 ? Visibility.Visible : Visibility.Hidden;
                }
                else
                {
                    IsVisible = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Empty by default; derived classes override it to react to a new primary list.
        /// </summary>
        protected virtual void OnSingleMeterBarsChanged()
        {
        }

        #endregion

        #region Secondary MeterBars member

        private List<MeterFormatConverter.SingleMeterBarInfo> _secondarySingleMeterBars;

        public List<MeterFormatConverter.SingleMeterBarInfo> SecondarySingleMeterBars
        {
            get
            {
                return _secondarySingleMeterBars;
            }

            set
            {
                if (Equals(value, _secondarySingleMeterBars)) return;
                _secondarySingleMeterBars = value;
                OnPropertyChanged("SecondarySingleMeterBars");
                // AnySecondarySingleMeterBars has no field of its own, so its change is announced
                // here.
                OnPropertyChanged("AnySecondarySingleMeterBars");
                OnPropertyChanged("LargestNumMeterBars");
            }
        }

        public bool AnySecondarySingleMeterBars
        {
            get
            {
                return _secondarySingleMeterBars != null && _secondarySingleMeterBars.Count > 0;
            }
        }

        public int LargestNumMeterBars
        {
            get
            {
                int primaryCount = _singleMeterBars == null ? 0 : _singleMeterBars.Count;
                int secondaryCount = _secondarySingleMeterBars == null ? 0 : _secondarySingleMeterBars.Count;
                // For example, 4 primary bars and a null secondary list give Max(4, 0) = 4.
                return System.Math.Max(primaryCount, secondaryCount);
            }
        }

        #endregion

        #region Direct up/down members and properties

        /// <summary>
        /// The primary cap starts at 1 and the secondary cap at 0.
        /// </summary>
        private int _maxDisplayBars = 1;
        private int _maxSecondaryDisplayBars;

        public int MaxDisplayBars
        {
            get
            {
                return _maxDisplayBars;
            }

            set
            {
                if (value == _maxDisplayBars) return;
                _maxDisplayBars = value;
                // The rebuild runs before the property notification. It does nothing if no meter
                // prepare args have been stored yet.
                BuildSingleMeterBars(_prepareArgs);
                OnPropertyChanged("MaxDisplayBars");
            }
        }

        public int MaxSecondaryDisplayBars
        {
            get
            {
                return _maxSecondaryDisplayBars;
            }

            set
            {
                if (value == _maxSecondaryDisplayBars) return;
                _maxSecondaryDisplayBars = value;
                BuildSingleMeterBars(_prepareArgs);
                OnPropertyChanged("MaxSecondaryDisplayBars");
            }
        }

        #endregion

        /// <summary>
        /// Goes through the property setter, so a notification is raised only when the state
        /// actually changes.
        /// </summary>
        public void SetInputSourceIsOfflineState(bool newState)
        {
            InputSourceIsOffline = newState;
        }

        /// <summary>
        /// Store the value into the view model
        /// </summary>
        /// <param name="e"></param>
        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // The as-cast gives null for any other prepare type. After that, changing either cap
            // rebuilds nothing until valid meter args arrive.
            _prepareArgs = e as MeterPrepareEventArgs;

            if (_prepareArgs == null || e.OutputValid != OutputValidity.OutputValid)
            {
                IsDawMeter = false;
                ShowOverload = false;
                // in edit mode or the control is inactive
                SingleMeterBars = new List<MeterFormatConverter.SingleMeterBarInfo>();
                return;
            }

            // We'll assume that the meter is a DAW meter if the first meter registry is a "to host" DAW meter.
            // Yes, I know, they can have more than 1, but we've never missed on this.
            List<MeterPrepareEventArgs.SourceInfo> sourceInfoList = _prepareArgs.SourceInfoList;
            // Only the first source entry is examined. An empty source list yields false.
            IsDawMeter = sourceInfoList.Count > 0 && sourceInfoList[0].MeterEntry.IsDawMeter();

            ShowOverload = (_prepareArgs.MeterOverloadDisplayMode == MeterOverloadDisplayMode.OverloadDisplay);

            // Now provide the view model with parsed set of SingleMeterBars
            BuildSingleMeterBars(_prepareArgs);
        }

        /// <summary>
        /// Determine the SingleMeterBars from the prepare args. Being conservative here on which members we fire a change notification on. 
        /// </summary>
        /// <param name="prepareArgs"></param>
        private void BuildSingleMeterBars(MeterPrepareEventArgs prepareArgs)
        {
            // Guards the rebuild when no meter prepare args are stored, which the cap setters
            // depend on.
            if (_prepareArgs != null)
            {
                List<MeterFormatConverter.SingleMeterBarInfo> primaryMeterBars;
                List<MeterFormatConverter.SingleMeterBarInfo> secondaryMeterBars;
                // The converter produces both lists in one call, using the current caps.
                MeterFormatConverter.ProcessPrepareData(_prepareArgs, MaxDisplayBars, MaxSecondaryDisplayBars,
                                                        out primaryMeterBars, out secondaryMeterBars);

                // The primary list is assigned first, so visibility follows it. Each assignment
                // raises its own LargestNumMeterBars notification.
                SingleMeterBars = primaryMeterBars;
                SecondarySingleMeterBars = secondaryMeterBars;
            }
        }

        #region Private members

        /// <summary>
        /// The meter stays hidden until a non-empty primary list is assigned.
        /// </summary>
        private Visibility _isVisible = Visibility.Hidden;
        private bool _showOverload;
        private bool _isDawMeter;
        private bool _inputSourceIsOffline;
        private MeterPrepareEventArgs _prepareArgs;

        #endregion

    }
}
