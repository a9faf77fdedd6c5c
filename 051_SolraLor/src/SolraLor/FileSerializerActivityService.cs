using System.ComponentModel.Composition;

namespace SolraLor
{
  /// <summary>
  /// Exported MEF driver configuration service class.
  /// </summary>
  [Export]
  internal sealed class FileSerializerActivityService
  {
    #region MEF Exported Properties

    /// <summary>
    /// Sets/gets the driver host domain configuration provider implementation.
    /// </summary>
    [Import]
    public QueueProviderActivityService HostDomainsProvider { get; private set; }

    /// <summary>
    /// Sets/gets the driver sub-host domain configuration provider implementation.
    /// </summary>
    [Import]
    public DockingPaneOptionsActivityService SubHostDomainsProvider { get; private set; }

    /// <summary>
    /// Sets/gets the driver slot domain configuration provider implementation.
    /// </summary>
    [Import]
    public PaneInvokerActivityService SlotDomainsProvider { get; private set; }

    /// <summary>
    /// Sets/gets the driver IO domain configuration provider implementation.
    /// </summary>
    [Import]
    public StoreSettingsActivityService IoDomainsProvider { get; private set; }

    /// <summary>
    /// Sets/gets the driver component domain configuration provider implementation.
    /// </summary>
    [Import]
    public ViewConverterActivityService ComponentDomainsProvider { get; private set; }

    #endregion
  }
}
