namespace NetworkIOController
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// The deploy manager.
  /// </summary>
  public partial class DeploymentManager : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DeploymentManager"/> class.
    /// </summary>
    public DeploymentManager() { this.InitializeComponent(); }

    private void ExportLicenceButton_OnHoldReleased(object sender, RoutedEventArgs e)
    {
      // Only a ControllerSettingsViewModel data context triggers the export; any other or null context makes the
      // release do nothing.
      if (this.DataContext is ControllerSettingsViewModel context)
      {
        // Runs after the hold completes.
        context.ExportLicenceTexts();
      }
    }
  }
}
