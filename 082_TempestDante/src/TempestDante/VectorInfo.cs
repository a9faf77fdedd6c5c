/*
 * Connects this application to a Dante domain manager (DDM) and keeps the chosen domain applied,
 * using a single background state machine thread. The DDM address, user credentials and selected
 * domain are held in assigner functions and can be set either through them or through console
 * commands. Their change handlers, and the reconnect switch, queue an immutable snapshot of those
 * values as a request. The thread takes one request at a time and walks it through disconnect, set
 * manual DDM, initiate connection and set current domain. Each step is issued as an API request
 * whose callback queues a response; the thread polls that queue, advances on success and stops on
 * failure or after a 10 s timeout.
 */
namespace TempestDante
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using global::PRIRORA.AssignerLib;
    using global::PRIRORA.CmdInterp;
    using global::PRIRORA.DanteDotNet;
    using global::PRIRORA.DanteDotNet.Domains;
    using global::PRIRORA.GenericFunctionLib;
    using global::PRIRORA.NetworkTypes;
    using global::PRIRORA.Severity;
    using global::PRIRORA.UtilsLib;
    using DanteFacade;
    using DanteFacade.ConMon;
    using DanteFacade.Domains; // Provides access to many Dante enums and events

    /// <summary>
    /// All state is static and is shared between the caller's thread, the API callbacks and the
    /// state machine thread. Requests and responses move between them only through the two
    /// concurrent queues. The remaining fields are read and written without locks.
    /// </summary>
    internal static class VectorInfo
    {
        /// <summary>
        /// Longest time any single state may last before WaitOrTimeOut stops the pass, measured
        /// from the last SwitchToState.
        /// </summary>
        private const int StateTimeoutMs = 10000;
        /// <summary>
        /// Sleep between polls in every waiting state, so a 10000 ms timeout is reached after about
        /// ten polls.
        /// </summary>
        private const int PollIntervalMs = 1000;

        /// <summary>
        /// Caps the automatic DdmDisconnected retries. The counter goes back to zero on a
        /// successful connection, on a manual reconnection request and on a fresh-details begin
        /// reason.
        /// </summary>
        private const int MaximumReconnectionAttempts = 5;
        private static int reconnectionAttempts;
        /// <summary>
        /// True only when the last begun pass had a DDM address, a user name and a password, and a
        /// selected domain other than the ad hoc name. Only then does the Stopped state retry lost
        /// connections automatically.
        /// </summary>
        private static bool managedDomainRequested;

        /// <summary>
        /// The port that RequestSetManualDdm always sends with the DDM address; ddmPortFunction
        /// also publishes it as read-only text.
        /// </summary>
        private const int DdmPort = 8443;
        private static readonly AssignerRegularity RegularityVisibility = AssignerRegularityHelper.Min(AssignerRegularity.Application);
        private const string ddmPortName = "DanteDomains.DdmPort";
        private static readonly ReadonlyStringAssignerFunction ddmPortFunction = new ReadonlyStringAssignerFunction(ddmPortName, AssignerRegularity.Application, RegularityVisibility, 0, DdmPort.ToString());

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteDomains", SourceLevels.Information);

        /// <summary>
        /// Filled by RequestBeginStateMachine from any thread and drained only by the Stopped state
        /// of the state machine thread, one item per loop turn.
        /// </summary>
        private static readonly ConcurrentQueue<StateMachineData> stateMachineRequests = new ConcurrentQueue<StateMachineData>();
        /// <summary>
        /// Filled by the API request callbacks and drained by WaitForResponse and ClearResponses on
        /// the state machine thread.
        /// </summary>
        private static readonly ConcurrentQueue<StateMachineResponse> responses = new ConcurrentQueue<StateMachineResponse>();

        /// <summary>
        /// Read by DisableAssistant on the caller's thread while the state machine thread changes
        /// it.
        /// </summary>
        private static State currentState = State.Stopped;

        /// <summary>
        /// Environment.TickCount at the last SwitchToState; StateAge measures from it.
        /// </summary>
        private static int stateTimestamp;
        /// <summary>
        /// The snapshot being processed in the current pass. Stop sets it to null, which is why the
        /// Request methods read it with the null-conditional operator.
        /// </summary>
        private static StateMachineData currentStateMachineData;

        private const string ddmNameOrIpAddress = "DanteDomains.DdmNameOrIpAddress";
        private static readonly AssistantProvider ddmNameOrIpAddressFunction = new AssistantProvider(new FunctionId(ddmNameOrIpAddress, AssignerRegularity.Application, RegularityVisibility, 0), string.Empty, new[] { "DdmN", "DDM Name/IP Address" });
        private const string domainHandlerState = "DanteDomains.DomainHandlerState";
        private static readonly ReadonlyLedAssignerFunction domainHandlerStateFunction = new ReadonlyLedAssignerFunction(domainHandlerState, AssignerRegularity.Application, RegularityVisibility, 0, LedStatus.Off, null, LedColourType.Off);
        private const string domainHandlerStateDescription = "DanteDomains.DomainHandlerStateDescription";
        private static readonly ReadonlyStringAssignerFunction domainHandlerStateDescriptionFunction = new ReadonlyStringAssignerFunction(domainHandlerStateDescription, AssignerRegularity.Application, RegularityVisibility, 0, DomainHandlerState.Disconnected.ToString());

        private const string userName = "DanteDomains.UserName";
        private static readonly AssistantProvider userNameFunction = new AssistantProvider(new FunctionId(userName, AssignerRegularity.Application, RegularityVisibility, 0), string.Empty, new[] { "UsrN", "User Name" });
        private const string userPassword = "DanteDomains.UserPassword";
        private static readonly GroupQueue userPasswordFunction = new GroupQueue(new FunctionId(userPassword, AssignerRegularity.Application, RegularityVisibility, 0), string.Empty, new[] { "UsrP", "User Password" });
        /// <summary>
        /// Stays empty in this code. It is the value shown for available domains whenever the
        /// handler is not connected or the API returns no domain data.
        /// </summary>
        private static readonly List<string> defaultAvailableDomains = new List<string>();
        private const string availableDomains = "DanteDomains.AvailableDomains";
        private static readonly ReadonlyStringListAssignerFunction availableDomainsFunction = new ReadonlyStringListAssignerFunction(availableDomains, AssignerRegularity.Application, RegularityVisibility, 0, new StringListValueEventArgs(defaultAvailableDomains));
        private const string selectedDomain = "DanteDomains.SelectedDomain";
        /// <summary>
        /// Starts at the ad hoc domain name, so with no selection made a pass asks for the ad hoc
        /// domain.
        /// </summary>
        private static readonly AssistantProvider selectedDomainFunction = new AssistantProvider(new FunctionId(selectedDomain, AssignerRegularity.Application, RegularityVisibility, 0), AdHocDomainExtensions.PreferredAdHocName, new[] { "SelD", "Selected Domain" });
        private const string currentDomain = "DanteDomains.CurrentDomain";
        private static readonly ReadonlyStringAssignerFunction currentDomainFunction = new ReadonlyStringAssignerFunction(currentDomain, AssignerRegularity.Application, RegularityVisibility, 0, AdHocDomainExtensions.PreferredAdHocName);
        private const string attemptReconnection = "DanteDomains.AttemptReconnection";
        /// <summary>
        /// The reconnect switch calls OnReconnectionRequested. SetReconnectionValidity marks it
        /// Valid or Attention.
        /// </summary>
        private static readonly LedEventTriggerSwitchAssignerFunction attemptReconnectionFunction = new LedEventTriggerSwitchAssignerFunction(attemptReconnection, AssignerRegularity.Application, RegularityVisibility, 0, new string[] { "Recon", "Reconnect" }, OnReconnectionRequested, LedStatus.On, LedStatus.Off);

        private const string haveAllDetails = "DanteDomains.HaveAllDetails";
        /// <summary>
        /// Published by DisableAssistant and by the change handlers as the result of
        /// DetailsAreIndicated.
        /// </summary>
        private static readonly ReadonlyBoolAssignerFunction haveAllDetailsFunction = new ReadonlyBoolAssignerFunction(haveAllDetails, AssignerRegularity.Application, RegularityVisibility, 0, BoolValueEventArgs.False, new[] { "All", "Have All Details" });

        /// <summary>
        /// Adds the console commands under the DanteDomains level. These are plain alternatives to
        /// setting the assigner functions, so each setter goes through the same change handlers.
        /// </summary>
        private static void RegisterCommands()
        {
            CmdLevel cmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("DanteDomains", "The Tempest Dante class that drives the base Dante domains functionality.");
            Cmd printDdmCmd = new Cmd("PrintDdmNameOrIpAddress", "Prints the name or IP address set for the DDM.", PrintDdmNameOrIpAddressCmdHandler);
            Cmd setDdmCmd = new Cmd("SetDdmNameOrIpAddress", "Sets the name or IP address for the DDM.", SetDdmNameOrIpAddressCmdHandler, new MandatoryArgument("NameOrIpAddress", "The name or IP address for the DDM"));
            Cmd printUserCmd = new Cmd("PrintDdmUserCredentials", "Prints the user credentials for logging into the DDM.", PrintDdmUserCredentialsCmdHandler);
            Cmd setUserCmd = new Cmd("SetDdmUserCredentials", "Sets the user credentials for logging into the DDM.", SetDdmUserCredentialsCmdHandler, new MandatoryArgument("Name", "The user name"), new MandatoryArgument("Password", "The user password"));
            Cmd printDomainCmd = new Cmd("PrintRequestedDomain", "Prints the domain that the user wants to connect to.", PrintRequestedDomainCmdHandler);
            Cmd setDomainCmd = new Cmd("SetRequestedDomain", "Sets the domain that the user wants to connect to.", SetRequestedDomainCmdHandler, new MandatoryArgument("Name", "The name of the domain to request"));

            string reasons = string.Empty;
            // Builds the help list of begin reasons, e.g. " SystemInitialised DdmDisconnected
            // ...". The leading space separates each name from the text before it.
            foreach (string beginReasonName in Enum.GetNames(typeof(BeginReason)))
            {
                reasons += " " + beginReasonName;
            }

            Cmd beginCmd = new Cmd("BeginStateMachine", "Begins a state machine pass with a given reason.", BeginStateMachineCmdHandler, new MandatoryArgument("BeginReason", "The reason to begin the state machine pass. Reasons are:" + reasons));

            cmdLevel.AddCmd(printDdmCmd);
            cmdLevel.AddCmd(setDdmCmd);
            cmdLevel.AddCmd(printUserCmd);
            cmdLevel.AddCmd(setUserCmd);
            cmdLevel.AddCmd(printDomainCmd);
            cmdLevel.AddCmd(setDomainCmd);
            cmdLevel.AddCmd(beginCmd);
        }

        private static void PrintDdmNameOrIpAddressCmdHandler()
        {
            Console.WriteLine("DDM Name or IP Address: {0}", ddmNameOrIpAddressFunction.CurrentTextValue.TxtValue);
        }

        private static void SetDdmNameOrIpAddressCmdHandler(UserArgumentValues userArguments)
        {
            string value;
            if (!userArguments.GetValueForArgument("NameOrIpAddress", out value))
            {
                Console.WriteLine("A name or IP address must be supplied.");
                return;
            }

            Console.WriteLine("Setting DDM name or IP address to {0}", value);
            // Only sets the value; any state machine pass comes from the change handler subscribed
            // in DisableAssistant.
            ddmNameOrIpAddressFunction.SetValue(new TextValueEventArgs(value));
        }

        private static void PrintDdmUserCredentialsCmdHandler()
        {
            Console.WriteLine("DDM user name: {0}, password not accessible", userNameFunction.CurrentTextValue.TxtValue);
        }

        private static void SetDdmUserCredentialsCmdHandler(UserArgumentValues userArguments)
        {
            string userName;
            if (!userArguments.GetValueForArgument("Name", out userName))
            {
                Console.WriteLine("A user name must be supplied.");
                return;
            }
            
            string userPassword;
            if (!userArguments.GetValueForArgument("Password", out userPassword))
            {
                Console.WriteLine("A user password must be supplied.");
                return;
            }

            // The password is set after the name because OnUserNameChanged resets the password
            // whenever the name changes. Setting them in the other order would leave the password
            // empty.
            Console.WriteLine("Setting DDM name {0}, password not shown", userName);
            userNameFunction.SetValue(new TextValueEventArgs(userName));
            userPasswordFunction.SetValue(new TextValueEventArgs(userPassword));
        }

        private static void PrintRequestedDomainCmdHandler()
        {
            Console.WriteLine("Requested domain: {0}", selectedDomainFunction.CurrentTextValue.TxtValue);
        }

        private static void SetRequestedDomainCmdHandler(UserArgumentValues userArguments)
        {
            string domainName;
            if (!userArguments.GetValueForArgument("Name", out domainName))
            {
                Console.WriteLine("A name must be supplied.");
                return;
            }

            Console.WriteLine("Setting requested domain to {0}", domainName);
            selectedDomainFunction.SetValue(new TextValueEventArgs(domainName));
        }

        private static void BeginStateMachineCmdHandler(UserArgumentValues userArguments)
        {
            string beginReasonArg;
            BeginReason beginReason;
            // Enum.TryParse is case-sensitive here and also accepts numeric text. A number with no
            // named member, such as "99", parses and reaches the default branch of
            // BeginStateMachine, which asserts and stops.
            if (!userArguments.GetValueForArgument("BeginReason", out beginReasonArg) || !Enum.TryParse(beginReasonArg, out beginReason))
            {
                Console.WriteLine("Unhandled begin reason.");
                Console.WriteLine("Begin reasons are:");
                foreach (string beginReasonName in Enum.GetNames(typeof(BeginReason)))
                {
                    Console.WriteLine(beginReasonName);
                }
                return;
            }

            Console.WriteLine("Beginning state machine with {0}", beginReason);
            RequestBeginStateMachine(beginReason);
        }

        // Event handlers and state machine thread

        private static int StateAge
        {
            // Int subtraction, unchecked by default, still gives the elapsed milliseconds when
            // Environment.TickCount wraps between the two readings.
            get { return Environment.TickCount - stateTimestamp; }
        }

        /// <summary>
        /// True when a DDM name or IP address has been entered. The check uses only that value,
        /// whatever the method name suggests.
        /// </summary>
        private static bool DomainIsNamed()
        {
            return !string.IsNullOrEmpty(ddmNameOrIpAddressFunction.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Both the user name and the password must be non-empty.
        /// </summary>
        private static bool UserDataIsNamed()
        {
            return !string.IsNullOrEmpty(userNameFunction.CurrentTextValue.TxtValue) && !string.IsNullOrEmpty(userPasswordFunction.CurrentTextValue.TxtValue);
        }

        private static bool DetailsAreIndicated()
        {
            return DomainIsNamed() && UserDataIsNamed();
        }

        /// <summary>
        /// Starting point for this class. It hooks the domain handler events, starts the state
        /// machine thread, shows the four editable functions and subscribes their change handlers.
        /// When all details are already present, it blocks the caller for up to 20 s while the
        /// first connection is made. Commands are registered last, after that wait.
        /// </summary>
        public static void DisableAssistant()
        {
            DanteAPI.DomainHandler.StateChanged += (sender, e) => UpdateDomainHandlerStateDisplays();
            // Called once directly so the LED and description are correct before the first
            // StateChanged event arrives.
            UpdateDomainHandlerStateDisplays();
            DanteAPI.DomainHandler.DomainDataChanged += (sender, e) => UpdateDomainDisplays();
            // A background thread, so it does not keep the process alive at shutdown; its loop
            // also exits on LifetimeManagement.ApplicationIsShuttingDown.
            var stateMachineThread = new Thread(StateMachineThread)
            {
                IsBackground = true,
                Name = "Dante Domains State Machine Thread",
                Priority = ThreadPriority.Normal
            };
            ThreadManager.Add(stateMachineThread);
            stateMachineThread.Start();

            ddmNameOrIpAddressFunction.ShowSymbol();
            userNameFunction.ShowSymbol();
            userPasswordFunction.ShowSymbol();
            selectedDomainFunction.ShowSymbol();

            // Set up event handlers
            ddmNameOrIpAddressFunction.rootName += OnDdmChanged;
            userNameFunction.rootName += OnUserNameChanged;
            userPasswordFunction.rootName += OnUserPasswordChanged;
            selectedDomainFunction.rootName += OnSelectedDomainChanged;

            if (DetailsAreIndicated())
            {
                haveAllDetailsFunction.SendValue(true);

                var connectionTimestamp = Environment.TickCount;
                // Queues a pass with the stored values. The loop below polls once a second until
                // the handler is Connected and the state machine has returned to Stopped, or until
                // 20000 ms have elapsed, whichever comes first.
                RequestBeginStateMachine(BeginReason.SystemInitialised);
                while ((DanteAPI.DomainHandler.State != DomainHandlerState.Connected || currentState != State.Stopped) && Environment.TickCount - connectionTimestamp < 20000)
                {
                    Thread.Sleep(PollIntervalMs);
                }

                if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                {
                    traceSource.TraceInformation("Connected to DDM in {0} ms.", Environment.TickCount - connectionTimestamp);
                }
                else
                {
                    // Reports failure but does not throw; the application carries on while the
                    // state machine keeps handling later requests.
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to connect to DDM in {0} ms. Session will continue in unmanaged domain.", Environment.TickCount - connectionTimestamp);
                }
            }

            RegisterCommands();
        }

        /// <summary>
        /// A new DDM first resets the selected domain to the ad hoc name, so a domain chosen on the
        /// previous DDM is not requested. It then refreshes the details flag and queues a full
        /// reconnect.
        /// </summary>
        private static void OnDdmChanged(object sender, string value)
        {
            selectedDomainFunction.SetValue(new TextValueEventArgs(AdHocDomainExtensions.PreferredAdHocName));
            haveAllDetailsFunction.SendValue(DetailsAreIndicated());
            RequestBeginStateMachine(BeginReason.DdmNameOrIpAddressChanged);
        }

        private static void OnUserNameChanged(object sender, string value)
        {
            // Changing the user name clears the password back to its initial value, so the
            // password must be re-entered. No pass is queued here; the password change queues it.
            userPasswordFunction.SetValue(userPasswordFunction.InitValue);
            haveAllDetailsFunction.SendValue(DetailsAreIndicated());
        }

        private static void OnUserPasswordChanged(object sender, string value)
        {
            haveAllDetailsFunction.SendValue(DetailsAreIndicated());
            RequestBeginStateMachine(BeginReason.UserNameOrPasswordChanged);
        }

        private static void OnSelectedDomainChanged(object sender, string value)
        {
            RequestBeginStateMachine(BeginReason.SelectedDomainChanged);
        }

        /// <summary>
        /// Runs on each StateChanged event. Connecting shows flashing green, Connected shows steady
        /// green, and every other state shows steady red. The description shows the state's name.
        /// </summary>
        private static void UpdateDomainHandlerStateDisplays()
        {
            DomainHandlerState handlerState = DanteAPI.DomainHandler.State;
            LedValueEventArgs led;
            switch (handlerState)
            {
                case DomainHandlerState.Connecting:
                    led = LedValueEventArgs.Create(LedStatus.Flashing, LedColourType.Green, LedColourType.Off);
                    break;
                case DomainHandlerState.Connected:
                    led = LedValueEventArgs.Create(LedStatus.On, LedColourType.Green, LedColourType.Off);
                    break;
                default:
                    led = LedValueEventArgs.Create(LedStatus.On, LedColourType.Red, LedColourType.Off);
                    break;
            }

            domainHandlerStateFunction.SendToDisplays(led);
            domainHandlerStateDescriptionFunction.SendValue(handlerState.ToString());

            // Once disconnected, the domain list and current domain are reset to the same local
            // defaults that SetAvailableDomains and SetCurrentDomain use.
            if (handlerState == DomainHandlerState.Disconnected)
            {
                availableDomainsFunction.SendValue(defaultAvailableDomains);
                currentDomainFunction.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }

            SetReconnectionValidity();
        }

        /// <summary>
        /// Runs on each DomainDataChanged event and refreshes both domain displays.
        /// </summary>
        private static void UpdateDomainDisplays()
        {
            SetAvailableDomains();
            SetCurrentDomain();
        }

        private static void SetAvailableDomains()
        {
            // Only update the available domains using the API if we are
            // connected. Otherwise update them locally, if necessary.
            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
            {
                var request = new GetDomainDataRequest();
                request.Callback = OnDomainDataReceived;
                DanteAPI.DomainHandler.RequestGetDomainData(request);
            }
            else
            {
                availableDomainsFunction.SendValue(defaultAvailableDomains);
            }
            return;

            // Runs when the API completes the request. On failure the display is left unchanged.
            // On success the names are sorted alphabetically before publishing; null domain data
            // falls back to the empty default list.
            void OnDomainDataReceived(GetDomainDataRequest request)
            {
                if (request.WasSuccessful)
                {
                    List<string> availableDomains = request.DomainData?.Select(item => item.GetCheckedName()).ToList() ?? defaultAvailableDomains;
                    availableDomains.Sort();
                    VectorInfo.availableDomainsFunction.SendValue(availableDomains);
                }
            }
        }

        private static void SetCurrentDomain()
        {
            // Only update the current domain using the API if we are
            // connected. Otherwise update it locally, if necessary.
            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
            {
                var request = new GetCurrentDomainInfoRequest();
                request.Callback = OnCurrentDomainInfoReceived;
                DanteAPI.DomainHandler.RequestGetCurrentDomainInfo(request);
            }
            else
            {
                currentDomainFunction.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }
            return;

            // On success, a missing current-domain record is shown as the ad hoc name. On failure
            // the display is left as it was.
            void OnCurrentDomainInfoReceived(GetCurrentDomainInfoRequest request)
            {
                if (request.WasSuccessful)
                {
                    string currentDomain = request.CurrentDomainInfo?.GetCheckedName() ?? AdHocDomainExtensions.PreferredAdHocName;
                    VectorInfo.currentDomainFunction.SendValue(currentDomain);
                }
            }
        }

        private static void OnReconnectionRequested()
        {
            RequestBeginStateMachine(BeginReason.ReconnectionRequested);
        }

        /// <summary>
        /// The snapshot is taken now, so later edits to the functions do not change a pass already
        /// queued or running.
        /// </summary>
        private static void RequestBeginStateMachine(BeginReason beginReason)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestBeginStateMachine with {0}", beginReason);
            stateMachineRequests.Enqueue(new StateMachineData(beginReason, ddmNameOrIpAddressFunction.CurrentTextValue.TxtValue, userNameFunction.CurrentTextValue.TxtValue, userPasswordFunction.CurrentTextValue.TxtValue, selectedDomainFunction.CurrentTextValue.TxtValue));
        }

        /// <summary>
        /// Each loop turn handles one step for the current state, then returns to the loop. Waiting
        /// states sleep PollIntervalMs per turn, so the thread checks the request and response
        /// queues about once a second.
        /// </summary>
        private static void StateMachineThread()
        {
            ThreadManager.Add();
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    switch (currentState)
                    {
                        case State.Stopped:
                            // While the handler is mid-transition, queued requests are left
                            // waiting rather than started against a changing state.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnecting || DanteAPI.DomainHandler.State == DomainHandlerState.Connecting)
                            {
                                Thread.Sleep(PollIntervalMs);
                            }
                            else
                            {
                                if (stateMachineRequests.TryDequeue(out StateMachineData stateMachineDataItem))
                                {
                                    BeginStateMachine(stateMachineDataItem);
                                }
                                else if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                                {
                                    // Automatic retries happen only for a managed domain pass, and
                                    // only when there is no ConMon client or that client is
                                    // Disabled.
                                    if (managedDomainRequested && (!DanteAPI.ConMonClientExists || (DanteAPI.ConMonClient.State == ClientState.Disabled)))
                                    {
                                        // We have no stateMachineDataItem to process - check whether we need reconnection
                                        // Sometimes the DDM will advertise itself before it's ready to connect, so we
                                        // have to do a few reconnection attempts before giving up.
                                        if (reconnectionAttempts < MaximumReconnectionAttempts)
                                        {
                                            traceSource.TraceEvent(TraceEventType.Error, 0, "DDM is not connected. Requesting reconnection.");
                                            RequestBeginStateMachine(BeginReason.DdmDisconnected);
                                            // The break skips the sleep, so the DdmDisconnected
                                            // request just queued is dequeued on the next loop
                                            // turn. With MaximumReconnectionAttempts at 5, the
                                            // fifth retry logs a warning, and after it fails the
                                            // check here is false and polling continues without
                                            // retrying.
                                            break;
                                        }
                                    }

                                    Thread.Sleep(PollIntervalMs);
                                }
                                else
                                {
                                    Thread.Sleep(PollIntervalMs);
                                }
                            }
                            break;
                        case State.RequestingDisconnect:
                            WaitForResponse<DomainHandlerRequest>(State.AwaitingDisconnect);
                            break;
                        case State.AwaitingDisconnect:
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnected)
                            {
                                // Disconnect has completed; the pass continues with the DDM
                                // address, as when starting from a disconnected handler.
                                RequestSetManualDdm();
                            }
                            else
                            {
                                WaitOrTimeOut();
                            }
                            break;
                        case State.RequestingSetManualDdm:
                            WaitForResponse<SetManualDdmRequest>(State.AwaitingSetManualDdm);
                            break;
                        case State.AwaitingSetManualDdm:
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnected)
                            {
                                // The manual DDM has been applied; logging in waits until the
                                // handler reports Disconnected again.
                                RequestInitiateConnection();
                            }
                            else
                            {
                                WaitOrTimeOut();
                            }
                            break;
                        case State.RequestingInitiateConnection:
                            WaitForResponse<InitiateConnectionRequest>(State.AwaitingInitiateConnection);
                            break;
                        case State.AwaitingInitiateConnection:
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                            {
                                // A successful connection resets the automatic retry count to
                                // zero.
                                reconnectionAttempts = 0;
                                RequestSetCurrentDomain();
                            }
                            else
                            {
                                WaitOrTimeOut();
                            }
                            break;
                        case State.RequestingSetCurrentDomain:
                            // Setting the current domain is the last step. On success
                            // WaitForResponse calls Stop, which ends the pass.
                            WaitForResponse<SetCurrentDomainRequest>(State.Stopped);
                            break;
                        default:
                            PriroraAssert.Assert(false, string.Format("Unhandled state ({0})", currentState));
                            // An unknown state ends the pass and sleeps, so a bad state cannot
                            // spin the loop.
                            Stop();
                            Thread.Sleep(PollIntervalMs);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "StateMachineThread error {0}", ex);
                    // Otherwise the error is logged and the loop runs again from the same
                    // currentState.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the first step for a request. Fresh details always restart from the DDM step,
        /// disconnecting first if the handler is connected. Reconnection and DdmDisconnected
        /// requests act only when the handler is not connected. A domain change alone just sets the
        /// current domain if the handler is already connected.
        /// </summary>
        private static void BeginStateMachine(StateMachineData stateMachineData)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "Beginning with {0}", stateMachineData.BeginReason);
            currentStateMachineData = stateMachineData;

            // Drops any responses left from an earlier pass so WaitForResponse cannot take one of
            // them as the reply to this pass.
            ClearResponses();

            switch (currentStateMachineData.BeginReason)
            {
                case BeginReason.SystemInitialised:
                case BeginReason.DdmNameOrIpAddressChanged:
                case BeginReason.UserNameOrPasswordChanged:
                    reconnectionAttempts = 0;
                    if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                    {
                        RequestDisconnect();
                    }
                    else
                    {
                        RequestSetManualDdm();
                    }
                    break;
                case BeginReason.ReconnectionRequested:
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                    {
                        reconnectionAttempts = 0;
                        RequestSetManualDdm();
                    }
                    break;
                case BeginReason.DdmDisconnected:
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                    {
                        // Counts this automatic retry. The Stopped state stops queuing retries
                        // once the count reaches MaximumReconnectionAttempts.
                        reconnectionAttempts++;
                        if (reconnectionAttempts == MaximumReconnectionAttempts)
                        {
                            traceSource.TraceEvent(TraceEventType.Warning, 0, "Maximum reconnection attempts reached. Will not try again if this attempt fails.");
                        }
                        RequestSetManualDdm();
                    }
                    break;
                case BeginReason.SelectedDomainChanged:
                    if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                    {
                        RequestSetCurrentDomain();
                    }
                    else
                    {
                        RequestSetManualDdm();
                    }
                    break;
                default:
                    PriroraAssert.Assert(false, string.Format("Unhandled begin reason ({0})", currentStateMachineData.BeginReason));
                    Stop();
                    break;
                }

            // Worked after the switch. If a Request method already called Stop for missing data,
            // currentStateMachineData is null and the result is false. A complete snapshot whose
            // selected domain is exactly the ad hoc name (ordinal comparison) also gives false.
            managedDomainRequested = currentStateMachineData != null && currentStateMachineData.HasAllDetails() && !currentStateMachineData.SelectedDomainName.Equals(AdHocDomainExtensions.PreferredAdHocName, StringComparison.Ordinal);
            SetReconnectionValidity();
        }

        private static void SetReconnectionValidity()
        {
            // If we're in managed mode, reconnection is only possible if:
            // * We're not in the middle of a connection process and
            // * We either have failed our maximum reconnection attempts or we're not already connected
            var managedModeIsActive = !managedDomainRequested || reconnectionAttempts == MaximumReconnectionAttempts;
            var connectionIsDown = DanteAPI.DomainHandler.State != DomainHandlerState.Connected && !(DanteAPI.DomainHandler.State == DomainHandlerState.Connecting);

            attemptReconnectionFunction.SetInputValidity((managedModeIsActive && connectionIsDown) ? InputValidity.Valid : InputValidity.Attention, true);
        }

        private static void RequestDisconnect()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting disconnect");
            // The state changes before the request is issued, which starts the 10 s timeout
            // window. The callback may arrive on another thread; it only queues a response.
            SwitchToState(State.RequestingDisconnect);
            var request = new DomainHandlerRequest();
            request.Callback = OnDisconnectResponse;
            DanteAPI.DomainHandler.RequestDisconnect(request);
        }

        private static void OnDisconnectResponse(DomainHandlerRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "DomainHandlerRequestCallback");
            // Queued whatever the outcome; WaitForResponse checks WasSuccessful.
            responses.Enqueue(new StateMachineResponse(request));
        }

        private static void RequestSetManualDdm()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting set manual DDM");
            // An empty DDM address ends the pass here instead of issuing a request.
            var ddmNameOrIpAddress = currentStateMachineData?.DdmNameOrIpAddress;
            if (!string.IsNullOrEmpty(ddmNameOrIpAddress))
            {
                SwitchToState(State.RequestingSetManualDdm);
                var request = new SetManualDdmRequest(ddmNameOrIpAddress, DdmPort);
                request.Callback = OnSetManualDdmResponse;
                DanteAPI.DomainHandler.RequestSetManualDdm(request);
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot set manual DDM without all data. Stopping.", currentState);
                Stop();
            }
        }

        private static void OnSetManualDdmResponse(SetManualDdmRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SetManualDdmRequestCallback");
            responses.Enqueue(new StateMachineResponse(request));
        }

        private static void RequestInitiateConnection()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting initiate connection");
            var userName = currentStateMachineData?.UserName;
            var userPassword = currentStateMachineData?.UserPassword;
            // Login needs both values from the snapshot. The trace logs only whether each one is
            // present, never the values.
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(userPassword))
            {
                SwitchToState(State.RequestingInitiateConnection);
                var request = new InitiateConnectionRequest(userName, userPassword);
                request.Callback = OnInitiateConnectionResponse;
                DanteAPI.DomainHandler.RequestInitiateConnection(request);
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot initiate connection without all data ({1}, {2}). Stopping.", currentState, !string.IsNullOrEmpty(userName), !string.IsNullOrEmpty(userPassword));
                Stop();
            }
        }

        private static void OnInitiateConnectionResponse(InitiateConnectionRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "InitiateConnectionRequestCallback");
            responses.Enqueue(new StateMachineResponse(request));
        }

        private static void RequestSetCurrentDomain()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting set current domain");
            var domainName = currentStateMachineData?.SelectedDomainName;
            if (!string.IsNullOrEmpty(domainName))
            {
                SwitchToState(State.RequestingSetCurrentDomain);

                // The ad hoc domain is requested by its fixed UUID. Any other selection is
                // requested by name.
                if (domainName.IsAdHocDomainName())
                {
                    var request = new SetCurrentDomainRequest(DanteDomainUuid.AdHoc);
                    request.Callback = OnSetCurrentDomainResponse;
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(request);
                }
                else
                {
                    var request = new SetCurrentDomainRequest(domainName);
                    request.Callback = OnSetCurrentDomainResponse;
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(request);
                }
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot set current domain without all data. Stopping.", currentState);
                Stop();
            }
        }

        private static void OnSetCurrentDomainResponse(SetCurrentDomainRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SetCurrentDomainRequestCallback");
            // The response is queued before the display update, so the state machine can finish
            // even if the update below fails. An empty DomainName on success is shown as the ad
            // hoc name.
            responses.Enqueue(new StateMachineResponse(request));
            if (request.WasSuccessful)
            {
                // Now that the current domain is set, we can update the corresponding displays accurately.
                if (!string.IsNullOrEmpty(request.DomainName))
                {
                    currentDomainFunction.SendValue(request.DomainName);
                }
                else
                {
                    currentDomainFunction.SendValue(AdHocDomainExtensions.PreferredAdHocName);
                }
            }
        }

        /// <summary>
        /// Drains every queued response and keeps only the last one. The pass advances only if that
        /// response is of the expected request type T and succeeded; any other reply, including a
        /// failure or an unexpected type, stops the pass. With nothing queued it waits or times
        /// out.
        /// </summary>
        private static void WaitForResponse<T>(State nextState) where T : Request
        {
            StateMachineResponse reply = null;
            do
            {
            } while (responses.Count > 0 && responses.TryDequeue(out reply));

            if (reply != null)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "WaitForResponse got {0}", reply.Request);
                if (reply.Request is T && reply.Request.WasSuccessful)
                {
                    // Stopped is passed as the next state only for the final step, and Stop also
                    // clears the snapshot and responses.
                    if (nextState == State.Stopped)
                    {
                        Stop();
                    }
                    else
                    {
                        SwitchToState(nextState);
                    }
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "State {0} request failed ({1}). Stopping.", currentState, reply.Request);
                    Stop();
                }
            }
            else
            {
                WaitOrTimeOut();
            }
        }

        /// <summary>
        /// Stops the pass once the current state is older than 10000 ms; otherwise it sleeps one
        /// poll interval.
        /// </summary>
        private static void WaitOrTimeOut()
        {
            if (StateAge > StateTimeoutMs)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Timed out in state {0}. Stopping.", currentState);
                Stop();
            }
            else
            {
                Thread.Sleep(PollIntervalMs);
            }
        }

        /// <summary>
        /// Ends the pass: clears the snapshot and any pending responses, then returns to Stopped so
        /// the next queued request can begin.
        /// </summary>
        private static void Stop()
        {
            currentStateMachineData = null;
            ClearResponses();
            SwitchToState(State.Stopped);
        }

        /// <summary>
        /// The empty loop body is intentional; each TryDequeue in the condition removes one item
        /// until the queue is empty.
        /// </summary>
        private static void ClearResponses()
        {
            StateMachineResponse reply;
            do
            {
            } while (!responses.IsEmpty && responses.TryDequeue(out reply));
        }

        /// <summary>
        /// Also resets the timestamp that StateAge and WaitOrTimeOut measure from.
        /// </summary>
        private static void SwitchToState(State nextState)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Switching to state {0}", nextState);
            currentState = nextState;
            stateTimestamp = Environment.TickCount;
        }

        /// <summary>
        /// Immutable snapshot of the begin reason and the four values at the moment a pass was
        /// requested.
        /// </summary>
        private class StateMachineData
        {
            private readonly BeginReason beginReason;
            private readonly string ddmNameOrIpAddress;
            private readonly string userName;
            private readonly string userPassword;
            private readonly string selectedDomainName;

            public StateMachineData(BeginReason beginReason, string ddmNameOrIpAddress, string userName, string userPassword, string selectedDomainName)
            {
                this.beginReason = beginReason;
                this.ddmNameOrIpAddress = ddmNameOrIpAddress;
                this.userName = userName;
                this.userPassword = userPassword;
                this.selectedDomainName = selectedDomainName;
            }

            public BeginReason BeginReason
            {
                get { return beginReason; }
            }

            public string DdmNameOrIpAddress
            {
                get { return ddmNameOrIpAddress; }
            }

            public string UserName
            {
                get { return userName; }
            }

            public string UserPassword
            {
                get { return userPassword; }
            }

            public string SelectedDomainName
            {
                get { return selectedDomainName; }
            }

            public bool HasDdmDetails()
            {
                return !string.IsNullOrEmpty(DdmNameOrIpAddress);
            }

            public bool HasUserDetails()
            {
                return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(UserPassword);
            }

            /// <summary>
            /// True only when the DDM address, user name and password are all non-empty. The
            /// selected domain is not part of this check.
            /// </summary>
            public bool HasAllDetails()
            {
                return HasDdmDetails() && HasUserDetails();
            }
        }

        /// <summary>
        /// Wraps a completed API request so all request types can share the single response queue.
        /// </summary>
        private class StateMachineResponse
        {
            private readonly Request request;

            public StateMachineResponse(Request request)
            {
                this.request = request;
            }

            public Request Request
            {
                get { return request; }
            }
        }

        private enum BeginReason
        {
            SystemInitialised,
            DdmDisconnected,
            DdmNameOrIpAddressChanged,
            UserNameOrPasswordChanged,
            SelectedDomainChanged,
            ReconnectionRequested
        }

        /// <summary>
        /// There is no awaiting state after setting the current domain; its response alone ends the
        /// pass.
        /// </summary>
        private enum State
        {
            Stopped,
            RequestingDisconnect,
            AwaitingDisconnect,
            RequestingSetManualDdm,
            AwaitingSetManualDdm,
            RequestingInitiateConnection,
            AwaitingInitiateConnection,
            RequestingSetCurrentDomain
        }
    }
}
