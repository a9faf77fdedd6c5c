/*
 * A UserControl for a pan and width pair. It takes two RealAssignerControlViewModel instances, one
 * for pan and one for width, plus a Mute flag, all as dependency properties the markup can bind
 * to.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner {
    public partial class PanWidth : UserControl {
        public PanWidth() {
            this.InitializeComponent();
        }
        /// <summary>
        /// Both view model properties default to null, so the control starts with no data until a
        /// host binds them. Being separate properties, pan and width can come from different
        /// sources.
        /// </summary>
        public static readonly DependencyProperty PanDataViewModelProperty = DependencyProperty.Register(
            "PanDataViewModel", typeof(RealAssignerControlViewModel), typeof(PanWidth), new PropertyMetadata(default(RealAssignerControlViewModel)));

        public static readonly DependencyProperty WidthDataViewModelProperty = DependencyProperty.Register(
            "WidthDataViewModel", typeof(RealAssignerControlViewModel), typeof(PanWidth), new PropertyMetadata(default(RealAssignerControlViewModel)));

        public RealAssignerControlViewModel PanDataViewModel {
            get => (RealAssignerControlViewModel)GetValue(PanDataViewModelProperty);
            set => SetValue(PanDataViewModelProperty, value);
        }

        public RealAssignerControlViewModel WidthDataViewModel {
            get => (RealAssignerControlViewModel)GetValue(WidthDataViewModelProperty);
            set => SetValue(WidthDataViewModelProperty, value);
        }

        /// <summary>
        /// No metadata is given, so Mute defaults to false.
        /// </summary>
        public static readonly DependencyProperty MuteProperty = DependencyProperty.Register(
            "Mute", typeof(bool), typeof(PanWidth));

        public bool Mute {
            get => (bool)GetValue(MuteProperty);
            set => SetValue(MuteProperty, value);
        }
    }
}
