/*
 * Extends the rotary encoder view so that a left mouse press or a touch down on it also sends a
 * press to the view model held in SelectViewModel. The handlers are attached in the constructor to
 * the preview (tunnelling) events, so they run before the encoder's own bubbling handlers.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    public class SelectableRealRotaryEncoderView : RealRotaryEncoderView
    {
        public SelectableRealRotaryEncoderView()
        {
            PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            PreviewTouchDown += OnPreviewTouchDown;
        }

        #region Properties

        public static readonly DependencyProperty SelectViewModelProperty = DependencyProperty.Register(
            "SelectViewModel",
            typeof(LedSwitchAssignerControlViewModel),
            typeof(SelectableRealRotaryEncoderView),
            new PropertyMetadata(null));

        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return (LedSwitchAssignerControlViewModel)GetValue(SelectViewModelProperty); }
            set { SetValue(SelectViewModelProperty, value); }
        }

        #endregion

        /// <summary>
        /// Handled is left unset, so the press still reaches the encoder itself. When
        /// SelectViewModel is null, nothing is sent.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectViewModel?.SendPress();
        }


        private void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            SelectViewModel?.SendPress();
        }
    }
}
