/*
 * Shows one button per leg for picking the integer value held by the base control. The constructor
 * builds the buttons with zero-based indices. A press asks for that button's index as the new
 * value. Prepare enables only the buttons inside Min..Max, and only while output is valid. Display
 * checks the button that matches the current value.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.UIFramework.Assigner
{
    public class InputLegSelectionControlViewModel : RealAsIntAssignerControlViewModel
    {
        #region Fields
        private ReadOnlyObservableCollection<IndexedButtonViewModel> buttons;
        #endregion

        public InputLegSelectionControlViewModel(int numlegs)
        {
            Buttons = CreateCollection(numlegs, CreateButton);
        }

        public ReadOnlyObservableCollection<IndexedButtonViewModel> Buttons
        {
            get
            {
                return buttons;
            }
            private set
            {
                buttons = value;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            base.HandleDisplay(e);
            foreach (var button in Buttons)
            {
                // Only an enabled button can be checked, so a value outside Min..Max or an invalid
                // output leaves no button selected.
                button.Checked = button.Enabled && RealAsIntValue == button.ButtonIndex;
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            base.HandlePrepare(e);

            foreach (var button in Buttons)
            {
                button.Enabled = e.OutputValid == OutputValidity.Valid && button.ButtonIndex >= Min && button.ButtonIndex <= Max;
                // Clears any check when output goes invalid, so a disabled button never shows a
                // stale selection.
                if(e.OutputValid != OutputValidity.Valid) button.Checked = false;
            }
        }

        private void OnButtonPressed(object sender, EventArgs e)
        {
            // Pressing the button that is already selected sends nothing, and neither does an
            // index outside Min..Max.
            if (sender is IndexedButtonViewModel button && button.ButtonIndex >= Min && button.ButtonIndex <= Max && button.ButtonIndex != RealAsIntValue)
            {
                RequestSetValue(button.ButtonIndex);
            }
        }

        private static ReadOnlyObservableCollection<T> CreateCollection<T>(int numButtons, Func<int, T> factory)
        {
            // Enumerable.Range(1, n) passes 1..n to the factory. A count of zero gives an empty
            // collection, and a negative count throws ArgumentOutOfRangeException.
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(Enumerable.Range(1, numButtons).Select(factory)));
        }

        private IndexedButtonViewModel CreateButton(int index)
        {
            // Subtracting one makes indices zero-based: numlegs 3 gives factory inputs 1,2,3 and
            // ButtonIndex 0,1,2, which are compared against RealAsIntValue.
            return new IndexedButtonViewModel(index - 1) { PressedEvent = OnButtonPressed };
        }
    }
}
