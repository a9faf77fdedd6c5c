/*
 * Main window that logs an informational trace event and shuts the whole application down when
 * closed; its refresh button calls BrowseInvoke on the shared ServiceDiscoveryManager instance.
 */
using System.Diagnostics;
using System.Windows;
using PRIRORA.TempestDante;

namespace NetworkIOUpdater
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            App.Trace.TraceEvent(TraceEventType.Information, 0, "MainWindow closed.");
            base.OnClosed(e);
            // Shutdown ends the application even if other windows stay open.
            Application.Current.Shutdown();
        }

        private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
        {
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }
    }
}
