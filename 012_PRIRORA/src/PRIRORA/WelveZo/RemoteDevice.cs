/*
 * Represents one browsed device on the remote side: it owns the components placed into it by
 * Compose, sends their state changes through the shared PathInvoker and routes incoming monitoring
 * instructions back to them. Compose must run first, since it fills the component table and then
 * calls ValidateState, which starts a timer. When the timer fires and the state is still not
 * valid, a bulk status request goes out through PublishDirectory. A later instruction carrying the
 * BulkStatus parameter marks the state valid and clears the busy flag, so the next ValidateState
 * can schedule again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade.Browsing;
using WelveZo;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Operations;
using Timer = System.Timers.Timer;

namespace PRIRORA.WelveZo
{
    public sealed class RemoteDevice : ISetsComponentStates
    {
        /// <summary>
        /// Both constants go to PathInvoker.AttachNode, and its result becomes the timer interval
        /// in milliseconds before the bulk status check.
        /// </summary>
        private const int SuppressStatusRequestsPeriodMilliseconds = 1500;
        private const int SuppressStatusRequestsOffsetMilliseconds = 3000;

        private readonly Device browsingDevice;
        private readonly PathInvoker pathInvoker;
        /// <summary>
        /// Filled only by Compose and read by ProcessMonitoringInstruction and GetComponent;
        /// whether it is empty decides IsComposed.
        /// </summary>
        private readonly Dictionary<ComponentId, RemoteComponent> Components = new Dictionary<ComponentId, RemoteComponent>();

        /// <summary>
        /// Set when a bulk status request is scheduled and cleared only when a bulk status arrives,
        /// so until then every further ScheduleBulkStatusRequest returns at once; volatile so that
        /// reads see writes made on other threads.
        /// </summary>
        private volatile bool busy;

        /// <summary>
        /// Instantiate the remote device and associate it with the browsing device and a highlevel batch
        /// feeding <paramref name="pathInvoker"/>.
        /// </summary>
        /// <param name="browsingDevice">Holds the device data.</param>
        /// <param name="pathInvoker">Shared and thread-safe messenger.</param>
        internal RemoteDevice(Device browsingDevice, PathInvoker pathInvoker)
        {
            this.browsingDevice = browsingDevice;
            this.pathInvoker = pathInvoker;
        }

        public Device BrowsedDevice => browsingDevice;
        
        public TraceSource TraceSource { get; set; }

        public Client ConMonClient => pathInvoker.ToggleToolbox;

        #region ISetsComponentStates Implementation

        public bool IsComposed => !(Components.Count == 0);

        /// <summary>
        /// Wraps the component and its new state into Set arguments and returns whatever
        /// ReduceStore reports for this device's name; the cached validity is not touched here.
        /// </summary>
        bool ISetsComponentStates.SetComponentState(RemoteComponent remoteComponent, object state)
        {
            var arguments =
                new Arguments(Result.Set, ParameterStateExtensions.ToParameterStateCollections(remoteComponent, state));
            return pathInvoker.ReduceStore(browsingDevice.Name, arguments);
        }

        #endregion

        #region Cached State

        #region Implementation Details

        private bool stateIsValid;

        /// <summary>
        /// Keeps at most one request pending, and the handler below stops the timer after its first
        /// tick, so the timer acts as a one-shot delay.
        /// </summary>
        private void ScheduleBulkStatusRequest()
        {
            TraceEvent(TraceEventType.Information, "ScheduleBulkStatusRequest {0}.", this);

            if (busy)
            {
                TraceEvent(TraceEventType.Verbose, "ScheduleBulkStatusRequest {0}: request already pending.", this);
                return;
            }

            busy = true;

            var scheduledPeriodMilliseconds =
                PathInvoker.AttachNode(SuppressStatusRequestsPeriodMilliseconds, SuppressStatusRequestsOffsetMilliseconds);
            Timer timer = new Timer(scheduledPeriodMilliseconds);
            timer.Elapsed += OnBulkStatusTimerElapsed;
            timer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread; unhooking, stopping and disposing the timer first keeps it
        /// from firing again, since a System.Timers.Timer repeats by default.
        /// </summary>
        private void OnBulkStatusTimerElapsed(object src, System.Timers.ElapsedEventArgs e)
        {
            Timer timer = src as Timer;
            timer.Elapsed -= OnBulkStatusTimerElapsed;
            timer.Stop();
            timer.Dispose();
            SendBulkStatusRequestIfRequired();
        }

        /// <summary>
        /// The validity check happens after the delay, so a bulk status that arrived in the
        /// meantime makes this call do nothing.
        /// </summary>
        private void SendBulkStatusRequestIfRequired()
        {
            if (stateIsValid)
            {
                TraceEvent(TraceEventType.Information, "SendBulkStatusRequestIfRequired {0}: state already validated.", this);
                return;
            }

            TraceEvent(TraceEventType.Information, "SendBulkStatusRequestIfRequired {0}: sending bulk status request.", this);
            pathInvoker.PublishDirectory(browsingDevice.Name);
        }

        #endregion

        public bool StateIsValid
        {
            get { return stateIsValid; }
            private set { stateIsValid = value; }
        }

        /// <summary>
        /// Returns true only on a change from valid to invalid; it does not schedule a new request,
        /// which needs ValidateState.
        /// </summary>
        public bool InvalidateState()
        {
            if (!StateIsValid)
                return false;

            TraceEvent(TraceEventType.Information, "InvalidateState {0}.", this);
            StateIsValid = false;
            return true;
        }

        /// <summary>
        /// Returns true whenever the state was invalid, even when ScheduleBulkStatusRequest returns
        /// early because a request is already pending.
        /// </summary>
        public bool ValidateState()
        {
            TraceEvent(TraceEventType.Information, "ValidateState {0}.", this);

            if (StateIsValid)
            {
                TraceEvent(TraceEventType.Verbose, "ValidateState {0}: state already valid.", this);
                return false;
            }

            ScheduleBulkStatusRequest();
            return true;
        }

        #endregion

        /// <summary>
        /// Throws when components are already present; an empty dictionary leaves IsComposed false,
        /// so Compose may then be called again. Each component is attached to this device before
        /// the initial ValidateState call.
        /// </summary>
        public void Compose(Dictionary<ComponentId, RemoteComponent> remoteComponents)
        {
            if (IsComposed)
                throw new InvalidOperationException("Composition has already taken place.");

            foreach (var kv in remoteComponents)
            {
                Components[kv.Key] = kv.Value;
                kv.Value.AttachNode(this);
            }
            
            ValidateState(); // Reset state, bulk status required.
        }

        public override string ToString()
            => $"[{BrowsedDevice.Name}]";

        /// <summary>
        /// Handles both bulk and partial updates: a BulkStatus entry anywhere in the arguments
        /// marks the cache valid first, then each component state, in the order
        /// ToOrderedComponentStates gives, goes to its component, and states for unknown component
        /// IDs are skipped.
        /// </summary>
        internal void ProcessMonitoringInstruction(Instruction instruction)
        {
            var parameterStateCollections = instruction.OperationArguments.ParameterStates;

            if (parameterStateCollections.Any(psc =>
                psc.ParameterId.ParameterId == ParameterId.BulkStatus))
            {
                TraceEvent(TraceEventType.Information, "ProcessMonitoringInstruction {0}: received bulk status.", this);
                StateIsValid = true;
                busy = false;
            }

            foreach (var kv in parameterStateCollections.ToOrderedComponentStates())
            {
                RemoteComponent remoteComponent;
                if (Components.TryGetValue(kv.Key, out remoteComponent))
                    remoteComponent.ToggleToolbox(kv.Value);
            }
        }

        /// <summary>
        /// Returns null for IDs that Compose did not register.
        /// </summary>
        public RemoteComponent GetComponent(ComponentId componentId)
        {
            RemoteComponent remoteComponent;
            return !Components.TryGetValue(componentId, out remoteComponent) ? null : remoteComponent;
        }

        /// <summary>
        /// Does nothing when no TraceSource is set; every event uses ID 0.
        /// </summary>
        private void TraceEvent(TraceEventType traceEventType, string messageFormat, params object[] messageArgs)
        {
            TraceSource?.TraceEvent(traceEventType, 0, messageFormat, messageArgs);
        }
    }
}
