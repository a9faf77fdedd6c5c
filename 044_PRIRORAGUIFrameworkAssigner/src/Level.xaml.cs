/*
 * A UserControl for a level display, exposing four bool dependency properties for its markup and
 * its host to bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner {
    public partial class Level : UserControl {
        public Level() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so Mute takes the bool default of false.
        /// </summary>
        public static readonly DependencyProperty MuteProperty = DependencyProperty.Register(
            "Mute", typeof(bool), typeof(Level));

        /// <summary>
        /// ShowZeroValue defaults to true, so the zero value shows unless a host turns it off.
        /// BringZeroMarkerToFront and UseMainColour default to false and must be set explicitly.
        /// </summary>
        public static readonly DependencyProperty ShowZeroValueProperty = DependencyProperty.Register(
            "ShowZeroValue", typeof (bool), typeof (Level), new PropertyMetadata(true));

        public static readonly DependencyProperty BringZeroMarkerToFrontProperty = DependencyProperty.Register(
            "BringZeroMarkerToFront", typeof(bool), typeof(Level), new PropertyMetadata(false));

        public static readonly DependencyProperty UseMainColourProperty = DependencyProperty.Register(
            "UseMainColour", typeof (bool), typeof (Level), new PropertyMetadata(false));
        
        public bool Mute {
            get => (bool)GetValue(MuteProperty);
            set => SetValue(MuteProperty, value);
        }

        public bool ShowZeroValue {
            get => (bool) GetValue(ShowZeroValueProperty);
            set => SetValue(ShowZeroValueProperty, value);
        }

        public bool BringZeroMarkerToFront {
            get => (bool)GetValue(BringZeroMarkerToFrontProperty);
            set => SetValue(BringZeroMarkerToFrontProperty, value);
        }

        public bool UseMainColour {
            get => (bool)GetValue(UseMainColourProperty);
            set => SetValue(UseMainColourProperty, value);
        }
    }
}
