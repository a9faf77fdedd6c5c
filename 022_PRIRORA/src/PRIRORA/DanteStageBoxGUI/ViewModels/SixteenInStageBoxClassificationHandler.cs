using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
  [DeviceClassification("16 In Dante Stage Box", false)]
  public class SixteenInStageBoxClassificationHandler : DanteDeviceClassificationsHandler
  {
    #region Overrides of DanteDeviceClassificationsHandler

    /// <summary>
    /// Creates the <see cref="DanteDeviceViewModel" />
    /// </summary>
    /// <returns>The created device view model. Null if the view model was not constructed</returns>
    protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
    {
      try
      {
        // Construction failures are traced and turned into null, so a stage box that cannot be
        // built does not stop classification with an exception.
        return new SixteenInStageBoxViewModel();
      }
      catch(Exception e)
      {
        Trace.TraceEvent(TraceEventType.Error, 0, "Failed to create 16 In stage box VM: {0}", e);
        return null;
      }
    }

    #endregion Overrides of DanteDeviceClassificationsHandler
  }
}
