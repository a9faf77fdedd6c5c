/*
 * Defines a WPF user control with two dependency properties, a text string defaulting to empty and
 * a brush defaulting to black, so markup can bind or style them; plain CLR properties wrap their
 * GetValue and SetValue calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls.LicenceTexts
{
    public partial class LicenceItemControl : UserControl
    {
        public LicenceItemControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ItemControlTextProperty = DependencyProperty.Register(nameof(ItemControlText), typeof(string), typeof(LicenceItemControl), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty BulletListControlBrushProperty = DependencyProperty.Register(nameof(BulletListControlBrush), typeof(Brush), typeof(LicenceItemControl), new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// XAML and bindings set the dependency property directly rather than through this wrapper,
        /// so logic added to these accessors would be bypassed.
        /// </summary>
        public string ItemControlText
        {
            get { return (string)GetValue(ItemControlTextProperty); }
            set { SetValue(ItemControlTextProperty, value); }
        }

        public Brush BulletListControlBrush
        {
            get { return (Brush)GetValue(BulletListControlBrushProperty); }
            set { SetValue(BulletListControlBrushProperty, value); }
        }
    }
}
