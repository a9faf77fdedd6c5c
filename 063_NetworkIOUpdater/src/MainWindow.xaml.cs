/*
 * Code-behind for a WPF window: closing it writes an informational trace event and then ends the
 * application, and its refresh button calls BrowseInvoke on the shared ServiceDiscoveryManager
 * instance.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System;
using PRIRORA.TempestDante;

#endregion

namespace NetworkIOUpdater
{
    public partial class RegistryStream : Window
    {

        #region constructor

        public RegistryStream()
        {
            InitializeComponent();
        }

        #endregion
        #region OnClose

        protected override void OnClosed(EventArgs e)
        {
            PluginSerializer.Trace.TraceEvent(TraceEventType.Information, 0, "MainWindow closed.");
            base.OnClosed(e);
            // Ends the whole application after this window closes, even if other windows are still
            // open.
            Application.Current.Shutdown();
        }

        #endregion

        #region RefreshButton

        private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
        {
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }


        #endregion
    }
}
