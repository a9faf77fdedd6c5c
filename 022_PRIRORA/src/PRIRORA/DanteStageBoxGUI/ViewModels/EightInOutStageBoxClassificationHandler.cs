namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using System;
    using System.Diagnostics;
    using NetworkTypes.IODevice;
    using TempestDante.IODevice.ViewModels;

    /// <summary>
    /// The 8 I/O stage box classification handler.
    /// </summary>
    [DeviceClassificationAttribute("8 I/O Dante Stage Box", false)]
    public class EightInOutStageBoxClassificationHandler : DanteDeviceClassificationsHandler
    {
        /// <summary>
        /// The build device view model.
        /// </summary>
        /// <returns>
        /// The <see cref="DanteDeviceViewModel"/>.
        /// </returns>
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            // Any exception during construction is traced and turned into a null return, so the
            // caller receives null rather than an exception. Callers must handle a null view
            // model.
            try
            {
                return new EightInOutStageBoxViewModel();
            }
            catch (Exception e)
            {
                // The exception object is passed whole as the format argument, so its type and
                // message appear in the trace.
                Trace.TraceEvent(TraceEventType.Error, 0, "Failed to create 8 IO stage box VM: {0}", e);
                return null;
            }
        }
    }
}
