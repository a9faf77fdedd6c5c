/*
 * Code-behind for a scaled rotary encoder view that loads its markup in the constructor. It adds
 * one bindable property, NumSteps of type NumStepsOnScale. NumSteps defaults to
 * NumStepsOnScale.One when not set, and this code never reads it.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls.ScaledRotaryEncoder;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class RealScaledRotaryEncoderView 
    {
        public RealScaledRotaryEncoderView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty NumStepsProperty = DependencyProperty.Register(
            "NumSteps",
            typeof(NumStepsOnScale),
            typeof(RealScaledRotaryEncoderView),
            new PropertyMetadata(NumStepsOnScale.One));

        public NumStepsOnScale NumSteps
        {
            get { return (NumStepsOnScale) GetValue(NumStepsProperty); }
            set { SetValue(NumStepsProperty, value); }
        }
    }
}
