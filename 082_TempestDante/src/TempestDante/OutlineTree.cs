using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Domains;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace TempestDante
{
    /// <summary>
    /// This is the type that hosts the DDM connection
    /// </summary>
    internal static class OutlineTree
    {
        /// <summary>
        /// This trace source is for the class itself
        /// </summary>
        private static readonly SeverityTraceSource ownTrace = new SeverityTraceSource("DanteDomains", SourceLevels.Information);

        /// <summary>
        /// The various states the state machine can be in
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Most steps come in pairs. A Requesting state waits for the request's callback, and
            /// an Awaiting state waits for the domain handler to reach the needed state.
            /// </summary>
            Stopped,
            RequestingDisconnect,
            AwaitingDisconnect,
            RequestingSetManualDdm,
            AwaitingSetManualDdm,
            RequestingInitiateConnection,
            AwaitingInitiateConnection,
            RequestingSetCurrentDomain
        }

        /// <summary>
        /// The current state
        /// </summary>
        private static State state = State.Stopped;

        /// <summary>
        /// The time at which the machine entered its current state
        /// </summary>
        private static int enteredThisStateAt;

        /// <summary>
        /// A thread-safe queue to provide domain handler requests to the state machine
        /// </summary>
        private static readonly ConcurrentQueue<BeginSetting> beginQueue = new ConcurrentQueue<BeginSetting>();

        /// <summary>
        /// A thread-safe queue to provide domain handler responses to the state machine
        /// </summary>
        private static readonly ConcurrentQueue<Response> responseQueue = new ConcurrentQueue<Response>();

        /// <summary>
        /// This stores the data from the currently active BeginRequest
        /// </summary>
        private static BeginSetting? currentBeginSetting;

        /// <summary>
        /// The port used for DDM communications
        /// </summary>
        private const int ddmPortNumber = 8443;

        /// <summary>
        /// The DDM name or IP address
        /// </summary>
        private static readonly ProjectTree ddmNameOrIpAddress = new ProjectTree(new FunctionId("DanteDomains.DdmNameOrIpAddress", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0), string.Empty, new[] { "DdmN", "DDM Name/IP Address" });

        /// <summary>
        /// The port to use for DDM communications
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction ddmPort = new ReadonlyStringAssignerFunction("DanteDomains.DdmPort", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0, ddmPortNumber.ToString(), null);

        /// <summary>
        /// This indicates the state of the DDM connection
        /// </summary>
        private static readonly ReadonlyLedAssignerFunction ddmConnectionState = new ReadonlyLedAssignerFunction("DanteDomains.DomainHandlerState", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0, LedStatus.Off, null, LedColourType.Black);

        /// <summary>
        /// This describes the state of the DDM connection
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction ddmConnectionStateDescription = new ReadonlyStringAssignerFunction("DanteDomains.DomainHandlerStateDescription", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0, DomainHandlerState.Disconnected.ToString(), null);

        /// <summary>
        /// The user name for the DDM login
        /// </summary>
        private static readonly ProjectTree userName = new ProjectTree(new FunctionId("DanteDomains.UserName", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0), string.Empty, new[] { "UsrN", "User Name" });

        /// <summary>
        /// The password for the DDM login
        /// </summary>
        private static readonly AssistantQueue userPassword = new AssistantQueue(new FunctionId("DanteDomains.UserPassword", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0), string.Empty, new[] { "UsrP", "User Password" });

        /// <summary>
        /// The available Domain names
        /// </summary>
        private static readonly List<string> availableDomainsList = new List<string>();

        /// <summary>
        /// The available domains on the DDM
        /// </summary>
        private static readonly ReadonlyStringListAssignerFunction availableDomains = new ReadonlyStringListAssignerFunction("DanteDomains.AvailableDomains", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0, new StringListValueEventArgs(availableDomainsList), null);

        /// <summary>
        /// The domain that the user has selected as the one to connect to
        /// </summary>
        private static readonly ProjectTree selectedDomain = new ProjectTree(new FunctionId("DanteDomains.SelectedDomain", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0), AdHocDomainExtensions.PreferredAdHocName, new[] { "SelD", "Selected Domain" });

        /// <summary>
        /// The domain that the DDM has indicated is current
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction currentDomain = new ReadonlyStringAssignerFunction("DanteDomains.CurrentDomain", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0, AdHocDomainExtensions.PreferredAdHocName, null);

        /// <summary>
        /// This drives the reconnection lamp
        /// </summary>
        static readonly LedEventTriggerSwitchAssignerFunction reconnect = new LedEventTriggerSwitchAssignerFunction("DanteDomains.AttemptReconnection", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0, new[] { "Recon", "Reconnect" }, TriggerReconnection, LedStatus.On, LedStatus.Off);

        /// <summary>
        /// This indicates whether all data are known
        /// </summary>
        private static readonly ReadonlyBoolAssignerFunction haveAllDetails = new ReadonlyBoolAssignerFunction("DanteDomains.HaveAllDetails", AssignerRegularity.Management, AssignerRegularityHelper.Min(AssignerRegularity.Management), 0, BoolValueEventArgs.False, new[] { "All", "Have All Details" });

        /// <summary>
        /// Set if automatic reconnection is allowed
        /// </summary>
        private static bool reconnectionAllowed;

        /// <summary>
        /// The number of reconnection attempts that have taken place
        /// </summary>
        private static int reconnectionAttempts;

        /// <summary>
        /// The maximum number of reconnection attempts before they stop
        /// </summary>
        private const int maxReconnectionAttempts = 5;

        /// <summary>
        /// Sleep time in ms in between state machine loops
        /// </summary>
        private const int sleepTime = 1000;

        /// <summary>
        /// Time in ms before we declare that a ConMon operation has timed out
        /// </summary>
        private const int conMonOperationTimeout = 10000;

        /// <summary>
        /// Tell the plugin about the commands it supports
        /// </summary>
        private static void AddCommands()
        {
            CmdLevel dtLevel = Interp.Instance.FindOrAddLevel("DanteDomains", "The Tempest Dante class that drives the base Dante domains functionality.");

            dtLevel.AddCmd(new Cmd("PrintDdmNameOrIpAddress", "Prints the name or IP address set for the DDM.", PrintDdmNameOrIpAddress));
            dtLevel.AddCmd(new Cmd("SetDdmNameOrIpAddress", "Sets the name or IP address for the DDM.", SetDdmNameOrIpAddress, new MandatoryArgument("NameOrIpAddress", "The name or IP address for the DDM")));
            dtLevel.AddCmd(new Cmd("PrintDdmUserCredentials", "Prints the user credentials for logging into the DDM.", PrintDdmUserCredentials));
            dtLevel.AddCmd(new Cmd("SetDdmUserCredentials", "Sets the user credentials for logging into the DDM.", SetDdmUserCredentials, new MandatoryArgument("Name", "The user name"), new MandatoryArgument("Password", "The user password")));
            dtLevel.AddCmd(new Cmd("PrintRequestedDomain", "Prints the domain that the user wants to connect to.", PrintRequestedDomain));
            dtLevel.AddCmd(new Cmd("SetRequestedDomain", "Sets the domain that the user wants to connect to.", SetRequestedDomain, new MandatoryArgument("Name", "The name of the domain to request")));
            // Each name gets a leading space, so the help text reads "Reasons are:
            // SystemInitialised DdmDisconnected ...".
            string beginReasons = string.Empty;
            foreach (string s in Enum.GetNames(typeof(BeginReason)))
            {
                beginReasons = $"{beginReasons} {s}";
            }
            dtLevel.AddCmd(new Cmd("BeginStateMachine", "Begins a state machine pass with a given reason.", BeginStateMachine, new MandatoryArgument("BeginReason", $"The reason to begin the state machine pass. Reasons are:{beginReasons}")));
        }

        /// <summary>
        /// A command to print the DDM name or IP address
        /// </summary>
        private static void PrintDdmNameOrIpAddress()
        {
            Console.WriteLine($"DDM Name or IP Address: {ddmNameOrIpAddress.CurrentTextValue.TxtValue}");
        }

        /// <summary>
        /// A command to set the DDM name or IP address
        /// </summary>
        /// <param name="args">The arguments supplied for the command</param>
        private static void SetDdmNameOrIpAddress(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("NameOrIpAddress", out var nameOrIpAddress))
            {
                Console.WriteLine("A name or IP address must be supplied.");
                return;
            }

            Console.WriteLine($"Setting DDM name or IP address to {nameOrIpAddress}");
            ddmNameOrIpAddress.SetValue(new TextValueEventArgs(nameOrIpAddress), false, FunctionNewValueOrigin.FromManagement);
        }

        /// <summary>
        /// A command to print the DDM user name and password
        /// </summary>
        private static void PrintDdmUserCredentials()
        {
            // The password is never printed.
            Console.WriteLine($"DDM user name: {userName.CurrentTextValue.TxtValue}, password not accessible");
        }

        /// <summary>
        /// A command to set the DDM user name and password
        /// </summary>
        /// <param name="args">The arguments supplied for the command</param>
        private static void SetDdmUserCredentials(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("Name", out var userName))
            {
                Console.WriteLine("A user name must be supplied.");
                return;
            }

            if (!args.GetValueForArgument("Password", out var userPassword))
            {
                Console.WriteLine("A user password must be supplied.");
                return;
            }

            // Name and password are set one after the other. Setting the name clears the password
            // through its change handler, and the password set after it then queues the pass.
            Console.WriteLine($"Setting DDM name {userName}, password not shown");
            OutlineTree.userName.SetValue(new TextValueEventArgs(userName), false, FunctionNewValueOrigin.FromManagement);
            OutlineTree.userPassword.SetValue(new TextValueEventArgs(userPassword), false, FunctionNewValueOrigin.FromManagement);
        }

        /// <summary>
        /// A command to print the requested domain
        /// </summary>
        private static void PrintRequestedDomain()
        {
            Console.WriteLine($"Requested domain: {selectedDomain.CurrentTextValue.TxtValue}");
        }

        /// <summary>
        /// A command to set the requested domain
        /// </summary>
        /// <param name="args">The arguments supplied for the command</param>
        private static void SetRequestedDomain(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("Name", out var name))
            {
                Console.WriteLine("A name must be supplied.");
                return;
            }

            Console.WriteLine($"Setting requested domain to {name}");
            selectedDomain.SetValue(new TextValueEventArgs(name), false, FunctionNewValueOrigin.FromManagement);
        }

        /// <summary>
        /// A command to begin the state machine from a given state
        /// </summary>
        /// <param name="args">Whatever arguments were supplied</param>
        private static void BeginStateMachine(UserArgumentValues args)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric text, which can yield
            // a value that is not a named reason.
            if (!args.GetValueForArgument("BeginReason", out var beginReason) || !Enum.TryParse(beginReason, out BeginReason reason))
            {
                Console.WriteLine("Unhandled begin reason.");
                Console.WriteLine("Begin reasons are:");
                foreach (string s in Enum.GetNames(typeof(BeginReason)))
                {
                    Console.WriteLine(s);
                }

                return;
            }

            Console.WriteLine($"Beginning state machine with {reason}");
            RequestBeginStateMachine(reason);
        }

        /// <summary>
        /// Get the time in milliseconds since the state was entered
        /// </summary>
        /// <returns>Milliseconds since entry into this state</returns>
        private static int TimeSinceEnteredThisState => Environment.TickCount - enteredThisStateAt;

        /// <summary>
        /// Condition for being able to connect to the DDM
        /// </summary>
        /// <returns>True if the conditions are met</returns>
        private static bool DdmConditionsMet()
        {
            return !string.IsNullOrEmpty(ddmNameOrIpAddress.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Condition for being able to do further stuff after connecting to the DDM
        /// </summary>
        /// <returns>True if the conditions are met</returns>
        private static bool MoreConditionsMet()
        {
            return !string.IsNullOrEmpty(userName.CurrentTextValue.TxtValue) &&
                   !string.IsNullOrEmpty(userPassword.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Condition for having all data
        /// </summary>
        /// <returns>True if the conditions are met</returns>
        private static bool AllDataAvailable()
        {
            return DdmConditionsMet() && MoreConditionsMet();
        }

        /// <summary>
        /// Starts the DDM connection handling
        /// </summary>
        public static void CloneDialog()
        {
            // The handler is subscribed before the first call, so a state change between the two
            // is still shown. The call then publishes the initial lamp state.
            DanteAPI.DomainHandler.StateChanged += (_, _) => FormatWindow();

            FormatWindow();

            DanteAPI.DomainHandler.DomainDataChanged += (_, _) => ReplaceToolbar();

            // The state machine thread starts before the value handlers are attached and before
            // any begin request is queued. It idles in Stopped until something arrives.
            Thread stateMachineThread = new Thread(AllocateStream)
            {
                IsBackground = true, Name = "Dante Domains State Machine Thread", Priority = ThreadPriority.Normal
            };
            ThreadManager.Add(stateMachineThread);
            stateMachineThread.Start();

            ddmNameOrIpAddress.EditTreeNode();
            userName.EditTreeNode();
            userPassword.EditTreeNode();
            selectedDomain.EditTreeNode();

            ddmNameOrIpAddress.currentColor += DdmNameOrIpAddress_ValueUpdate;
            userName.currentColor += UserName_ValueUpdate;
            userPassword.currentColor += UserPassword_ValueUpdate;
            selectedDomain.currentColor += SelectedDomain_ValueUpdate;

            if (AllDataAvailable())
            {
                haveAllDetails.SendValue(true);

                int startTime = Environment.TickCount;
                RequestBeginStateMachine(BeginReason.SystemInitialised);

                // This blocks startup for up to 20 s. It waits until the domain handler reports
                // Connected and the machine is back in Stopped, polling once per sleepTime.
                // Checking only Connected would return while a set-current-domain request was
                // still outstanding.
                while ((DanteAPI.DomainHandler.State != DomainHandlerState.Connected || state != State.Stopped) && (Environment.TickCount - startTime) < 20000)
                {
                    // Spin until connected and state machine stopped, or until 20s has elapsed
                    Thread.Sleep(sleepTime);
                }

                if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                {
                    ownTrace.TraceInformation($"Connected to DDM in {Environment.TickCount - startTime} ms.");
                }
                else
                {
                    ownTrace.TraceEvent(TraceEventType.Error, 0, $"Unable to connect to DDM in {Environment.TickCount - startTime} ms. Session will continue in unmanaged domain.");
                }
            }

            // Commands are registered only after the startup wait, so they are unavailable for up
            // to 20 s when all details are set.
            AddCommands();
        }

        /// <summary>
        /// Handler for DDM name/IP address change
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="ddmNameOrIpAddress">unused</param>
        private static void DdmNameOrIpAddress_ValueUpdate(object? sender, string? ddmNameOrIpAddress)
        {
            // Reset selected domain to ad hoc
            selectedDomain.SetValue(new TextValueEventArgs(AdHocDomainExtensions.PreferredAdHocName), false, FunctionNewValueOrigin.FromManagement);
            // The details flag is republished so displays follow the settings.
            haveAllDetails.SendValue(AllDataAvailable());
            RequestBeginStateMachine(BeginReason.DdmNameOrIpAddressChanged);
        }

        /// <summary>
        /// Handler for username value change
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="ddmNameOrIpAddress">unused</param>
        private static void UserName_ValueUpdate(object? sender, string? ddmNameOrIpAddress)
        {
            // Clear password
            userPassword.SetValue(userPassword.InitValue, false, FunctionNewValueOrigin.FromManagement);
            haveAllDetails.SendValue(AllDataAvailable());
        }

        /// <summary>
        /// Handler for password change
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="ddmNameOrIpAddress">unused</param>
        private static void UserPassword_ValueUpdate(object? sender, string? ddmNameOrIpAddress)
        {
            haveAllDetails.SendValue(AllDataAvailable());
            RequestBeginStateMachine(BeginReason.UserNameOrPasswordChanged);
        }

        /// <summary>
        /// Handler for selected domain change
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="ddmNameOrIpAddress">unused</param>
        private static void SelectedDomain_ValueUpdate(object? sender, string? ddmNameOrIpAddress)
        {
            // The pass captures the new domain name. Whether it only switches domain or reconnects
            // first is decided when the pass begins.
            RequestBeginStateMachine(BeginReason.SelectedDomainChanged);
        }

        /// <summary>
        /// Pass status of the DDM connection to the displays
        /// </summary>
        private static void FormatWindow()
        {
            DomainHandlerState dante = DanteAPI.DomainHandler.State;
            LedValueEventArgs led = dante switch
            {
                DomainHandlerState.Connecting => LedValueEventArgs.Create(LedStatus.Blink, LedColourType.Green, LedColourType.Black),
                DomainHandlerState.Connected => LedValueEventArgs.Create(LedStatus.On, LedColourType.Green, LedColourType.Black),
                _ => LedValueEventArgs.Create(LedStatus.On, LedColourType.Amber, LedColourType.Black)
            };
            ddmConnectionState.SendToDisplays(led);
            ddmConnectionStateDescription.SendValue(dante.ToString());

            // On disconnect, the domain list is published from availableDomainsList, which this
            // class never adds to, so the list shown is empty. The current domain falls back to ad
            // hoc.
            if (dante == DomainHandlerState.Disconnected)
            {
                availableDomains.SendValue(availableDomainsList);
                currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }

            SetReconnectionAvailability();
        }

        /// <summary>
        /// We have been notified that domain data we care about has changed. Queue domain data request to update.
        /// </summary>
        private static void ReplaceToolbar()
        {
            AssignDomainList();
            AssignCurrentDomain();
        }

        /// <summary>
        /// Ask the DDM for its current domain list
        /// </summary>
        private static void AssignDomainList()
        {
            // While not connected, no request is made; the empty list is published instead.
            if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
            {
                availableDomains.SendValue(availableDomainsList);

                return;
            }

            PRIRORA.DanteDotNet.Domains.DomainHandler domainHandler = DanteAPI.DomainHandler;
            GetDomainDataRequest request = new GetDomainDataRequest { Callback = OnObtainDomainList };
            domainHandler.RequestGetDomainData(request);
        }

        /// <summary>
        /// Called when the domain list has been obtained. Publishes the sorted domain names.
        /// </summary>
        /// <param name="request">The completed request</param>
        private static void OnObtainDomainList(GetDomainDataRequest request)
        {
            if (request.WasSuccessful)
            {
                // When no domain data comes back, the shared list is used, and it is always empty
                // here. Failed requests leave the published list unchanged.
                List<string> names = request.DomainData?.Select(domain => domain.GetCheckedName()).ToList() ?? availableDomainsList;
                names.Sort();
                availableDomains.SendValue(names);
            }
        }

        /// <summary>
        /// Make whatever domain the DDM currently reports to be the current domain and its LED active
        /// </summary>
        private static void AssignCurrentDomain()
        {
            // While not connected, the current domain shows as ad hoc without asking the DDM.
            if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
            {
                currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);

                return;
            }

            PRIRORA.DanteDotNet.Domains.DomainHandler domainHandler = DanteAPI.DomainHandler;
            GetCurrentDomainInfoRequest request = new GetCurrentDomainInfoRequest { Callback = OnObtainCurrentDomainInfo };
            domainHandler.RequestGetCurrentDomainInfo(request);
        }

        /// <summary>
        /// Called when the current domain information has been obtained. Publishes the current domain name.
        /// </summary>
        /// <param name="request">The completed request</param>
        private static void OnObtainCurrentDomainInfo(GetCurrentDomainInfoRequest request)
        {
            if (request.WasSuccessful)
            {
                // If no current domain info is returned, ad hoc is shown.
                string name = request.CurrentDomainInfo?.GetCheckedName() ?? AdHocDomainExtensions.PreferredAdHocName;
                currentDomain.SendValue(name);
            }
        }

        /// <summary>
        /// Called when the reconnection trigger is pressed
        /// </summary>
        private static void TriggerReconnection()
        {
            RequestBeginStateMachine(BeginReason.ReconnectionRequested);
        }

        /// <summary>
        /// Add a request to the queue
        /// </summary>
        /// <param name="beginReason">The reason why the user wants to initiate the state machine</param>
        private static void RequestBeginStateMachine(BeginReason beginReason)
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, $"RequestBeginStateMachine with {beginReason}");
            // The current address, credentials and domain are captured now. A later change to the
            // settings does not alter a pass already queued or running.
            beginQueue.Enqueue(new BeginSetting(beginReason, ddmNameOrIpAddress.CurrentTextValue.TxtValue, userName.CurrentTextValue.TxtValue, userPassword.CurrentTextValue.TxtValue, selectedDomain.CurrentTextValue.TxtValue));
        }

        /// <summary>
        /// The thread function that controls the state machine
        /// </summary>
        private static void AllocateStream()
        {
            ThreadManager.Add((string?)null);

            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    switch (state)
                    {
                        case State.Stopped:
                            // Machine isn't running

                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnecting || DanteAPI.DomainHandler.State == DomainHandlerState.Connecting)
                            {
                                // We're in some weird state where we shouldn't do anything
                                Thread.Sleep(sleepTime);
                            }
                            else if (beginQueue.TryDequeue(out BeginSetting? beginSetting))
                            {
                                // We are asked to start the machine
                                BeginStateMachine(beginSetting);
                            }
                            else if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                            {
                                // Nothing to do just now
                                Thread.Sleep(sleepTime);
                            }
                            else if (reconnectionAllowed)
                            {
                                // Retries are queued only while ConMon is absent or disconnected,
                                // and fewer than maxReconnectionAttempts have been made. Once the
                                // count reaches 5, this branch just sleeps until a user action or
                                // the trigger resets the count.
                                if ((!DanteAPI.ConMonClientExists || DanteAPI.ConMonClient.State == ClientState.Disconnected) && reconnectionAttempts < maxReconnectionAttempts)
                                {
                                    ownTrace.TraceEvent(TraceEventType.Error, 0, "DDM is not connected. Requesting reconnection.");
                                    RequestBeginStateMachine(BeginReason.DdmDisconnected);
                                }
                                else
                                {
                                    Thread.Sleep(sleepTime);
                                }
                            }
                            else
                            {
                                Thread.Sleep(sleepTime);
                            }
                            break;

                        case State.RequestingDisconnect:
                            WaitForResponse<DomainHandlerRequest>(State.AwaitingDisconnect);
                            break;

                        // The set-DDM step is requested only once the handler reports
                        // Disconnected, and waiting here is subject to the same timeout.
                        case State.AwaitingDisconnect:
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnected)
                            {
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
                            // After the manual DDM is set, the handler must still be Disconnected
                            // before the login is started.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnected)
                            {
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
                            // A successful connection resets the retry budget, so a later drop
                            // gets the full five attempts again.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                            {
                                reconnectionAttempts = 0;
                                RequestSetCurrentDomain();
                            }
                            else
                            {
                                WaitOrTimeOut();
                            }
                            break;

                        case State.RequestingSetCurrentDomain:
                            // Setting the domain is the last step; success returns the machine to
                            // Stopped.
                            WaitForResponse<SetCurrentDomainRequest>(State.Stopped);
                            break;

                        default:
                            PriroraAssert.Assert(false, $"Unhandled state ({state})");
                            StopStateMachine();
                            Thread.Sleep(sleepTime);
                            break;
                    }
                }
                catch (Exception e)
                {
                    ownTrace.TraceEvent(TraceEventType.Error, 0, $"StateMachineThread error {e}");

                    // When unhandled exceptions are configured to end the process, the error is
                    // rethrown, which ends this thread. Otherwise the loop carries on in the same
                    // state.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the state machine with a BeginReason. Called from StateMachineThread().
        /// </summary>
        /// <param name="beginSetting">A BeginReason containing the strings to use for a particular request</param>
        private static void BeginStateMachine(BeginSetting beginSetting)
        {
            ownTrace.TraceEvent(TraceEventType.Information, 0, $"Beginning with {beginSetting.BeginReason}");

            currentBeginSetting = beginSetting;

            // Callbacks left over from an earlier pass are discarded, so the first WaitForResponse
            // only sees replies to requests made in this pass.
            ClearResponseQueue();

            switch (currentBeginSetting.BeginReason)
            {
                case BeginReason.SystemInitialised:
                case BeginReason.DdmNameOrIpAddressChanged:
                case BeginReason.UserNameOrPasswordChanged:
                    reconnectionAttempts = 0;
                    // A change of address or credentials while connected must disconnect first, so
                    // the new manual DDM and login take effect.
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
                    // A reconnection request while already connected does nothing, and the machine
                    // stays in Stopped.
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                    {
                        reconnectionAttempts = 0;
                        RequestSetManualDdm();
                    }
                    break;
                case BeginReason.DdmDisconnected:
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                    {
                        reconnectionAttempts++;
                        // The count rises before the attempt is made, so the warning is logged on
                        // the fifth attempt itself. After that the check in the Stopped state
                        // stops queueing further DdmDisconnected requests.
                        if (reconnectionAttempts == maxReconnectionAttempts)
                        {
                            ownTrace.TraceEvent(TraceEventType.Warning, 0, "Maximum reconnection attempts reached. Will not try again if this attempt fails.");
                        }

                        RequestSetManualDdm();
                    }
                    break;
                // While connected, only the domain needs changing. Otherwise the full set-DDM and
                // login sequence runs, and it ends by setting the domain.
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
                // This is reached if a numeric string parsed in the console command gives a value
                // outside the enum.
                default:
                    PriroraAssert.Assert(false, $"Unhandled begin reason ({currentBeginSetting.BeginReason})");
                    StopStateMachine();
                    break;
            }

            // Automatic reconnection is allowed only when this pass had an address, user name and
            // password, and the wanted domain is not the ad hoc one. The null check is needed
            // because StopStateMachine, called by the switch above, sets currentBeginSetting to
            // null.
            reconnectionAllowed = currentBeginSetting != null && currentBeginSetting.AllDataAvailable() && !currentBeginSetting.SelectedDomainName.Equals(AdHocDomainExtensions.PreferredAdHocName, StringComparison.Ordinal);
            SetReconnectionAvailability();
        }

        /// <summary>
        /// Makes the reconnection trigger available when automatic reconnection is not taking place and the DDM is not connected
        /// </summary>
        private static void SetReconnectionAvailability()
        {
            // The reconnect trigger is offered when automatic retrying is off or used up, and the
            // handler is neither Connected nor Connecting. For example, with reconnectionAllowed
            // true and reconnectionAttempts at 5 of 5 while Disconnected, the trigger becomes
            // valid.
            bool reconnectionAvailable = (!reconnectionAllowed || reconnectionAttempts == maxReconnectionAttempts) && DanteAPI.DomainHandler.State != DomainHandlerState.Connected && DanteAPI.DomainHandler.State != DomainHandlerState.Connecting;

            reconnect.SetInputValidity(reconnectionAvailable ? InputValidity.AssignValid : InputValidity.AssignInhibited, true);
        }

        /// <summary>
        /// Request a disconnection from the DDM
        /// </summary>
        private static void RequestDisconnect()
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, "Requesting disconnect");

            SwitchStateTo(State.RequestingDisconnect);

            PRIRORA.DanteDotNet.Domains.DomainHandler domainHandler = DanteAPI.DomainHandler;
            DomainHandlerRequest request = new DomainHandlerRequest { Callback = DisconnectCallback };
            domainHandler.RequestDisconnect(request);
        }

        /// <summary>
        /// Called when disconnection completes. Queue a response to be processed by the state machine. 
        /// </summary>
        /// <param name="request">The notifying request. This must be a domain handler request with success or failure flag set</param>
        private static void DisconnectCallback(DomainHandlerRequest request)
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, "DomainHandlerRequestCallback");
            responseQueue.Enqueue(new Response(request));
        }

        /// <summary>
        /// Request that the DDM is set to a manually entered IP address (as in, not mDNS)
        /// </summary>
        private static void RequestSetManualDdm()
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, "Requesting set manual DDM");

            string? nameOrIpAddress = currentBeginSetting?.DdmNameOrIpAddress;
            // Without an address, the pass stops here instead of sending a request. This also
            // covers currentBeginSetting being null.
            if (!string.IsNullOrEmpty(nameOrIpAddress))
            {
                SwitchStateTo(State.RequestingSetManualDdm);

                PRIRORA.DanteDotNet.Domains.DomainHandler domainHandler = DanteAPI.DomainHandler;
                // The port constant 8443 fits in a ushort.
                SetManualDdmRequest request = new SetManualDdmRequest(nameOrIpAddress, (ushort)ddmPortNumber) { Callback = SetManualDdmCallback };
                domainHandler.RequestSetManualDdm(request);
            }
            else
            {
                ownTrace.TraceEvent(TraceEventType.Verbose, 0, $"State {state} cannot set manual DDM without all data. Stopping.");
                StopStateMachine();
            }
        }

        /// <summary>
        /// Called when a manual DDM set completes. Queue a response to be processed by the state machine. 
        /// </summary>
        /// <param name="request">The notifying request. This must be a set manual DDM with success or failure flag set</param>
        private static void SetManualDdmCallback(SetManualDdmRequest request)
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, "SetManualDdmRequestCallback");
            responseQueue.Enqueue(new Response(request));
        }

        /// <summary>
        /// Request that an initiate connection is carried out
        /// </summary>
        private static void RequestInitiateConnection()
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, "Requesting initiate connection");

            string? uName = currentBeginSetting?.UserName;
            string? uPassword = currentBeginSetting?.UserPassword;

            // Both credentials are needed for the login step; if either is empty, the pass stops.
            // The log shows which one was present.
            if (!string.IsNullOrEmpty(uName) && !string.IsNullOrEmpty(uPassword))
            {
                SwitchStateTo(State.RequestingInitiateConnection);

                PRIRORA.DanteDotNet.Domains.DomainHandler domainHandler = DanteAPI.DomainHandler;
                InitiateConnectionRequest request = new InitiateConnectionRequest(uName, uPassword) { Callback = InitiateConnectionCallback };
                domainHandler.RequestInitiateConnection(request);
            }
            else
            {
                ownTrace.TraceEvent(TraceEventType.Verbose, 0, $"State {state} cannot initiate connection without all data ({!string.IsNullOrEmpty(uName)}, {!string.IsNullOrEmpty(uPassword)}). Stopping.");
                StopStateMachine();
            }
        }

        /// <summary>
        /// Called when an initiate connection completes. Queue a response to be processed by the state machine. 
        /// </summary>
        /// <param name="request">The notifying request. This must be an initiate connection with success or failure flag set</param>
        private static void InitiateConnectionCallback(InitiateConnectionRequest request)
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, "InitiateConnectionRequestCallback");
            responseQueue.Enqueue(new Response(request));
        }

        /// <summary>
        /// Request that the DDM is put on a given domain
        /// </summary>
        private static void RequestSetCurrentDomain()
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, "Requesting set current domain");

            string? domainName = currentBeginSetting?.SelectedDomainName;
            if (!string.IsNullOrEmpty(domainName))
            {
                SwitchStateTo(State.RequestingSetCurrentDomain);

                // Ad hoc domains are selected by the ad hoc UUID rather than by name.
                if (domainName!.IsAdHocDomainName())
                {
                    PRIRORA.DanteDotNet.Domains.DomainHandler domainHandler = DanteAPI.DomainHandler;
                    SetCurrentDomainRequest request = new SetCurrentDomainRequest(DanteDomainUuid.AdHoc) { Callback = SetCurrentDomainCallback };
                    domainHandler.RequestSetCurrentDomain(request);
                }
                else
                {
                    PRIRORA.DanteDotNet.Domains.DomainHandler domainHandler = DanteAPI.DomainHandler;
                    SetCurrentDomainRequest request = new SetCurrentDomainRequest(domainName!) { Callback = SetCurrentDomainCallback };
                    domainHandler.RequestSetCurrentDomain(request);
                }
            }
            else
            {
                ownTrace.TraceEvent(TraceEventType.Verbose, 0, $"State {state} cannot set current domain without all data. Stopping.");
                StopStateMachine();
            }
        }

        /// <summary>
        /// Called when a current domain set completes. Queue a response to be processed by the state machine. 
        /// </summary>
        /// <param name="request">The notifying request. This must be a set current domain with success or failure flag set</param>
        private static void SetCurrentDomainCallback(SetCurrentDomainRequest request)
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, "SetCurrentDomainRequestCallback");
            responseQueue.Enqueue(new Response(request));
            // The response is queued for the state machine first. The current domain is then
            // published directly from the callback's thread.
            if (request.WasSuccessful)
            {
                // An empty domain name in a successful reply is shown as ad hoc.
                if (!string.IsNullOrEmpty(request.DomainName))
                {
                    currentDomain.SendValue(request.DomainName!);
                }
                else
                {
                    currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
                }
            }
        }

        /// <summary>
        /// Request completed. Load the request from the queue if we are ok. Set a new state, else stop the state machine.
        /// </summary>
        /// <param name="nextState">The next state to transition to if the request was successful</param>
        private static void WaitForResponse<T>(State nextState)
        {
            Response? response = null;

            // Only the last response dequeued is kept; any earlier ones are discarded. Each
            // request state issues one request, so a stale callback from an earlier pass is the
            // only thing that could be dropped here.
            while (responseQueue.Count > 0 && responseQueue.TryDequeue(out response))
            {
                // Drain queue
            }

            if (response != null)
            {
                ownTrace.TraceEvent(TraceEventType.Verbose, 0, $"WaitForResponse got {response.Request}");

                // The response must come from the request type that this state issued and must
                // report success. Anything else stops the machine rather than advancing it.
                if (response.Request is T && response.Request.WasSuccessful)
                {
                    // Stopped as a next state means the sequence is complete, so it goes through
                    // StopStateMachine to clear the setting and the queue as well.
                    if (nextState == State.Stopped)
                    {
                        StopStateMachine();
                    }
                    else
                    {
                        SwitchStateTo(nextState);
                    }
                }
                else
                {
                    ownTrace.TraceEvent(TraceEventType.Error, 0, $"State {state} request failed ({response.Request}). Stopping.");
                    StopStateMachine();
                }
            }
            else
            {
                WaitOrTimeOut();
            }
        }

        /// <summary>
        /// Check for a timeout while we are waiting. If there is no timeout, just back off and wait.
        /// </summary>
        private static void WaitOrTimeOut()
        {
            // With a 10000 ms limit and a 1000 ms sleep, a waiting state gets roughly ten loop
            // passes before the machine gives up and stops.
            if (TimeSinceEnteredThisState > conMonOperationTimeout)
            {
                ownTrace.TraceEvent(TraceEventType.Error, 0, $"Timed out in state {state}. Stopping.");
                StopStateMachine();
            }
            else
            {
                Thread.Sleep(sleepTime);
            }
        }

        /// <summary>
        /// Put machine into stopped state
        /// </summary>
        private static void StopStateMachine()
        {
            // Clearing the setting means later steps in this pass find no data and stop, rather
            // than reusing old values.
            currentBeginSetting = null;
            ClearResponseQueue();
            SwitchStateTo(State.Stopped);
        }

        /// <summary>
        /// Clear the response queue (in the event of changing state)
        /// </summary>
        private static void ClearResponseQueue()
        {
            while (!responseQueue.IsEmpty && responseQueue.TryDequeue(out Response? response))
            {
                // Drain queue
            }
        }

        /// <summary>
        /// Switch state
        /// </summary>
        /// <param name="nextState">The state to transition to</param>
        private static void SwitchStateTo(State nextState)
        {
            ownTrace.TraceEvent(TraceEventType.Verbose, 0, $"Switching to state {nextState}");
            state = nextState;
            // The entry time is the basis for WaitOrTimeOut, so every transition restarts the 10 s
            // limit.
            enteredThisStateAt = Environment.TickCount;
        }

        /// <summary>
        /// Domain handler begin request
        /// </summary>
        private class BeginSetting
        {
            public BeginSetting(BeginReason beginReason, string? ddmNameOrIpAddress, string? userName, string? userPassword, string? selectedDomainName)
            {
                BeginReason = beginReason;
                DdmNameOrIpAddress = ddmNameOrIpAddress;
                UserName = userName;
                UserPassword = userPassword;
                SelectedDomainName = selectedDomainName;
            }

            public BeginReason BeginReason { get; }

            public string? DdmNameOrIpAddress { get; }

            public string? UserName { get; }

            public string? UserPassword { get; }

            public string? SelectedDomainName { get; }

            /// <summary>
            /// Check we have the details we need to connect to a DDM
            /// </summary>
            /// <returns>True if we have the necessary details</returns>
            public bool DdmConditionsMet()
            {
                return !string.IsNullOrEmpty(DdmNameOrIpAddress);
            }

            /// <summary>
            /// Check we have user details. A DDM login is required after a connect.
            /// </summary>
            /// <returns>True if we have the necessary details</returns>
            public bool MoreConditionsMet()
            {
                return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(UserPassword);
            }

            /// <summary>
            /// Check we have DDM and user details
            /// </summary>
            /// <returns>True if we have the necessary details</returns>
            public bool AllDataAvailable()
            {
                return DdmConditionsMet() && MoreConditionsMet();
            }
        }

        /// <summary>
        /// Contains the result of a domain handler request
        /// </summary>
        private class Response
        {
            private readonly Request requestSetting;

            /// <summary>
            /// Create the response
            /// </summary>
            /// <param name="request">The request</param>
            public Response(Request request)
            {
                requestSetting = request;
            }

            /// <summary>
            /// Get the request from within this response
            /// </summary>
            public Request Request => requestSetting;
        }

        /// <summary>
        /// The possible reasons for the state machine to start
        /// </summary>
        private enum BeginReason
        {
            /// <summary>
            /// Each reason decides which step a pass starts from; see BeginStateMachine.
            /// </summary>
            SystemInitialised,
            DdmDisconnected,
            DdmNameOrIpAddressChanged,
            UserNameOrPasswordChanged,
            SelectedDomainChanged,
            ReconnectionRequested
        }
    }
}
