/*
 * Prepares a ConMon client for status-channel traffic when SymbolStream.UncheckPackage is called.
 * Source-direction monitoring messages are always requested. A global status subscription is added
 * only when the environment configuration reports a heavyweight controller.
 */
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    internal sealed class WindowHelper : SymbolStream
    {
        public WindowHelper()
        {
        }

        static readonly SeverityTraceSource s_traceSource
            = new SeverityTraceSource("TempestDante.IODevice.Comms.StatusMessagingEnvironment", SourceLevels.Information);

        static void RequestMonitoringMessages(Client cmClient)
        {
            PriroraAssert.Assert(cmClient != null);

            // Asks the client for status-channel monitoring messages in the source direction.
            cmClient.MessagingConfiguration.RequestReceiveMonitoringMessages(
                new MonitoringMessageRequest(ChannelType.Status, ChannelDirection.Source, true));
        }

        static void SubscribeGlobally(Client cmClient)
        {
            PriroraAssert.Assert(cmClient != null);
            // A false return means the request was not submitted and is logged as an error. A
            // submitted request that later fails reaches the callback, which stays silent.
            if (!cmClient.GlobalSubscriber.GlobalSubscribe(
                    new GlobalSubscriptionRequest(ChannelType.Status)
                    {
                        Callback = request =>
                        {
                            if (request.WasSuccessful)
                            {
                                s_traceSource.TraceEvent(TraceEventType.Verbose, 0,
                                    "Successfully configured a global subscription to the Dante ConMon " +
                                    "status channel.");
                            }
                        }
                    }))
            {
                s_traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Failed to submit request to configure a global subscription to the Dante ConMon " +
                    "status channel.");
            }
        }

        /// <summary>
        /// The value is read on every access, so a change to the setting affects later calls.
        /// </summary>
        public bool ViewDeployment
        {
            get
            {
                return EnvironmentConfigurationSpecifier.Instance.HeavyweightController;
            }
        }

        /// <summary>
        /// Monitoring is requested before the optional global subscription.
        /// </summary>
        void SymbolStream.UncheckPackage(Client cmClient)
        {
            RequestMonitoringMessages(cmClient);

            if (ViewDeployment)
                SubscribeGlobally(cmClient);
        }
    }
}
