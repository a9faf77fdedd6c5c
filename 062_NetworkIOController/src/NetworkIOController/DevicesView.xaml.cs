using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace NetworkIOController
{
    /// <summary>
    /// This component takes a set of Ios and their network addresses,
    /// and displays this data in a table format.
    /// </summary>
    public partial class DevicesView : UserControl
    {
        /// <summary>
        /// A Dependency Property for the SortDevicesCommand
        /// </summary>
        public static readonly System.Windows.DependencyProperty SortDevicesCommandProperty =
            System.Windows.DependencyProperty.Register(nameof(SortDevicesCommand), typeof(ICommand),
                typeof(DevicesView));

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesView"/> class.
        /// </summary>
        public DevicesView() { this.InitializeComponent(); }

        /// <summary>
        /// Gets or sets the SortDevicesCommand
        /// </summary>
        public ICommand SortDevicesCommand {
            // The value is held in the dependency property, so bindings and styles can set it; the
            // setter only stores it, and nothing in this control invokes the command.
            get { return (ICommand)this.GetValue(SortDevicesCommandProperty); }
            // Setting null clears the stored command and no sort is triggered.
            set { this.SetValue(SortDevicesCommandProperty, value); }
        }
    }
}
