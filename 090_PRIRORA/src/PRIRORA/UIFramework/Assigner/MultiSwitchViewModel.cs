/*
 * Groups a fixed set of LED switch view models and exposes only those whose output is valid. The
 * constructor turns the input into a read-only observable collection and registers it as children.
 * It then subscribes to every switch's OutputValidityChanged and builds the initial filtered list.
 * Any switch's validity change rebuilds the whole filtered collection.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner
{
    public class MultiSwitchViewModel : ViewModel, IHasLedSwitchViewModels
    {
        private readonly IEnumerable<LedSwitchAssignerControlViewModel> _switchViewModels;
        private IEnumerable<LedSwitchAssignerControlViewModel> _currentSwitches;

        public MultiSwitchViewModel(IEnumerable<LedSwitchAssignerControlViewModel> switches)
        {
            var switchesCopy = switches.BuildReadOnlyObservableCollection();
            AddChildren(switchesCopy);
            _switchViewModels = switchesCopy;

            foreach (var led in _switchViewModels)
            {
                // Every switch's change leads to the same full rebuild, not an update of that one
                // item.
                led.OutputValidityChanged += RebuildSwitchesList;
            }

            SortSwitches();
        }

        #region Public properties

        /// <summary>
        /// List of all the switches. Update if any of them change visible.
        /// </summary>
        public IEnumerable<LedSwitchAssignerControlViewModel> Switches
        {
            get { return _currentSwitches; }
            private set
            {
                _currentSwitches = value;
                // Raised on every assignment, even when the new collection has the same members.
                OnPropertyChanged("Switches");
            }
        }
        #endregion

        #region private methods

        private void RebuildSwitchesList(object sender, System.EventArgs e)
        {
            SortSwitches();
        }

        private void SortSwitches()
        {
            Switches = OnlyValidControls(_switchViewModels);
        }

        private static IEnumerable<LedSwitchAssignerControlViewModel> OnlyValidControls(IEnumerable<LedSwitchAssignerControlViewModel> source)
        {
            // Builds a new collection on each call, keeping the source order and leaving out any
            // switch whose output is not valid.
            return source.Where(c => c.OutputValid == OutputValidity.OutputValid).BuildReadOnlyObservableCollection(); 
        }

        #endregion

    }
}
