/*
 * Code-behind for the stagebox focus setup view, adding a bindable CanModifyDevice flag as a
 * dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
	public partial class StageBoxFocusSetupView
	{

        public StageBoxFocusSetupView()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Registered with a default of true, so the view allows changes to the device until a
        /// binding or setter supplies false.
        /// </summary>
        public static readonly DependencyProperty CanModifyDeviceProperty = DependencyProperty.Register
            (
                "CanModifyDevice", 
                typeof(bool), 
                typeof(StageBoxFocusSetupView), 
                new PropertyMetadata(true)
            );

        public bool CanModifyDevice
        {
            get => (bool) GetValue(CanModifyDeviceProperty);
            set => SetValue(CanModifyDeviceProperty, value);
        }
	}
}
