/*
 * Connects one device's components to the devices controller and decides when their requested
 * states go out. The constructor builds a state cache and a transmit manager that calls back into
 * this object through ITxManagerDelegate. It also builds helpers for contract negotiation,
 * component lookup, parameter state and synchronisation, passing earlier helpers into later ones.
 * Components push states through the OutlineOptions members, which either transmit at once or
 * buffer in the cache; TransmitArguments stamps the agreed contract onto the arguments and hands
 * them to the controller. Results come back through HandleInstruction, which records errors,
 * manages the contract agreement and routes received parameter states to the components.
 */
namespace PRIRORA.WelveZo.Device
{
    using global::WelveZo.Device;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Operations;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Device-side connection object. It serves as the OutlineOptions for its components, and as
    /// the delegate that tells the tx manager when and how to transmit. Requested states flow from
    /// components through this class to the DevicesController. Received results flow back in
    /// through HandleInstruction.
    /// </summary>
    public sealed class IxsaRio : ConMonDevice, OutlineOptions, ITracingContext, ITxManagerDelegate
    {
        internal IxsaRio(PriroraDeviceConstructionArguments args, DevicesController controller)
            : base(args)
        {
            // Asserted because TransmitArguments and the parameter state manager both rely on this
            // controller.
            PriroraAssert.Assert(controller != null, "controller != null");

            this.Controller = controller;
            this.Context = args.DeviceContext;
            this.txStateCache = new TxStateCache();
            // The transmit manager shares the same cache and gets this instance as its delegate,
            // so its ReadyToTransmit, TryValidate and TransmitArguments calls land in the explicit
            // ITxManagerDelegate members below.
            this.txManager = new TxManager(this.txStateCache, this);
            // The array initializer runs left to right, so each field is assigned before a later
            // helper takes it as an argument: the negotiator before the lookup, both before the
            // state manager, and the lookup and transmit manager before the synchroniser. The five
            // helpers in the array then get this device as their tracing context.
            foreach (DeviceHelper item in new DeviceHelper[] { this.txStateCache, this.commsContractNegotiator = new CommsContractNegotiator(args.SupportedDeviceContractVersions), this.componentLookup = new ComponentLookup(this, this.commsContractNegotiator), this.state = new ParameterStateManager(this.Controller, this.componentLookup, this.commsContractNegotiator), this.cachingValidator = new ComponentsSynchroniser(this.componentLookup, this.txManager) })
            {
                item.TracingContext = this;
            }
        }

        private readonly CommsContractNegotiator commsContractNegotiator;

        private readonly ComponentLookup componentLookup;

        private readonly ParameterStateManager state;

        private readonly TxStateCache txStateCache;

        private readonly TxManager txManager;

        private readonly ComponentsSynchroniser cachingValidator;

        private object contextField;

        /// <summary>
        /// Written only by HandleInstruction, so it holds the most recent of the four error results
        /// until another one replaces it.
        /// </summary>
        private PRIRORA.WelveZo.Implementation.Operations.Result lastMonitoringErrorField;

        private DevicesController Controller
        {
            get { return this.controllerField; }
            set { this.controllerField = value; }
        }

        private DevicesController controllerField;

        public object Context
        {
            get { return this.contextField; }
            private set { this.contextField = value; }
        }

        /// <summary>
        /// Going online validates the parameter state with false, and going offline invalidates it;
        /// either way the state is updated before the base handler runs.
        /// </summary>
        protected override void OnIsOnlineChanged()
        {
            if (this.IsOnline)
            {
                this.State.Validate(false);
            }
            else
            {
                this.State.Invalidate();
            }

            base.OnIsOnlineChanged();
        }

        /// <summary>
        /// An ambiguous online status invalidates the state just as going offline does; once the
        /// ambiguity clears, the state is validated only if the device is also online.
        /// </summary>
        protected override void OnIsOnlineAmbiguousChanged()
        {
            if (this.IsOnlineAmbiguous)
            {
                this.State.Invalidate();
            }
            else
            {
                this.ValidateStateIfOnline();
            }

            base.OnIsOnlineAmbiguousChanged();
        }

        /// <summary>
        ///   Whether or not parameter changes are allowed when the device is offline.
        /// </summary>
        public bool AllowsOfflineChanges
        {
            // Read from the shared DevicesBehaviourSpecifier instance, so every IxsaRio reports
            // the same value.
            get { return DevicesBehaviourSpecifier.Instance.AllowsOfflineChanges; }
        }

        public IValidatesState State
        {
            get { return this.state; }
        }

        public INegotiatesCommsContract CommsContractNegotiator
        {
            get { return this.commsContractNegotiator; }
        }

        public ILooksUpComponents ComponentLookup
        {
            get { return this.componentLookup; }
        }

        /// <summary>
        /// Exposes the transmit manager rather than the cache; the IBuffersTxComponentStates
        /// overrides below forward to it.
        /// </summary>
        public IBuffersTxComponentStates TxBuffer
        {
            get { return this.txManager; }
        }

