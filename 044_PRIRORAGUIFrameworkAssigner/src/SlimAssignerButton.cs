/*
 * Drives a SlimButton from a LedSwitchAssignerControlViewModel assigned through AcvmDataContext.
 * Each assignment moves the colour and LED-state subscriptions to the new view model. It also
 * applies that view model's current colour as the checked background and its LED state as the
 * check state straight away, and later events from the view model repeat these updates. Presses
 * are forwarded to the view model's SendPress and do nothing while no view model is set.
 */
using System;
using System.Windows;
using PRIRORA.GUIUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public class SlimAssignerButton : SlimButton
    {
        public SlimAssignerButton()
        {
        }

        public static readonly DependencyProperty AcvmDataContextProperty = DependencyProperty.Register(
            "AcvmDataContext",
            typeof(LedSwitchAssignerControlViewModel),
            typeof(SlimAssignerButton),
            new UIPropertyMetadata(null, DataContextChanged));

        public LedSwitchAssignerControlViewModel AcvmDataContext
        {
            get { return (LedSwitchAssignerControlViewModel)GetValue(AcvmDataContextProperty); }
            set { SetValue(AcvmDataContextProperty, value); }
        }

        private static void DataContextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var o = dependencyObject as SlimAssignerButton;
            o?.OnDataContextChanged();
        }

        /// <summary>
        /// Remembers which view model the handlers are attached to. They can then be detached from
        /// it after AcvmDataContext has already moved to the new value.
        /// </summary>
        private LedSwitchAssignerControlViewModel _subscribedContext;

        protected virtual void OnDataContextChanged()
        {
            // On the first assignment there is nothing to detach. Assigning null only detaches,
            // and leaves the brush and check state as the previous view model set them.
            if (_subscribedContext != null)
            {
                _subscribedContext.MainColourChanged -= OnMainColourChanged;
                _subscribedContext.BoolLedStateChanged -= OnBoolLedStateChanged;
            }

            _subscribedContext = AcvmDataContext;

            if (AcvmDataContext != null)
            {
                // The handlers are detached from the previous view model when it is replaced.
                AcvmDataContext.MainColourChanged += OnMainColourChanged;
                AcvmDataContext.BoolLedStateChanged += OnBoolLedStateChanged;

                // The checked background is rebuilt from the current colour now and whenever
                // the colour changes.
                CheckedBackgroundBrush = LedColourToFillBrushConverter.ConvertToGradientFillBrush(AcvmDataContext.MainColour);
                SetCheckState(AcvmDataContext.BoolLedState);
            }
        }

        /// <summary>
        /// Reads the colour from AcvmDataContext rather than from the sender. Both are the same
        /// view model while the subscription is current, because the handler is removed whenever
        /// AcvmDataContext changes.
        /// </summary>
        private void OnMainColourChanged(object sender, EventArgs args)
        {
            CheckedBackgroundBrush = LedColourToFillBrushConverter.ConvertToGradientFillBrush(AcvmDataContext.MainColour);
        }

        private void OnBoolLedStateChanged(object sender, EventArgs args)
        {
            SetCheckState(AcvmDataContext.BoolLedState);
        }

        /// <summary>
        /// Forwards the press to the view model; with no view model assigned, the press is dropped.
        /// </summary>
        protected override void SendPress()
        {
            AcvmDataContext?.SendPress();
        }
    }
}
