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

        protected virtual void OnDataContextChanged()
        {
            if (AcvmDataContext != null)
            {
                // The handlers are never detached. A previous view model keeps updating this
                // button after it has been replaced, and setting the same one again adds the
                // handlers a second time.
                AcvmDataContext.MainColourChanged += (sender, args) =>
                {
                    // The checked background is rebuilt from the current colour whenever the
                    // colour changes. Until the first change it keeps whatever value it already
                    // had.
                    CheckedBackgroundBrush = LedColourToFillBrushConverter.ConvertToGradientFillBrush(AcvmDataContext.MainColour);
                };

                AcvmDataContext.BoolLedStateChanged += (sender, args) =>
                {
                    SetCheckState(AcvmDataContext.BoolLedState);
                };
            }
        }

        /// <summary>
        /// The press goes to the bound view model, and nothing happens when none is bound.
        /// </summary>
        protected override void SendPress()
        {
            AcvmDataContext?.SendPress();
        }
    }
}
