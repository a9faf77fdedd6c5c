/*
 * Runs the TempoButtonViewModel's ActualPrePressCommand from the button's preview mouse-down and
 * touch-down handlers. A left mouse press always triggers it, but a touch press does so only while
 * ProcessUtil.ShouldHandleTouchEvents is true. If DataContext is not a TempoButtonViewModel,
 * nothing runs.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class TempoButton
    {
        public TempoButton()
        {
            InitializeComponent();
        }

        private void TempoButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ExecutePrePress();
        }

        private void TempoButton_OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                ExecutePrePress();
            }
        }

        private void ExecutePrePress()
        {
            // The pattern test also binds vm, so a null or differently typed DataContext skips the
            // command. The command is executed with a null parameter.
            if (DataContext is TempoButtonViewModel vm)
            {
                vm.ActualPrePressCommand.Execute(null);
            }
        }
    }
}
