using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using Action = PRIRORA.NetworkTypes.IODevice.Conflict.Action;
using Status = PRIRORA.NetworkTypes.IODevice.Conflict.Status;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Provides set of actions to be taken in event of device conflict at a particular hosting index.
    /// It is a 'one-shot' assigner function: taking a value makes a request of the device host to take
    /// the requested action. Conflict is only possible for hardware where multi-driver machinery is present.
    /// </summary>
    public sealed class ResolveDeviceConflictAssignerFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("ResolveDeviceConflictAssignerFunction", SourceLevels.Information);

        private readonly IHostsDevices devicesHost;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="regularity">
        /// A subset of functions that form device management functionality.
        /// </param>
        /// <param name="regular">The index of this device management assigner function into 
        /// the device machinery present at given device's index. 
        /// Should be FunctionId.AllRegularsUndefined, since only one such function is desired to exist for every device host.
        /// </param>
        /// <param name="index">Physical handle to hosting device. Indexes host's device collection. 
        /// Should be FunctionId.AllIndicesUndefined, since only one such function is desired to exist for every device host.
        /// </param>
        /// <param name="devicesHost">The hosting object from which index was discovered.</param>
        public ResolveDeviceConflictAssignerFunction(
            AssignerRegularity regularity, int regular, int index, IHostsDevices devicesHost)
            : base(
            "ResolveDeviceConflict", regularity, regular, index, DisplayAs.SwitchMixed, null, InputValidity.Valid,
            OutputValidity.Valid)
        {
            this.devicesHost = devicesHost;
        }

        protected override void Input(ValueEventArgs valueEventArgs)
        {
            var args = valueEventArgs as DeviceConflictValueEventArgs;
            if (args == null)
            {
                // Any other value type throws instead of being ignored.
                throw new ArgumentException("Unexpected event args type", "valueEventArgs");
            }

            RequestResolution(args.Index, args.Action);
        }

        private void RequestResolution(int hostingIndex, Action action)
        {
            // One resolver is created per request and disposed once the result has been reported.
            using (var resolver = new ConflictResolver(devicesHost, hostingIndex))
            {
                trace.TraceEvent(
                    TraceEventType.Information, resolver.InstanceId,
                    "Requested \"{0}\" at {1}", action.DisplayString(), devicesHost);
                // Its instance id tags every trace line of the request so they can be matched up.
                Status result = resolver.ResolveConflict(action);
                ReportResult(action, result, resolver.InstanceId);
            }
        }

        private void ReportResult(Action action, Status result, int id)
        {
            switch (result)
            {
                //The Message has the status set to one of:
                //- NoConflictRecorded
                //- Resolved
                //- NotResolved

                case NetworkTypes.IODevice.Conflict.Status.NoConflictRecorded:
                    trace.TraceEvent(TraceEventType.Information, id,
                        "Requested action \"{0}\" at {1}, but there was no device conflict to resolve", 
                        action.DisplayString(), devicesHost);
                    break;

                case NetworkTypes.IODevice.Conflict.Status.Resolved:
                    string message =
                        string.Format(
                            "Device conflict at {0} was resolved by action \"{1}\"", devicesHost, action.DisplayString());
                    // A resolved conflict goes to the displays as a status message, and an
                    // unresolved one as a warning.
                    SendMessage(new StatusMsgEventArgs(message));
                    trace.TraceEvent(TraceEventType.Information, id, message);
                    break;

                case NetworkTypes.IODevice.Conflict.Status.NotResolved:
                    message =
                        string.Format(
                            "Device conflict at {0} was not resolved by action \"{1}\"", devicesHost, action.DisplayString());
                    SendMessage(new WarningMsgEventArgs(message));
                    trace.TraceEvent(TraceEventType.Warning, id, message);
                    break;

                default:
                    // Any status outside the three handled ones throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