        public ISynchronises Synchroniser
        {
            get { return this.cachingValidator; }
        }

        public PRIRORA.WelveZo.Implementation.Operations.Result LastMonitoringError
        {
            get { return this.lastMonitoringErrorField; }
            private set { this.lastMonitoringErrorField = value; }
        }

        /// <summary>
        /// Components reach the lookup first, and validation then runs if online, which covers a
        /// device that was already online before composition.
        /// </summary>
        public void Compose(Dictionary<ComponentId, IxsaRioComponent> deviceComponents)
        {
            PriroraAssert.Assert(deviceComponents != null);
            this.componentLookup.Compose(deviceComponents);
            this.ValidateStateIfOnline();
        }

        private void ValidateStateIfOnline()
        {
            if (this.IsOnline)
            {
                this.State.Validate(false);
            }
        }

        internal void HandleInstruction(Instruction request)
        {
            PriroraAssert.Assert(request != null);

            // Only get new comp states if the request was successful.
            Arguments arguments = request.OperationArguments;
            // Dispatches on the result carried by the instruction's arguments.
            switch (arguments.Result)
            {
                // Get and Set results end here without touching component states or the contract.
                case PRIRORA.WelveZo.Implementation.Operations.Result.Get:
                case PRIRORA.WelveZo.Implementation.Operations.Result.Set:
                    return;

                // These four errors are traced as warnings and stored in LastMonitoringError; any
                // parameter states they carry are ignored.
                case PRIRORA.WelveZo.Implementation.Operations.Result.BadChecksum:
                case PRIRORA.WelveZo.Implementation.Operations.Result.DataAssumedCorrupt:
                case PRIRORA.WelveZo.Implementation.Operations.Result.UnhandledResultCode:
                case PRIRORA.WelveZo.Implementation.Operations.Result.UndefinedParameter:
                    this.TraceMessage(TraceEventType.Warning, "Encountered error {0}.", arguments.Result);
                    this.LastMonitoringError = arguments.Result;
                    return;

                // The negotiator's agreement is cancelled and no states are processed.
                case PRIRORA.WelveZo.Implementation.Operations.Result.UnsupportedProtocolVersion:
                    this.commsContractNegotiator.CancelAgreement();
                    return;

                // Any other result must carry a contract the negotiator accepts; otherwise its
                // parameter states are dropped.
                default:
                    if (!this.commsContractNegotiator.AgreeContract(arguments.CommsContract))
                    {
                        return;
                    }

                    // Null means the result carried no states; the validation check below still
                    // runs.
                    ParameterStateCollection[] parameterStates = arguments.ParameterStates;
                    if (parameterStates != null)
                    {
                        this.ProcessReceivedParameterStates(parameterStates);
                    }

                    // A state that is still invalid after processing is revalidated, but only
                    // while online.
                    if (!this.State.IsValid)
                    {
                        this.ValidateStateIfOnline();
                    }
                    break;
            }
        }

        /// <summary>
        /// Buffering starts only when CheckForBulkStatus reports state, but StopBuffering always runs in
        /// finally. The buffer must therefore tolerate a stop without a matching start under this
        /// token. Exceptions are traced and rethrown, never swallowed.
        /// </summary>
        private void ProcessReceivedParameterStates(ParameterStateCollection[] parameterStates)
        {
            PriroraAssert.Assert(parameterStates != null);

            // The same flag decides whether buffering starts and is passed unchanged to the
            // lookup.
            bool haveState = this.state.CheckForBulkStatus(parameterStates);
            if (haveState)
            {
                // The state manager is the buffering token, so the stop call in finally uses the
                // same token as this start.
                this.TxBuffer.StartBuffering(this.state);
            }

            try
            {
                this.componentLookup.ProcessReceivedParameterStates(parameterStates, haveState);
            }
            catch (Exception e)
            {
                this.TraceMessage(TraceEventType.Error, "Exception processing received component states: {0}.", e);
                throw;
            }
            finally
            {
                this.TxBuffer.StopBuffering(this.state);
            }
        }

        /// <summary>
        /// Returns the device name.
        /// </summary>
        public override string ToString()
        {
            // The name is wrapped in brackets, so a device named Amp prints as [Amp].
            return string.Format("[{0}]", this.Name);
        }

        bool OutlineOptions.SetState(IxsaRioComponent ixsaRioComponent, object state)
        {
            PriroraAssert.Assert(ixsaRioComponent != null, "ixsaRioComponent != null");
            PriroraAssert.Assert(state != null, "state != null");
            // A bypassing component's state is sent at once as a single-component Set; any other
            // state goes to the cache shared with the transmit manager. The result is whatever the
            // chosen path reports.
            return ixsaRioComponent.ShouldBypassBuffering
                ? ((ITxManagerDelegate)this).TransmitArguments(new Arguments(PRIRORA.WelveZo.Implementation.Operations.Result.Set, ParameterStateExtensions.ToParameterStates(ixsaRioComponent, state)))
                : this.txStateCache.BufferState(ixsaRioComponent, state);
        }

