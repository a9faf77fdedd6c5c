using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Connects a viewmodel derived from <see cref="LedSwitchAssignerControlViewModel"/>, to a <see cref="BitmapButton"/>.
    /// </summary>
    public class LedSwitchAssignerControlVmConnector
    {
        /// <summary>
        /// Replaced through SetDataContext, which moves the event subscriptions with it; may be
        /// null.
        /// </summary>
        LedSwitchAssignerControlViewModel _ledSwitchAssignerControlViewModel;
        /// <summary>
        /// Fixed for the life of the connector.
        /// </summary>
        readonly BitmapButton _bitmapButton;

        public LedSwitchAssignerControlVmConnector(BitmapButton bmpButton)
        {
            _bitmapButton = bmpButton;
        }

        /// <summary>
        /// Use this to set the datacontext view model and wire up the changed events.
        /// </summary>
        /// <param name="dc"></param>
        public void SetDataContext(LedSwitchAssignerControlViewModel dc)
        {
            // Detaches from the previous model first so it cannot keep updating this button.
            if (_ledSwitchAssignerControlViewModel != null)
            {
                DetachEvents();
            }

            _ledSwitchAssignerControlViewModel = dc;

            if (_ledSwitchAssignerControlViewModel != null)
            {
                // Shows the model's current state now and sets up future updates.
                AttachEvents();
                OnLedStateChanged(this, EventArgs.Empty);
                OnOutputValidityChanged(this, EventArgs.Empty);
            }
            else
            {
                _bitmapButton.Checked = false;
                _bitmapButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sends a press and release event to the server
        /// </summary>
        public void SendPressAndRelease()
        {
            // Every send is skipped when there is no model or its input is not valid.
            if (_ledSwitchAssignerControlViewModel != null && _ledSwitchAssignerControlViewModel.InputValid == InputValidity.Valid)
            {
                // One SendPress call stands for a full press and release.
                _ledSwitchAssignerControlViewModel.SendPress();
            }
        }

        /// <summary>
        /// Send a press event to the server
        /// </summary>
        public void SendPress()
        {
            if (_ledSwitchAssignerControlViewModel != null && _ledSwitchAssignerControlViewModel.InputValid == InputValidity.Valid)
            {
                // A bare press is sent through SendPrePress.
                _ledSwitchAssignerControlViewModel.SendPrePress();
            }
        }

        /// <summary>
        /// Send a release event to the server
        /// </summary>
        public void SendRelease()
        {
            if (_ledSwitchAssignerControlViewModel != null && _ledSwitchAssignerControlViewModel.InputValid == InputValidity.Valid)
            {
                _ledSwitchAssignerControlViewModel.SendRelease();
            }
        }

        void OnOutputValidityChanged(object sender, EventArgs eventArgs)
        {
            // Called only while attached, so the model is non-null here.
            _bitmapButton.IsEnabled = _ledSwitchAssignerControlViewModel.OutputValid == OutputValidity.Valid;
        }

        void OnLedStateChanged(object sender, EventArgs eventArgs)
        {
            _bitmapButton.Checked = _ledSwitchAssignerControlViewModel.BoolLedState;
        }

        void AttachEvents()
        {
            _ledSwitchAssignerControlViewModel.BoolLedStateChanged += OnLedStateChanged;
            _ledSwitchAssignerControlViewModel.OutputValidityChanged += OnOutputValidityChanged;
        }

        void DetachEvents()
        {
            _ledSwitchAssignerControlViewModel.BoolLedStateChanged -= OnLedStateChanged;
            _ledSwitchAssignerControlViewModel.OutputValidityChanged -= OnOutputValidityChanged;
        }
    }
}
