/*
 * Defines the SUBscribe command, which subscribes to one channel on a named device. Both arguments
 * are mandatory, and the handler stops early if either cannot be extracted. Otherwise it submits a
 * subscription request to the device channel subscriber. The immediate accept or reject is traced
 * at once, and the static callback traces the response that comes later.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Command to subscribe to a device's channel.
    /// </summary>
    internal class ConMonSubscribeCommand : ConMonCommand
    {
        public ConMonSubscribeCommand()
        {
        }


        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("SUBscribe",
                               "Subscribe to a channel on a device",
                               SubscribeToChannel,
                               new Argument[]
                               {
                                   CommonDiagnostics.MandatoryDeviceNameArg,
                                   MandatoryChannelTypeArg
                               });
            }
        }

        private void SubscribeToChannel(UserArgumentValues args)
        {
            var deviceName = ExtractMandatoryDeviceName(args);
            if (deviceName == null)
            {
                return;
            }

            // Returns quietly when no channel type is obtained, so a request is built only from a
            // device and a channel that were both read successfully.
            if (!ExtractChannelType(args,
                                    out var channelType))
            {
                return;
            }

            var deviceChannel = new SubscriptionRequest(channelType,
                                                             deviceName)
            {
                Callback = OnSubscribeResponse
            };
            // The boolean only tells whether the subscriber took the request. Any later result
            // arrives through OnSubscribeResponse.
            if (ConMonClient.DeviceChannelSubscriber.Subscribe(deviceChannel))
            {
                Trace.TraceEvent(TraceEventType.Information,
                                 0,
                                 "Request to subscribe to " + channelType + " channel of " + deviceName + " accepted.");
                return;
            }

            // A rejected subscribe is traced as a warning, whereas the unsubscribe command traces
            // the same case as an error.
            Trace.TraceEvent(TraceEventType.Warning,
                             0,
                             "Request to subscribe to " + channelType + " channel of " + deviceName + " rejected.");
        }

        public static void OnSubscribeResponse(SubscriptionRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information,
                             0,
                             "Response to request to subscribe to " + request.Channel + " of " +
                             request.DeviceName + ": " + request.ResultString);
        }
    }
}
