/*
 * Offers numbered preset buttons that drive two integer assigner controls. A short press requests
 * the button's number on the recall control, and a hold requests it on the store control.
 * LoadInScope builds both child controls in the given scope under their own names. Buttons are
 * enabled only while the recall control's input is valid, and this is checked again each time that
 * validity changes.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Ext;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.UIFramework.Assigner
{
    public class ReassignMatrixPresetsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields
        private IntAssignerControlViewModel presetStoreViewModel;
        private IntAssignerControlViewModel presetRecallViewModel;
        private ReadOnlyObservableCollection<IndexedButtonViewModel> presetButtons;
        #endregion

        public ReassignMatrixPresetsViewModel(int numButtons)
        {
            // Indices here are one-based: numButtons 4 gives ButtonIndex 1..4, used directly as
            // the preset number.
            PresetButtons = CreateCollection(numButtons, CreatePresetButton);
            AddChildren(PresetStoreViewModel = new IntAssignerControlViewModel(),
                        PresetRecallViewModel = new IntAssignerControlViewModel());
            // The handler is attached first and then called once, so buttons start out matching
            // the current recall validity before any change event fires.
            PresetRecallViewModel.InputValidityChanged += UpdateButtonsEnabled;
            UpdateButtonsEnabled(null, EventArgs.Empty);
        }

        /// <summary>
        /// Leaves PresetButtons and both child controls unset.
        /// </summary>
        public ReassignMatrixPresetsViewModel() { }

        private IntAssignerControlViewModel PresetStoreViewModel
        {
            get { return presetStoreViewModel; }
            set
            { 
                presetStoreViewModel = value;
            }
        }

        private IntAssignerControlViewModel PresetRecallViewModel
        {
            get { return presetRecallViewModel; }
            set
            { 
                presetRecallViewModel = value;
            }
        }

        public ReadOnlyObservableCollection<IndexedButtonViewModel> PresetButtons
        {
            get { return presetButtons; }
            private set
            { 
                presetButtons = value;
            }
        }

        private void UpdateButtonsEnabled(object sender, EventArgs e)
        {
            foreach (var button in PresetButtons)
            {
                // Enabling depends only on the recall control, so holds that store a preset are
                // gated by recall validity too.
                button.Enabled = PresetRecallViewModel.InputValid == InputValidity.Valid;
            }            
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            PresetRecallViewModel.BuildAssignerControl(assignerScope, "ReassignMatrixPresetRecall");
            PresetStoreViewModel.BuildAssignerControl(assignerScope, "ReassignMatrixPresetStore");
        }

        private void OnPresetButtonPressed(object sender, EventArgs e)
        {
            // Presses outside the recall control's MinVal..MaxVal are ignored; with MaxVal 3,
            // button 4 does nothing. The current value is requested again if pressed.
            if (sender is IndexedButtonViewModel button && button.ButtonIndex >= PresetRecallViewModel.MinVal && button.ButtonIndex <= PresetRecallViewModel.MaxVal)
            {
                PresetRecallViewModel.RequestSetValue(button.ButtonIndex);
            }
        }

        private void OnPresetButtonHeld(object sender, EventArgs e)
        {
            // A hold is checked against the store control's own range, which can differ from the
            // recall range.
            if (sender is IndexedButtonViewModel button && button.ButtonIndex >= PresetStoreViewModel.MinVal && button.ButtonIndex <= PresetStoreViewModel.MaxVal)
            {
                PresetStoreViewModel.RequestSetValue(button.ButtonIndex);
            }
        }

        private static ReadOnlyObservableCollection<T> CreateCollection<T>(int numButtons, Func<int, T> factory)
        {
            // Passes 1..numButtons to the factory; zero buttons gives an empty collection.
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(Enumerable.Range(1, numButtons).Select(factory)));
        }

        private IndexedButtonViewModel CreatePresetButton(int index)
        {
            return new IndexedButtonViewModel(index) { PressedEvent = OnPresetButtonPressed, HeldEvent = OnPresetButtonHeld };
        }
    }
}
