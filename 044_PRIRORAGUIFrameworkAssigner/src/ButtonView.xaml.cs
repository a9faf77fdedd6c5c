namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;

    using PRIRORA.WpfCustomControls;

    /// <summary>
    /// Interaction logic for ButtonView.xaml.
    /// </summary>
    [StyleTypedProperty(
            Property = nameof(ButtonStyle),
            StyleTargetType = typeof(PriroraButton))]
    public class ButtonView : UserControl
    {
        /// <summary>
        /// The constructor is empty because all visuals come from the style and template applied to
        /// this control.
        /// </summary>
        public ButtonView()
        {
        }

        /// <summary>
        /// The default style is looked up once, when the property is registered, so a later change
        /// to the application resource for PriroraButton does not reach this default.
        /// </summary>
        public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register(
            nameof(ButtonStyle),
            typeof(Style),
            typeof(ButtonView),
            new UIPropertyMetadata(
                System.Windows.Application.Current.TryFindResource(typeof(PriroraButton))));

        public Style ButtonStyle
        {
            get
            {
                return (Style)GetValue(ButtonStyleProperty);
            }

            set
            {
                SetValue(ButtonStyleProperty, value);
            }
        }

        // Redefine property in order to register value changed callback
        public static readonly DependencyProperty CheckedProperty = PriroraButton.CheckedProperty.AddOwner(typeof(ButtonView), new UIPropertyMetadata(CheckedPropertyChanged));

        /// <summary>
        /// Empty on purpose; registering it only makes Checked an owned property of this view so it
        /// can be bound and styled here.
        /// </summary>
        private static void CheckedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        public bool Checked
        {
            get
            {
                return (bool)GetValue(CheckedProperty);
            }

            set
            {
                SetValue(CheckedProperty, value);
            }
        }
    }
}
