/*
 * Plot thumb that passes presses and releases on to assigner view models: a left mouse button or
 * touch going down sends touch-on, and going up sends touch-off. The targets are every entry in
 * ViewModelsForTouch followed by SingleViewModelForTouch. Both are read at the moment of each
 * event, so rebinding them between press and release can send the off message to different view
 * models than the on message. SelectViewModel and PrimaryViewModel are only stored as dependency
 * properties in this class.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.Utils;
    using PRIRORA.WpfCustomControls.PlotManipulation;

    public partial class PlotThumbView : PlotThumb
    {
        #region SelectViewModelProperty

        public static readonly DependencyProperty SelectViewModelProperty =
            DependencyProperty.Register(
                "SelectViewModel",
                typeof(LedSwitchAssignerControlViewModel),
                typeof(PlotThumbView),
                new PropertyMetadata(null));

        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get => (LedSwitchAssignerControlViewModel)GetValue(SelectViewModelProperty);
            set => SetValue(SelectViewModelProperty, value);
        }

        #endregion

        #region PrimaryViewModelProperty

        public static readonly DependencyProperty PrimaryViewModelProperty =
            DependencyProperty.Register(
                                        "PrimaryViewModel",
                                        typeof(AssignerControlViewModel),
                                        typeof(PlotThumbView),
                                        new PropertyMetadata(null));

        public AssignerControlViewModel PrimaryViewModel
        {
            get => (AssignerControlViewModel)GetValue(PrimaryViewModelProperty);
            set => SetValue(PrimaryViewModelProperty, value);
        }

        #endregion

        #region ViewModelsForTouchProperty

        public static readonly DependencyProperty ViewModelsForTouchProperty =
            DependencyProperty.Register(
                                        "ViewModelsForTouch",
                                        typeof(IReadOnlyCollection<AssignerControlViewModel>),
                                        typeof(PlotThumbView),
                                        new PropertyMetadata(null));

        public IReadOnlyCollection<AssignerControlViewModel> ViewModelsForTouch
        {
            get => (IReadOnlyCollection<AssignerControlViewModel>)GetValue(ViewModelsForTouchProperty);
            set => SetValue(ViewModelsForTouchProperty, value);
        }

        #endregion

        #region SingleViewModelForTouchProperty

        public static readonly DependencyProperty SingleViewModelForTouchProperty =
            DependencyProperty.Register(
                                        "SingleViewModelForTouch",
                                        typeof(AssignerControlViewModel),
                                        typeof(PlotThumbView),
                                        new PropertyMetadata(null));

        public AssignerControlViewModel SingleViewModelForTouch
        {
            get => (AssignerControlViewModel)GetValue(SingleViewModelForTouchProperty);
            set => SetValue(SingleViewModelForTouchProperty, value);
        }

        #endregion

        #region Constructor

        public PlotThumbView()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handling

        /// <summary>
        /// These handlers leave e.Handled unset, so each event goes on to normal handling after the
        /// view models are notified. WPF can promote an unhandled touch to mouse events, so one tap
        /// may reach both the touch and mouse handlers and send each message twice.
        /// </summary>
        private void PlotThumbView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SendTouch(true);
        }

        private void PlotThumbView_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SendTouch(false);
        }

        private void PlotThumbView_OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            SendTouch(true);
        }

        private void PlotThumbView_OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            SendTouch(false);
        }
        #endregion

        /// <summary>
        /// Builds the target list with the collection's entries first and the single view model
        /// last. A null for either source is skipped, and if both are null nothing is sent. A view
        /// model present in both sources receives the message twice.
        /// </summary>
        private void SendTouch(bool touchOn)
        {
            var viewModels = ViewModelsForTouch;
            var singleViewModel = SingleViewModelForTouch;

            // The entries are copied into a new list before any call, so the loop iterates that
            // copy rather than the bound collection.
            var targets = new List<AssignerControlViewModel>();
            if (viewModels != null)
            {
                targets.AddRange(viewModels);
            }
            if (singleViewModel != null)
            {
                targets.Add(singleViewModel);
            }

            foreach (var viewModel in targets)
            {
                if (touchOn)
                {
                    viewModel.SendTouchOn();
                }
                else
                {
                    viewModel.SendTouchOff();
                }
            }
        }

    }
}
