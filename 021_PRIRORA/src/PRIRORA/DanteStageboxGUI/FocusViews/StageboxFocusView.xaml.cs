/*
 * Drives channel navigation in a tab control that shows a stagebox's inputs, outputs or AES
 * channels. Arrow buttons, clicks on a channel and Left/Right keys produce a target index in the
 * shown tab's ListBox. A target past either end instead steps the network overview's stagebox list
 * and sets a flag that the next layout pass uses to select the new stagebox's first or last
 * channel. Selecting a channel scrolls it into view and switches off its lit clip LEDs. The view
 * also mirrors the bound device's channel-switch LED and disables itself while the virtual
 * keyboard is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PRIRORA.DanteStageboxGUI.FocusViews;
using PRIRORA.DanteStageboxGUI.FocusViews.FocusInputChannel;
using PRIRORA.DanteStageboxGUI.FocusViews.FocusOutputChannel;
using PRIRORA.DanteStageboxGUI.NetworkViews;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
	public partial class StageBoxFocusView
    {

        /// <summary>
        /// Backing fields for the private properties below: _move for WithinStageboxBoundary,
        /// _switchChannel for NewChannelIndex, _scrollDelta for ScrollerDelta, and
        /// _selectLeft/_selectRight for the pending first/last-channel requests.
        /// </summary>
        private bool _move;
        private int _switchChannel;
        private int _scrollDelta;
        private bool _selectLeft;
        private bool _selectRight;

        public StageBoxFocusView()
		{
			InitializeComponent();
            NewChannelIndex = 0;
            // The keyboard window is a shared instance, so the view listens to its visibility in
            // order to turn itself off while the keyboard is on screen.
            KeyboardWindow.Instance.IsVisibleChanged += DisableInteractivity;
		}

        /// <summary>
        /// Read-only dependency property: outside code can bind to ChannelSwitchesEnabled, but only
        /// this class sets it through the key, and it stays false until a device with channel
        /// switches is attached.
        /// </summary>
        public static readonly DependencyPropertyKey ChannelSwitchesEnabledPropertyKey 
            = DependencyProperty.RegisterReadOnly
            (
                "ChannelSwitchesEnabled", 
                typeof(bool), 
                typeof(StageBoxFocusView), 
                new PropertyMetadata(false)
            );

        /// <summary>
        /// Sets IsEnabled to the opposite of the keyboard's visibility, so the view and all its
        /// children ignore input while the keyboard is shown.
        /// </summary>
        private void DisableInteractivity(object sender, DependencyPropertyChangedEventArgs e) 
            => IsEnabled = !KeyboardWindow.Instance.IsVisible;

        public bool ChannelSwitchesEnabled
        {
            get => (bool) GetValue(ChannelSwitchesEnabledPropertyKey.DependencyProperty);
            private set => SetValue(ChannelSwitchesEnabledPropertyKey, value);
        }
    
        private void FocusView_OnClick(object sender, RoutedEventArgs e)
        {
            // Only clicks from PriroraButton take part in navigation; any other source is
            // ignored.
            if (!(e.OriginalSource is PriroraButton button)) return;

            // Arrow buttons give -1 or +1 by their names; any other button gives 0, which means
            // the click selects a channel directly.
            ScrollerDelta = GetScrollDelta(button);

            // Nothing happens when neither an inputs nor an outputs view is found in the selected
            // tab and the button is not an arrow.
            if (InputFocusView == null && OutputFocusView == null && ScrollerDelta == 0) return;
            // The clicked index is stored even for arrow buttons, but MoveToChannel replaces it
            // with the selected index plus the delta whenever the delta is non-zero.
            NewChannelIndex = GetClickedChannelIndex(button);
            MoveToChannel();
        }

        private void SelectorFocusView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IList added = e.AddedItems;
            // A change that only removes items leaves the focused context as it is.
            if (added.Count == 0) return;
            object selectedChannel = added[0];
            // Only channel or channel-pair view models become the focused context; any other
            // selected item clears it.
            if (selectedChannel is IChannelVm || selectedChannel is IChannelPairVm)
            {
                FocusedDataContext = selectedChannel;
            }
            else
            {
                FocusedDataContext = null;
            }  
        }

        private void StageBoxFocusView_OnLayoutUpdated(object sender, EventArgs e)
        {
            // Acts on the flags set by CheckStageboxBoundary: once the newly chosen stagebox's
            // channel list is laid out, its last or first channel is selected, and the flag is
            // cleared even when the list is still empty, so the request is not retried.
            if (SelectRightMostChannel)
            {
                ListBox listBox = GetChannelListBox();
                if (listBox != null && listBox.HasItems)
                {
                    SelectChannel(listBox.Items.Count - 1);
                    NewChannelIndex = listBox.Items.Count;
                }
                SelectRightMostChannel = false;
            }
            if (SelectLeftMostChannel)
            {
                ListBox listBox = GetChannelListBox();
                if (listBox != null && listBox.HasItems)
                {
                    SelectChannel(0);
                    NewChannelIndex = 0;
                }
                SelectLeftMostChannel = false;
            }
        }

        /// <summary>
        /// Left gives -1 and Right +1; any other key gives 0, so MoveToChannel reselects the stored
        /// NewChannelIndex instead of stepping.
        /// </summary>
        public void CursorNavigation(Key keyCode, TabControl tC)
        {
            ScrollerDelta = 0;
            if (keyCode == Key.Left)
            {
                ScrollerDelta = -1;
            }
            if (keyCode == Key.Right)
            {
                ScrollerDelta = 1;
            }
            MoveToChannel();
        }

        /// <summary>
        /// Uses the selected item of the current channel list as the focused context; when no
        /// scrolling view is shown it clears it, but a view without a ListBox leaves it unchanged.
        /// </summary>
        private void UpdateFocusedDataContext()
        {
            IHasScrollingContent scrollingContent = CurrentScrollingFocusView;
            if (scrollingContent != null)
            {
                ListBox listBox = scrollingContent.GetListBox;
                if (listBox != null)
                    FocusedDataContext = listBox.SelectedItem;
            }
            else
            {
                FocusedDataContext = null;
            }
        }

        private void MoveToChannel()
        {
            ListBox chLst = GetChannelListBox();
            if (chLst == null) return;
            if (ScrollerDelta != 0)
            {
                // Example: with index 2 selected and a delta of -1 the target becomes 1; from
                // index 0 it becomes -1, which CheckStageboxBoundary treats as leaving the
                // stagebox.
                NewChannelIndex = chLst.SelectedIndex + ScrollerDelta;
            }
            CheckStageboxBoundary(NewChannelIndex);
            // Out-of-range targets are not selected here: the boundary check has already moved to
            // another stagebox, and the layout handler completes the selection.
            if (WithinStageboxBoundary)
            {
                SelectChannel(NewChannelIndex);
            }
        }

        /// <summary>
        /// Decides whether the target index lies inside the current stagebox's channel list and,
        /// when it doesn't, moves the selection in the network overview's stagebox list to the
        /// previous or next stagebox.
        /// </summary>
        private void CheckStageboxBoundary(int newChannelIndex)
        {
            WithinStageboxBoundary = true;
            ListBox chLst = GetChannelListBox();
            // If the overview, its Grid content or its list can't be found, the method returns
            // with WithinStageboxBoundary still true, so the move counts as in range.
            if (!(DanteStageboxGUI.NetworkViews.StageBoxesOverView.GetInstance() is StageBoxesOverView overView)) return;
            if (!(overView.Content is Grid overViewGrid)) return;
            PriroraListBox xamlLst = GuiNavigation.FindChild<PriroraListBox>(overViewGrid, "");
            if (xamlLst == null) return;
            // Before the first channel, go to the previous stagebox and select its last channel.
            // Example: overview index 2 becomes 1 and SelectRightMostChannel is set; at overview
            // index 0 the new index -1 is clamped to 0 and the first channel is selected instead.
            if (newChannelIndex < 0)
            {
                WithinStageboxBoundary = false;
                int newSelctedIndex = xamlLst.SelectedIndex - 1;
                xamlLst.SelectedIndex = newSelctedIndex < 0 ? 0 : newSelctedIndex;
                xamlLst.SelectedItem = xamlLst.Items.GetItemAt(xamlLst.SelectedIndex);
                xamlLst.ScrollIntoView(xamlLst.SelectedItem);
                if (newSelctedIndex < 0)
                {
                    SelectLeftMostChannel = true;
                }
                else
                {
                    SelectRightMostChannel = true;
                }
            }
            // A negative index is also below the count, so at most one of the two branches runs.
            if (newChannelIndex < chLst.Items.Count) return;
            {
                // Past the last channel, go to the next stagebox and select its first channel.
                // Example: with 3 stageboxes and index 2 selected, the new index 3 is clamped to 2
                // and SelectRightMostChannel keeps the same stagebox on its last channel.
                WithinStageboxBoundary = false;
                int newSelctedIndex = xamlLst.SelectedIndex + 1;
                xamlLst.SelectedIndex = newSelctedIndex >= xamlLst.Items.Count ? xamlLst.Items.Count - 1 : newSelctedIndex;
                xamlLst.SelectedItem = xamlLst.Items.GetItemAt(xamlLst.SelectedIndex);
                xamlLst.ScrollIntoView(xamlLst.SelectedItem);
                if (newSelctedIndex >= xamlLst.Items.Count)
                {
                    SelectRightMostChannel = true;
                }
                else
                {
                    SelectLeftMostChannel = true;
                }
            }
        }

        /// <summary>
        /// Maps the left and right arrow buttons of the inputs, outputs and AES tabs to -1 and +1
        /// by their names; any other button yields 0.
        /// </summary>
        private int GetScrollDelta(PriroraButton button)
        {
            int scrollDelta = 0;
            if (button.Name.Equals("LeftViewFocusInputs") ||
                button.Name.Equals("LeftViewFocusOutputs") ||
                button.Name.Equals("LeftViewFocusAes"))
            {
                scrollDelta = -1;
            }
            if (button.Name.Equals("RightViewFocusInputs") ||
                button.Name.Equals("RightViewFocusOutputs") ||
                button.Name.Equals("RightViewFocusAes"))
            {
                scrollDelta = 1;
            }
            return scrollDelta;
        }

        /// <summary>
        /// ChannelNumber is 1-based, so channel 5 maps to index 4; a button outside any input or
        /// output channel view, or with some other DataContext, yields index 0.
        /// </summary>
        private int GetClickedChannelIndex(PriroraButton button)
        {
            int newChannelIndex = 0;
            if (GuiNavigation.FindParent<FocusInputChannelView>(button) is FocusInputChannelView inputChannelView)
            {

                if (inputChannelView.DataContext is IInputChannelVm inputChannel)
                {
                    newChannelIndex = inputChannel.ChannelNumber - 1;
                }
            }
            else if (GuiNavigation.FindParent<FocusOutputChannelView>(button) is FocusOutputChannelView outputChannelView)
            {
                if (outputChannelView.DataContext is IOutputChannelVm outputChannel)
                {
                    newChannelIndex = outputChannel.ChannelNumber - 1;
                }
            }
            return newChannelIndex;
        }

        /// <summary>
        /// Null when no scrolling focus view is found in the selected tab.
        /// </summary>
        private ListBox GetChannelListBox()
        {
            IHasScrollingContent scrollingContent =  CurrentScrollingFocusView;
            return scrollingContent?.GetListBox;
        }

        private void SelectChannel(int newChannelIndex)
        {
            ListBox listBox = GetChannelListBox();
            // Expects a non-null list box, which callers check before calling, and an index that
            // lies within Items, since GetItemAt receives it unchanged.
            if (listBox.HasItems)
            {
                listBox.SelectedItem = listBox.Items.GetItemAt(newChannelIndex);
                listBox.ScrollIntoView(listBox.SelectedItem);
                // Selecting a channel switches off any clip LEDs still lit for it.
                ResetClipFlags(listBox.SelectedItem);
            }
        }

        private static void ResetClipFlags(object selectedObject)
        {
            LedSwitchAssignerControlViewModel[] clipFlags = GetClipFlags(selectedObject);
            for (int i = 0; i < clipFlags.Length; i++)
            {
                // Missing flags are skipped, and only lit ones are sent off, so flags that are
                // already off get no message.
                if (clipFlags[i] == null) continue;
                if (clipFlags[i].BoolLedState)
                {
                    clipFlags[i].SendOff();
                }
            }
        }

        /// <summary>
        /// Collects up to three flags, depending on the interfaces the item implements: the
        /// signal-level clip flag and the compensated and uncompensated signal clip flags; an item
        /// with none gives an empty array.
        /// </summary>
        private static LedSwitchAssignerControlViewModel[] GetClipFlags(object selectedObject)
        {
            List<LedSwitchAssignerControlViewModel> clipFlags = new List<LedSwitchAssignerControlViewModel>();            
            if (selectedObject is IHasSignalLevel hasSigLvl)
            {
                clipFlags.Add(hasSigLvl.SignalLevelClipFlag);
            }
            if (selectedObject is IHasCompensationSignalClipFlags hasCompClipFlags)
            {
                clipFlags.Add(hasCompClipFlags.CompensatedSignalClipFlag);
                clipFlags.Add(hasCompClipFlags.UncompensatedSignalClipFlag);
            }
            return clipFlags.ToArray();
        }

        private IHasScrollingContent CurrentScrollingFocusView
        {
            get
            {
                // Prefers the inputs view, then outputs, then AES; the result is null if none is
                // found or the found view isn't an IHasScrollingContent.
                object o = InputFocusView ?? (object) OutputFocusView ?? AesFocusView;
                return o as IHasScrollingContent;
            }
        }

        /// <summary>
        /// Each of the three searches only the selected tab's content and returns null when that
        /// content isn't a FrameworkElement.
        /// </summary>
        private StageBoxFocusInputsView InputFocusView 
            => ChannelTabControl.SelectedContent is 
                FrameworkElement dataInputTabContent ? 
                GuiNavigation.FindChild<StageBoxFocusInputsView>(dataInputTabContent) : null;

        private StageBoxFocusOutputsView OutputFocusView 
            => ChannelTabControl.SelectedContent is 
                FrameworkElement dataOutputTabContent ? 
                GuiNavigation.FindChild<StageBoxFocusOutputsView>(dataOutputTabContent) : null;

        private StageBoxFocusAesView AesFocusView 
            => ChannelTabControl.SelectedContent is 
                FrameworkElement dataAesTabContent ? 
                GuiNavigation.FindChild<StageBoxFocusAesView>(dataAesTabContent) : null;
        
        private bool WithinStageboxBoundary
        {
            get => _move;
            set => _move = value;
        }

        private int NewChannelIndex
        {
            get => _switchChannel;
            set => _switchChannel = value;
        }

        private int ScrollerDelta
        {
            get => _scrollDelta;
            set => _scrollDelta = value;
        }

        private bool SelectLeftMostChannel 
        {
            get => _selectLeft;
            set => _selectLeft = value;
        }

        private bool SelectRightMostChannel
        {
            get => _selectRight;
            set => _selectRight = value;
        }

        /// <summary>
        /// The device currently bound as DataContext, kept so its channel-switch handler can be
        /// unsubscribed when the context changes.
        /// </summary>
        private DanteDeviceViewModel _danteDevice;

        private void AttachDevice()
        {
            // Unsubscribing from the previous device first keeps the old device's LED changes from
            // updating this view.
            if (_danteDevice != null)
            {
                DetachDevice();
            }

            _danteDevice = DataContext as DanteDeviceViewModel;

            LedAssignerControlViewModel ledSwitchAssigner = (_danteDevice as IHasChannelSwitches)?.ChannelSwitchesEnabled;
            // False when the new context isn't a DanteDeviceViewModel with channel switches;
            // otherwise the property copies the LED state now and follows later changes through
            // the handler.
            ChannelSwitchesEnabled = ledSwitchAssigner != null && ledSwitchAssigner.BoolLedState;
            if (ledSwitchAssigner!= null) ledSwitchAssigner.BoolStateChanged += ChannelSwitches_OnStateChanged;
        }

        private void DetachDevice()
        {
            LedAssignerControlViewModel ledAssigner = (_danteDevice as IHasChannelSwitches)?.ChannelSwitchesEnabled;
            ChannelSwitchesEnabled = false;
            if (ledAssigner != null) ledAssigner.BoolStateChanged -= ChannelSwitches_OnStateChanged;
            _danteDevice = null;
        }

        private void ChannelSwitches_OnStateChanged(object sender, EventArgs eventArgs)
        {
            // Reads the state from the sender, so any LED assigner raising the event sets the
            // property; any other sender sets it to false.
            ChannelSwitchesEnabled = (sender as LedAssignerControlViewModel)?.BoolLedState ?? false;
        }

        private void StageBoxFocusView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Every DataContext change reattaches, including a change to null, which leaves
            // ChannelSwitchesEnabled false.
            AttachDevice();
        }
        
        private void TabItem_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TabItem tabItem)
            {
                // When the selected tab becomes hidden, selection moves to FallbackTabItem, and
                // the adorner layer, if one exists, is updated for the new layout.
                if (tabItem.IsSelected && !tabItem.IsVisible)
                {
                    FallbackTabItem.IsSelected = true;
                    AdornerLayer al = AdornerLayer.GetAdornerLayer(this);
                    if (al != null) al.Update();
                }
            }
        }
    }
}