        bool OutlineOptions.SetStates(IEnumerable<KeyValuePair<IxsaRioComponent, object>> statesByComponent)
        {
            PriroraAssert.Assert(statesByComponent != null);

            // Materialised once so both filters read the same snapshot and the source is
            // enumerated only once.
            var statesByComponentList = statesByComponent.ToList();
            // The result is true if either the immediate transmission or the buffering reports
            // success; an empty input returns false.
            var result = false;
            var statesByComponentWithoutState = statesByComponentList
                .Where(pair => pair.Key.ShouldBypassBuffering)
                .ToList();
            if (statesByComponentWithoutState.Count > 0)
            {
                // All bypassing components go out together in one Set, before the buffered ones
                // are handed to the cache.
                result |= ((ITxManagerDelegate)this).TransmitArguments(new Arguments(PRIRORA.WelveZo.Implementation.Operations.Result.Set, ParameterStateExtensions.ToParameterStateCollections(statesByComponentWithoutState, false)));
            }

            var statesByComponentWithState = statesByComponentList
                .Where(pair => !pair.Key.ShouldBypassBuffering)
                .ToList();
            if (statesByComponentWithState.Count > 0)
            {
                result |= this.txStateCache.BufferStates(statesByComponentWithState);
            }

            return result;
        }

        bool ITxManagerDelegate.ReadyToTransmit()
        {
            // Transmission needs an online, unambiguous device whose parameter state is valid.
            return this.IsOnline && !this.IsOnlineAmbiguous && this.State.IsValid;
        }

        void ITxManagerDelegate.TryValidate()
        {
            // Validates with true, unlike the online-change handlers, and does nothing while
            // offline.
            if (this.IsOnline)
            {
                this.state.Validate(true);
            }
        }

        bool ITxManagerDelegate.TransmitArguments(PRIRORA.WelveZo.Implementation.Operations.Arguments arguments)
        {
            PriroraAssert.Assert((object)arguments != null);

            // The level check avoids formatting the arguments when verbose tracing is off.
            if (this.ShouldTraceMessage(TraceEventType.Verbose))
            {
                this.TraceMessage(TraceEventType.Verbose, string.Format("TransmitArguments: {0}", arguments));
            }

            // Each missing dependency is traced as a warning and reported as false, and nothing
            // reaches the controller.
            INegotiatesCommsContract commsContractNegotiator = this.CommsContractNegotiator;
            if (commsContractNegotiator == null)
            {
                this.TraceMessage(TraceEventType.Warning, "TransmitArguments Failed: Can not transmit component states due to lack of comms contract negotiator.");
                return false;
            }

            PRIRORA.WelveZo.Implementation.CommsContract commsContract = commsContractNegotiator.Contract;
            if (commsContract == null)
            {
                this.TraceMessage(TraceEventType.Warning, "TransmitArguments Failed: Can not transmit component states due to lack of comms contract.");
                return false;
            }

            DevicesController controller = this.Controller;
            if (controller == null)
            {
                this.TraceMessage(TraceEventType.Warning, "TransmitArguments Failed: Can not transmit component states due to lack of devices controller.");
                return false;
            }

            // The agreed contract is written into the caller's arguments before the controller
            // receives them under this device's name.
            arguments.CommsContract = commsContract;
            controller.SetParameterStates(this.Name, arguments);
            return true;
        }

        #region IBuffersTxComponentStates Members

        public override bool IsBuffering
        {
            // These three members forward to the transmit manager and report false if TxBuffer is
            // null.
            get { return this.TxBuffer?.IsBuffering ?? false; }
        }

        public override bool StartBuffering(object token)
        {
            return this.TxBuffer?.StartBuffering(token) ?? false;
        }

        public override bool StopBuffering(object token)
        {
            return this.TxBuffer?.StopBuffering(token) ?? false;
        }

        #endregion

        #region OutlineOptions Members

        /// <summary>
        /// These forward the device's IsOnline and IsOnlineAmbiguous. A
        /// component treats itself as online only when the first is true and the second is false.
        /// </summary>
        bool OutlineOptions.IsOnline
        {
            get { return this.IsOnline; }
        }

        bool OutlineOptions.IsOnlineAmbiguous
        {
            get { return this.IsOnlineAmbiguous; }
        }

        event EventHandler OutlineOptions.IsOnlineChanged
        {
            // Subscriptions pass straight through to the device's own IsOnlineChanged event; no
            // separate handler list is kept here.
            add { this.IsOnlineChanged += value; }
            remove { this.IsOnlineChanged -= value; }
        }

        #endregion

        #region ITracingContext Members

        TraceSource ITracingContext.TraceSource
        {
            // Helpers tracing through this context use the device's trace source, name and online
            // flag.
            get { return this.TraceSource; }
        }

        string ITracingContext.Name
        {
            get { return this.Name; }
        }

        bool ITracingContext.IsOnline
        {
            get { return this.IsOnline; }
        }

        #endregion
    }
}
