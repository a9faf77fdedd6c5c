/*
 * Holds a style for a HoldButton and two on/off press options as plain dependency properties that
 * its content or template can bind to; the class has no logic of its own, and
 * LedSwitchHoldButtonView builds on it.
 */
using System.Windows;
using System.Windows.Controls;

using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for HoldButtonView.xaml.
    /// </summary>
    [StyleTypedProperty(
        Property = nameof(HoldButtonStyle),
        StyleTargetType = typeof(HoldButton))]
    public class HoldButtonView : ContentControl
    {
        public HoldButtonView()
        {
        }

        /// <summary>
        /// Null by default, so no HoldButton style is set here unless a caller or a style assigns
        /// one.
        /// </summary>
        public static readonly DependencyProperty HoldButtonStyleProperty =
            DependencyProperty.Register(
            nameof(HoldButtonStyle),
            typeof(Style),
            typeof(HoldButtonView),
            new UIPropertyMetadata(null));

        public Style HoldButtonStyle
        {
            get { return (Style)GetValue(HoldButtonStyleProperty); }
            set { SetValue(HoldButtonStyleProperty, value); }
        }

        /// <summary>
        /// Both press options default to false and have no change callback or coercion, so setting
        /// them triggers nothing inside this class.
        /// </summary>
        public static readonly DependencyProperty UsesShortPressForOffProperty =
            DependencyProperty.Register(
            nameof(UsesShortPressForOff),
            typeof(bool),
            typeof(HoldButtonView),
            new PropertyMetadata(false));

        public bool UsesShortPressForOff
        {
            get { return (bool)GetValue(UsesShortPressForOffProperty); }
            set { SetValue(UsesShortPressForOffProperty, value); }
        }

        public static readonly DependencyProperty AcceptShortPressProperty =
            DependencyProperty.Register(
            nameof(AcceptShortPress),
            typeof(bool),
            typeof(HoldButtonView),
            new PropertyMetadata(false));

        public bool AcceptShortPress
        {
            get { return (bool)GetValue(AcceptShortPressProperty); }
            set { SetValue(AcceptShortPressProperty, value); }
        }
    }
}
