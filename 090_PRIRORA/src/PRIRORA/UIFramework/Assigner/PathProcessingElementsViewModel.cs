/*
 * Tracks which of two processing elements, Dynamics1 and Dynamics2, sits at which of three path
 * processing locations, and gives the view one view model per location for display and drag
 * reordering. Each element has an assigner control whose value is the location it is assigned to.
 * The constructor subscribes to each control's value, input validity, output validity and
 * valid-entry events, and each event recomputes the matching state on the location view models.
 * Assignments go through the controls, whose ValueChanged event then rebuilds the location labels,
 * and the Can methods check editability and each element's valid entries before a move is allowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;


namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// ViewModel for the processing elements of a path and their processing locations
    /// </summary>
    public class PathProcessingElementsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {               
        //-----------------------------------------------------------------
        #region Fields
        bool m_editLock = false;
        /// <summary>
        /// Keyed only by Dynamics1 and Dynamics2; each control's Value is the location that element
        /// is currently assigned to.
        /// </summary>
        readonly Dictionary<ProcessingOrderElement, EnumAssignerControlViewModel<PathProcessingLocation>> m_observableActiveElements;
        /// <summary>
        /// Allowed target locations per element. These start empty, so until
        /// ValidEnumEntriesChanged fires, CanAssignProcElementToLocation and CanReorderProcLocation
        /// return false for every target.
        /// </summary>
        readonly Dictionary<ProcessingOrderElement, ReadOnlyObservableCollection<PathProcessingLocation>> m_filteredObservableActiveElements;

        PathProcessingOrderViewModel m_ProcOrder;
        /// <summary>
        /// Fixed set of three location view models. UpdateProcessingLocationsViewModels replaces
        /// them with clones, so references taken earlier no longer receive updates.
        /// </summary>
        List<ProcessingLocationViewModel> m_availableProcLoactions;
        #endregion           

        //-----------------------------------------------------------------
        #region Constructor

        public PathProcessingElementsViewModel()
        {
            //active processing elements
            m_observableActiveElements = new Dictionary<ProcessingOrderElement, EnumAssignerControlViewModel<PathProcessingLocation>>()
            {
                {ProcessingOrderElement.Dynamics1, new EnumAssignerControlViewModel<PathProcessingLocation>()},
                {ProcessingOrderElement.Dynamics2, new EnumAssignerControlViewModel<PathProcessingLocation>()}
            };

            m_filteredObservableActiveElements = new Dictionary<ProcessingOrderElement, ReadOnlyObservableCollection<PathProcessingLocation>>()
            {
                {ProcessingOrderElement.Dynamics1, new ReadOnlyObservableCollection<PathProcessingLocation>(new ObservableCollection<PathProcessingLocation>())},
                {ProcessingOrderElement.Dynamics2, new ReadOnlyObservableCollection<PathProcessingLocation>(new ObservableCollection<PathProcessingLocation>())}
            };

            m_availableProcLoactions = new List<ProcessingLocationViewModel>()
            {               
                new ProcessingLocationViewModel(PathProcessingLocation.DynamicsSource),
                new ProcessingLocationViewModel(PathProcessingLocation.MeterSource),
                new ProcessingLocationViewModel(PathProcessingLocation.OutputDest),
            };

            // Assigns ProcessOrder through its private setter and registers it as a child in one
            // step.
            this.AddChildren(ProcessOrder = new PathProcessingOrderViewModel());
            this.AddChildren(m_observableActiveElements.Values);
            foreach (var key in m_observableActiveElements.Keys)
            {
                m_observableActiveElements[key].ValueChanged += ObservableData_ValueChanged;
                m_observableActiveElements[key].InputValidityChanged += ObservableData_EnabledChanged;
                m_observableActiveElements[key].OutputValidityChanged += ObservableData_VisibilityChanged;
                m_observableActiveElements[key].ValidEnumEntriesChanged += new EventHandler(ObservableData_ValidEntriesChanged);
            }

            // Initial sync so the location view models reflect the controls' starting values and
            // validity before any event has fired.
            UpdateAssignedLocations();
            UpdateEditingEnabled();
            UpdateOutputEnabled();
        }


        #endregion

        //-----------------------------------------------------------------
        #region Properties

        public PathProcessingOrderViewModel ProcessOrder
        {
            get { return m_ProcOrder; }
            private set { m_ProcOrder = value; }
        }

        public IEnumerable<ProcessingLocationViewModel> ProcessingLocationVms
        {
            get { return m_availableProcLoactions; }
        }


        #endregion

        //-----------------------------------------------------------------
        #region Methods

        public void UpdateEditLockState(bool locked)
        {
            // Every location view model takes the inverse of the lock as its CanReorder flag.
            m_editLock = locked;
            foreach (var item in m_availableProcLoactions)
            {
                item.CanReorder = !m_editLock;
            }
        }

        /// <summary>
        /// Clears the label of every location. It runs before UpdateAssignedLocations so that a
        /// location an element has just left does not keep its old label.
        /// </summary>
        private void ResetAssignedElements()
        {
            foreach (var item in m_availableProcLoactions)
            {
                item.AssignedProcessingElem = ProcessingOrderElement.None;
                item.AssignedProcessingElemName = "-";
            }
        }

        public ProcessingLocationViewModel GetProcLocationVmOfProcLocation(PathProcessingLocation location)
        {
            // Returns null when no view model has that location, for example
            // PathProcessingLocation.None.
            return m_availableProcLoactions.FirstOrDefault(x => x.Location == location);
        }

        public void UpdateProcessingLocationsViewModels()
        {
            // Replaces every location view model with a clone, keeping the list order, and raises
            // PropertyChanged so bound views pick up the new instances.
            var result = m_availableProcLoactions.Select(x => (ProcessingLocationViewModel)x.Clone()).ToList();
            m_availableProcLoactions = result;
            OnPropertyChanged(nameof(ProcessingLocationVms));
        }

        public bool CanAssignProcElementToLocation(ProcessingOrderElement elemToMove, PathProcessingLocation insertPoint)
        {
            // The target location must accept edits; editing is switched on or off for all
            // locations together.
            if (!GetProcLocationVmOfProcLocation(insertPoint).IsEditingEnabled)
            {
                return false;
            }

            // The element must have a valid-entry list that contains the target. For example, if
            // Dynamics1's valid entries are DynamicsSource and OutputDest, dropping it on
            // MeterSource returns false here.
            if (!m_filteredObservableActiveElements.ContainsKey(elemToMove) ||
                !m_filteredObservableActiveElements[elemToMove].Contains(insertPoint))
            {
                return false;
            }

            return elemToMove != ProcessingOrderElement.None
                && insertPoint != PathProcessingLocation.None
                && m_observableActiveElements.Keys.Contains(elemToMove);
        }

        public bool CanReorderProcLocation(PathProcessingLocation elemToMove, PathProcessingLocation insertPoint)
        {
            // Both positions are looked up by location value in the available location view
            // models.
            var elemVmToReorder = GetProcLocationVmOfProcLocation(elemToMove);
            var insertionPointVm = GetProcLocationVmOfProcLocation(insertPoint);

            //can not reorder if either of the two positions is not editable
            if (!elemVmToReorder.IsEditingEnabled || !insertionPointVm.IsEditingEnabled)
            {
                return false;
            }

            // The element currently shown at the dragged location. After a reset this is None,
            // which has no key in the filtered dictionary, so an unassigned location cannot be
            // moved.
            var procElem = elemVmToReorder.AssignedProcessingElem;

            //can not reorder to the same position, if this is the case. Nothing happes
            if (elemToMove == insertPoint)
            {
                return false;
            }
            //can not reorder an position element to the insertion point if this element is not accepted there
            else if (!m_filteredObservableActiveElements.ContainsKey(procElem) ||
                    !m_filteredObservableActiveElements[procElem].Contains(insertPoint))
            {
                return false;
            }
                        
            return true;
        }

        public void AssignProcElementToLocation(ProcessingOrderElement srcElem, PathProcessingLocation destElem)
        {
            if (srcElem == ProcessingOrderElement.Dynamics1 || srcElem == ProcessingOrderElement.Dynamics2)
            {
                // Only a request is made to the control. The location labels change only when the
                // control raises ValueChanged, and elements other than the two dynamics elements
                // are ignored.
                m_observableActiveElements[srcElem].RequestSetValue(destElem);
            }
        }

        /// <summary>
        /// For each element, labels the location view model matching its current value. If both
        /// elements report the same location, the label shows the one processed last.
        /// </summary>
        private void UpdateAssignedLocations()
        {
            foreach (var item in m_observableActiveElements.Keys)
            {
                var vmLoc = m_observableActiveElements[item].Value;
                var procLoc = GetProcLocationVmOfProcLocation(vmLoc);
                if (procLoc != null)
                {
                    procLoc.AssignedProcessingElem = item;
                    procLoc.AssignedProcessingElemName = item.DisplayName();
                }                
            }
        }

        /// <summary>
        /// A single flag for all locations: editing stays on while at least one control reports
        /// valid input, and goes off only when every control's input is invalid.
        /// </summary>
        private void UpdateEditingEnabled()
        {
            //editing is enabled if the input of any element is valid
            var anyInputValid = m_observableActiveElements.Keys.Select(x => m_observableActiveElements[x].InputValid).ToList().Any(x => x == InputValidity.Valid);
            foreach (var item in m_availableProcLoactions)
            {
                item.IsEditingEnabled = anyInputValid;

            }
        }

        /// <summary>
        /// Same rule as editing: output is enabled for every location while any control reports
        /// valid output.
        /// </summary>
        private void UpdateOutputEnabled()
        {
            bool anyOutputValid = m_observableActiveElements.Keys.Select(x =>
                m_observableActiveElements[x].OutputValid).ToList().Any(x => x == OutputValidity.Valid);
            foreach (var item in m_availableProcLoactions)
            {
                item.IsOutputEnabled = anyOutputValid;
            }
        }

        /// <summary>
        /// Replaces both dictionary entries with the collections the controls currently expose as
        /// valid entries.
        /// </summary>
        private void UpdateFilteredElements()
        {
            m_filteredObservableActiveElements[ProcessingOrderElement.Dynamics1] = m_observableActiveElements[ProcessingOrderElement.Dynamics1].ValidEnumEntries;
            m_filteredObservableActiveElements[ProcessingOrderElement.Dynamics2] = m_observableActiveElements[ProcessingOrderElement.Dynamics2].ValidEnumEntries;            
        }

        #region EventHandling

        /// <summary>
        /// A value change can move an element away from its old location, so all labels are cleared
        /// and then rebuilt from the current control values.
        /// </summary>
        private void ObservableData_ValueChanged(object sender, EventArgs e)
        {
            ResetAssignedElements();
            UpdateAssignedLocations();
        }

        /// <summary>
        /// Output validity changes are mapped to the locations' output enabled state.
        /// </summary>
        private void ObservableData_VisibilityChanged(object sender, EventArgs e)
        {
            UpdateOutputEnabled();
        }

        /// <summary>
        /// Input validity changes are mapped to the locations' editing enabled state.
        /// </summary>
        private void ObservableData_EnabledChanged(object sender, EventArgs e)
        {
            UpdateEditingEnabled();
        }

        /// <summary>
        /// Refreshes the lists that the Can methods check targets against.
        /// </summary>
        private void ObservableData_ValidEntriesChanged(object sender, EventArgs e)
        {
            UpdateFilteredElements();
        }

    #endregion

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Builds the process order and both location controls under the "ProcElements." prefix
            // with their own keys, then loads the remaining children using the unextended scope.
            Extensions.BuildAssignerControls(assignerScope.Extend("ProcElements."), 
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { ProcessOrder, "ProcessOrder" },
                    { m_observableActiveElements[ProcessingOrderElement.Dynamics1], "Dynamics1Location" },
                    { m_observableActiveElements[ProcessingOrderElement.Dynamics2], "Dynamics2Location" },
                });
            LoadAllScopedChildren(assignerScope);
        }

        #endregion

    }

}
