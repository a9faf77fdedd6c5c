#region using

using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Environment = System.Environment;

#endregion

namespace TempestDante
{
    /// <summary>
    /// A Tempest Dante class that drives the base Dante domains functionality.
    /// </summary>
    internal static class CommandContext
    {
        #region private fields

        /// <summary>
        /// The time to sleep between state machine checks, in milliseconds
        /// </summary>
        private const int WaitTime = 1000;

        /// <summary>
        /// The time allowed in a waiting state before stopping, in milliseconds
        /// </summary>
        private const int StateTimeout = 10000;

        /// <summary>
        /// The maximum number of automatic reconnection attempts
        /// </summary>
        private const int MaxReconnectionAttempts = 5;

        /// <summary>
        /// The port used to connect to the DDM
        /// </summary>
        private const ushort DdmSessionPort = 8443;

        /// <summary>
        /// The request currently being processed by the state machine
        /// </summary>
        private static StateMachineRequest currentRequest;

        /// <summary>
        /// Whether the state machine should try to reconnect when the DDM is disconnected
        /// </summary>
        private static bool reconnectAutomatically;

        /// <summary>
        /// The number of reconnection attempts made since the last successful connection
        /// </summary>
        private static int reconnectionAttempts;

        /// <summary>
        /// The trace source
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteDomains", SourceLevels.Information);

        /// <summary>
        /// The current state of the state machine
        /// </summary>
        private static State currentState = State.Stopped;

        /// <summary>
        /// The last time that we entered a new state
        /// </summary>
        private static int stateEnteredTime = 0;

        /// <summary>
        /// The reasons that we can begin the state machine
        /// </summary>
        private enum BeginReason
        {
            /// <summary>
            /// The system has been initialised
            /// </summary>
            SystemInitialised,

            /// <summary>
            /// The ddm has been disconnected
            /// </summary>
            DdmDisconnected,

            /// <summary>
            /// The ddm name or IP address has changed
            /// </summary>
            DdmNameOrIpAddressChanged,

            /// <summary>
            /// The user name or user password have changed
            /// </summary>
            UserNameOrPasswordChanged,

            /// <summary>
            /// The selected domain has changed
            /// </summary>
            SelectedDomainChanged,

            /// <summary>
            /// Reconnection to the DDM was requested
            /// </summary>
            ReconnectionRequested
        }

        /// <summary>
        /// The states that the state engine is working on
        /// </summary>
        private enum State
        {
            /// <summary>
            /// The state engine is idle
            /// </summary>
            Stopped,

            /// <summary>
            /// Requesting disconnection from the DDM
            /// </summary>
            RequestingDisconnect,

            /// <summary>
            /// Awaiting disconnection from the DDM
            /// </summary>
            AwaitingDisconnect,

            /// <summary>
            /// Requesting the set manual DDM command from the DDM
            /// </summary>
            RequestingSetManualDdm,

            /// <summary>
            /// Awaiting the set manual DDM command from the DDM
            /// </summary>
            AwaitingSetManualDdm,

            /// <summary>
            /// Requesting initiate connection from the DDM
            /// </summary>
            RequestingInitiateConnection,

            /// <summary>
            /// Awaiting initiate connection from the DDM
            /// </summary>
            AwaitingInitiateConnection,

            /// <summary>
            /// Requesting that the DDM set the current domain
            /// </summary>
            RequestingSetCurrentDomain
        }

        #endregion

        /// <summary>
        /// The set of reasons that the state machine has been begun
        /// </summary>
        private static readonly ConcurrentQueue<StateMachineRequest> beginRequests = new ConcurrentQueue<StateMachineRequest>();

        /// <summary>
        /// The set of completed requests
        /// </summary>
        private static readonly ConcurrentQueue<RequestHolder> responses = new ConcurrentQueue<RequestHolder>();

        /// <summary>
        /// Sets the DDM name
        /// </summary>
        private static readonly TextFunction ddmNameOrIpAddressSetting =
            new TextFunction(
                new FunctionId("DanteDomains.DdmNameOrIpAddress", AssignerRegularity.PerAssigner, AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner), 0),
                string.Empty, "DdmN", "DDM Name/IP Address");

        /// <summary>
        /// Shows the port for connecting to the DDM
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction ddmPortDisplay =
            new ReadonlyStringAssignerFunction(
                "DanteDomains.DdmPort",
                AssignerRegularity.PerAssigner,
                AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner),
                0,
                DdmSessionPort.ToString());

        /// <summary>
        /// The domain handler state shown as an LED
        /// </summary>
        private static readonly ReadonlyLedAssignerFunction domainHandlerStateLed =
            new ReadonlyLedAssignerFunction(
                "DanteDomains.DomainHandlerState",
                AssignerRegularity.PerAssigner,
                AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner),
                0,
                LedStatus.Off,
                null,
                LedColourType.NotSet);

        /// <summary>
        /// The domain handler state as an English string
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction domainHandlerStateDescription =
            new ReadonlyStringAssignerFunction(
                "DanteDomains.DomainHandlerStateDescription",
                AssignerRegularity.PerAssigner,
                AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner),
                0,
                "Disconnected");

        /// <summary>
        /// Sets the user name to login to the DDM
        /// </summary>
        private static readonly TextFunction userNameSetting =
            new TextFunction(
                new FunctionId("DanteDomains.UserName", AssignerRegularity.PerAssigner, AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner), 0),
                string.Empty, "UsrN", "User Name");

        /// <summary>
        /// Sets the password to login to the DDM
        /// </summary>
        private static readonly EncryptedTextFunction userPasswordSetting =
            new EncryptedTextFunction(
                new FunctionId("DanteDomains.UserPassword", AssignerRegularity.PerAssigner, AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner), 0),
                string.Empty, "UsrP", "User Password");

        /// <summary>
        /// The empty domain list.
        /// </summary>
        private static readonly List<string> emptyDomainList = new List<string>();

        /// <summary>
        /// The set of domains available
        /// </summary>
        private static readonly ReadonlyStringListAssignerFunction availableDomains =
            new ReadonlyStringListAssignerFunction(
                "DanteDomains.AvailableDomains",
                AssignerRegularity.PerAssigner,
                AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner),
                0,
                new StringListValueEventArgs(emptyDomainList));

        /// <summary>
        /// Sets the selected domain name
        /// </summary>
        private static readonly TextFunction selectedDomainSetting =
            new TextFunction(
                new FunctionId("DanteDomains.SelectedDomain", AssignerRegularity.PerAssigner, AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner), 0),
                AdHocDomainExtensions.PreferredAdHocName, "SelD", "Selected Domain");

        /// <summary>
        /// The currently active domain name
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction currentDomain =
            new ReadonlyStringAssignerFunction(
                "DanteDomains.CurrentDomain",
                AssignerRegularity.PerAssigner,
                AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner),
                0,
                AdHocDomainExtensions.PreferredAdHocName);

        /// <summary>
        /// Causes the DDM connection to be restarted
        /// </summary>
        private static readonly LedEventTriggerSwitchAssignerFunction attemptReconnection =
            new LedEventTriggerSwitchAssignerFunction(
                "DanteDomains.AttemptReconnection",
                AssignerRegularity.PerAssigner,
                AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner),
                0,
                new[] { "Recon", "Reconnect" },
                RequestReconnection,
                LedStatus.On,
                LedStatus.Off,
                LedColourType.NotSet);

        /// <summary>
        /// Whether the DDM name, user name and password have all been supplied
        /// </summary>
        private static readonly ReadonlyBoolAssignerFunction haveAllDetailsIndicator =
            new ReadonlyBoolAssignerFunction(
                "DanteDomains.HaveAllDetails",
                AssignerRegularity.PerAssigner,
                AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner),
                0,
                BoolValueEventArgs.False,
                "All",
                "Have All Details");

        #region public methods

        /// <summary>
        /// Registers the console commands.
        /// </summary>
        private static void RegisterCommands()
        {
            CmdLevel cmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("DanteDomains", "The Tempest Dante class that drives the base Dante domains functionality.");

            cmdLevel.AddCmd(new Cmd("PrintDdmNameOrIpAddress", "Prints the name or IP address set for the DDM.", PrintDdmNameOrIpAddress));
            cmdLevel.AddCmd(new Cmd("SetDdmNameOrIpAddress", "Sets the name or IP address for the DDM.", SetDdmNameOrIpAddress, new MandatoryArgument("NameOrIpAddress", "The name or IP address for the DDM")));
            cmdLevel.AddCmd(new Cmd("PrintDdmUserCredentials", "Prints the user credentials for logging into the DDM.", PrintDdmUserCredentials));
            cmdLevel.AddCmd(new Cmd("SetDdmUserCredentials", "Sets the user credentials for logging into the DDM.", SetDdmUserCredentials, new MandatoryArgument("Name", "The user name"), new MandatoryArgument("Password", "The user password")));
            cmdLevel.AddCmd(new Cmd("PrintRequestedDomain", "Prints the domain that the user wants to connect to.", PrintRequestedDomain));
            cmdLevel.AddCmd(new Cmd("SetRequestedDomain", "Sets the domain that the user wants to connect to.", SetRequestedDomain, new MandatoryArgument("Name", "The name of the domain to request")));

            // Each name is added with a leading space. For example, the list reads "Reasons are:
            // SystemInitialised DdmDisconnected …".
            string reasonstring = string.Empty;
            foreach (string reason in Enum.GetNames(typeof(BeginReason))) {
                reasonstring += " " + reason;
            }
            cmdLevel.AddCmd(new Cmd("BeginStateMachine", "Begins a state machine pass with a given reason.", BeginStateMachine, new MandatoryArgument("BeginReason", "The reason to begin the state machine pass. Reasons are:" + reasonstring)));
        }

        #region Functions that may form part of a Tempest CmdLevel interface

        /// <summary>
        /// The print DDM name or IP address command
        /// </summary>
        private static void PrintDdmNameOrIpAddress()
        {
            System.Console.WriteLine("DDM Name or IP Address: {0}", ddmNameOrIpAddressSetting.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Sets the DDM name or IP address
        /// </summary>
        /// <param name="arguments">The command arguments.</param>
        private static void SetDdmNameOrIpAddress(UserArgumentValues arguments)
        {
            string nameOrIpAddress;
            if (!arguments.GetValueForArgument("NameOrIpAddress", out nameOrIpAddress))
            {
                System.Console.WriteLine("A name or IP address must be supplied.");
                return;
            }

            System.Console.WriteLine("Setting DDM name or IP address to {0}", nameOrIpAddress);
            ddmNameOrIpAddressSetting.SetValue(new TextValueEventArgs(nameOrIpAddress));
        }

        /// <summary>
        /// Prints the DDM user credentials.
        /// </summary>
        private static void PrintDdmUserCredentials()
        {
            // Only the user name is printed, and the password is never written out.
            System.Console.WriteLine("DDM user name: {0}, password not accessible", userNameSetting.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Sets the DDM user credentials.
        /// </summary>
        /// <param name="arguments">The command arguments.</param>
        private static void SetDdmUserCredentials(UserArgumentValues arguments)
        {
            string name;
            if (!arguments.GetValueForArgument("Name", out name))
            {
                System.Console.WriteLine("A user name must be supplied.");
                return;
            }

            string password;
            if (!arguments.GetValueForArgument("Password", out password))
            {
                System.Console.WriteLine("A user password must be supplied.");
                return;
            }

            // The password is not echoed. Name and password are stored one after the other, so
            // handlers may run between the two SetValue calls.
            System.Console.WriteLine("Setting DDM name {0}, password not shown", name);
            userNameSetting.SetValue(new TextValueEventArgs(name));
            userPasswordSetting.SetValue(new TextValueEventArgs(password));
        }

        /// <summary>
        /// Prints the domain that the user wants to connect to.
        /// </summary>
        private static void PrintRequestedDomain()
        {
            System.Console.WriteLine("Requested domain: {0}", selectedDomainSetting.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Sets the domain that the user wants to connect to.
        /// </summary>
        /// <param name="arguments">The command arguments.</param>
        private static void SetRequestedDomain(UserArgumentValues arguments)
        {
            string name;
            if (!arguments.GetValueForArgument("Name", out name))
            {
                System.Console.WriteLine("A name must be supplied.");
                return;
            }

            System.Console.WriteLine("Setting requested domain to {0}", name);
            selectedDomainSetting.SetValue(new TextValueEventArgs(name));
        }

        /// <summary>
        /// Begins a state machine pass with the given reason.
        /// </summary>
        /// <param name="arguments">The command arguments.</param>
        private static void BeginStateMachine(UserArgumentValues arguments)
        {
            string reasonText;
            BeginReason reason;
            // A missing argument or text that does not parse is both reported here. Enum.TryParse
            // matches names case-sensitively, and it also accepts numeric text.
            if (!arguments.GetValueForArgument("BeginReason", out reasonText) || !Enum.TryParse(reasonText, out reason))
            {
                System.Console.WriteLine("Unhandled begin reason.");
                System.Console.WriteLine("Begin reasons are:");
                foreach (string name in Enum.GetNames(typeof(BeginReason)))
                {
                    System.Console.WriteLine(name);
                }
                return;
            }

            System.Console.WriteLine("Beginning state machine with {0}", reason);
            RequestBeginStateMachine(reason);
        }

        #endregion

        /// <summary>
        /// How long the state machine has been in the current state
        /// </summary>
        private static int TimeInCurrentState
        {
            // Environment.TickCount wraps around about every 24.9 days. In the default unchecked
            // context the subtraction still gives the right elapsed time across the wrap. For
            // example, if entered is int.MaxValue - 500 and now is int.MinValue + 499, the result
            // is 1000.
            get { return Environment.TickCount - stateEnteredTime; }
        }

        /// <summary>
        /// Determines whether we have a DDM name or IP address
        /// </summary>
        /// <returns>
        /// True of false 
        /// </returns>
        private static bool HaveDdmNameOrIpAddress()
        {
            // Both null and empty count as no address.
            return !string.IsNullOrEmpty(ddmNameOrIpAddressSetting.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Determines whether we have a user name and password
        /// </summary>
        /// <returns>
        /// True of false 
        /// </returns>
        private static bool HaveUserNameAndPassword()
        {
            // Both the name and the password must be non-empty.
            return !string.IsNullOrEmpty(userNameSetting.CurrentTextValue.TxtValue) && !string.IsNullOrEmpty(userPasswordSetting.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Test for DDM name and user name and password
        /// </summary>
        /// <returns></returns>
        private static bool HaveAllDetails()
        {
            return HaveDdmNameOrIpAddress() && HaveUserNameAndPassword();
        }

        /// <summary>
        /// Performs the one-time initialisation: attaches to the domain handler,
        /// starts the state machine thread and, when all details are present,
        /// waits for the connection to the DDM.
        /// </summary>
        public static void Initialise()
        {
            // The display is brought up to date once here, because StateChanged only reports later
            // changes.
            DanteAPI.DomainHandler.StateChanged += (sender, args) => UpdateDomainHandlerState();
            UpdateDomainHandlerState();

            DanteAPI.DomainHandler.DomainDataChanged += (sender, args) => RefreshDomainInformation();

            // The thread is a background thread, so it does not keep the process alive at
            // shutdown. Until a request is queued it sits in Stopped and polls.
            Thread thread = new Thread(StateMachineThread) { IsBackground = true, Name = "Dante Domains State Machine Thread", Priority = ThreadPriority.Normal };
            ThreadManager.Add(thread);
            thread.Start();

            // The settings are loaded before the ValueChanged handlers below are attached. Loading
            // can therefore never reach OnUserNameChanged, which would reset the password, and it
            // never queues extra passes.
            ddmNameOrIpAddressSetting.ForceLoad();
            userNameSetting.ForceLoad();
            userPasswordSetting.ForceLoad();
            selectedDomainSetting.ForceLoad();

            ddmNameOrIpAddressSetting.ValueChanged += OnDdmNameOrIpAddressChanged;
            userNameSetting.ValueChanged += OnUserNameChanged;
            userPasswordSetting.ValueChanged += OnUserPasswordChanged;
            selectedDomainSetting.ValueChanged += OnSelectedDomainChanged;

            // Without all details no pass is started. The machine stays idle until a setting
            // change queues one.
            if (HaveAllDetails())
            {
                haveAllDetailsIndicator.SendValue(true);

                int whenStarted = Environment.TickCount;
                RequestBeginStateMachine(BeginReason.SystemInitialised);
                // Initialise blocks here for up to 20000 ms, polling every WaitTime. It waits
                // until the handler is Connected and the machine has gone back to Stopped. The
                // thread started above must already be running, or the queued request would never
                // be served.
                while ((DanteAPI.DomainHandler.State != DanteFacade.Domains.DomainHandlerState.Connected || currentState != State.Stopped) && Environment.TickCount - whenStarted < 20000)
                {
                    Thread.Sleep(WaitTime);
                }

                // Only the connection is tested here. If the 20 s limit ran out, the pass may
                // still be running on the state machine thread.
                if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Connected)
                {
                    traceSource.TraceInformation("Connected to DDM in {0} ms.", Environment.TickCount - whenStarted);
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to connect to DDM in {0} ms. Session will continue in unmanaged domain.", Environment.TickCount - whenStarted);
                }
            }

            RegisterCommands();
        }

        /// <summary>
        /// Handles a change of the DDM name or IP address.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="value">The new value.</param>
        private static void OnDdmNameOrIpAddressChanged(object sender, string value)
        {
            // Domain names belong to the previous DDM, so the selection is reset to the ad hoc
            // name before the pass for the new address is queued.
            selectedDomainSetting.SetValue(new TextValueEventArgs(AdHocDomainExtensions.PreferredAdHocName));
            haveAllDetailsIndicator.SendValue(HaveAllDetails());

            RequestBeginStateMachine(BeginReason.DdmNameOrIpAddressChanged);
        }

        /// <summary>
        /// Handles a change of the DDM user name.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="value">The new value.</param>
        private static void OnUserNameChanged(object sender, string value)
        {
            // No pass is started here. A new user name always discards the stored password, so a
            // new password must be set before all details are present again.
            userPasswordSetting.SetValue(userPasswordSetting.InitValue);
            haveAllDetailsIndicator.SendValue(HaveAllDetails());
        }

        /// <summary>
        /// Handles a change of the DDM user password.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="value">The new value.</param>
        private static void OnUserPasswordChanged(object sender, string value)
        {
            haveAllDetailsIndicator.SendValue(HaveAllDetails());

            RequestBeginStateMachine(BeginReason.UserNameOrPasswordChanged);
        }

        /// <summary>
        /// Occurs when [selected domain name changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="value">The new value.</param>
        private static void OnSelectedDomainChanged(object sender, string value)
        {
            RequestBeginStateMachine(BeginReason.SelectedDomainChanged);
        }

        /// <summary>
        /// Updates the LEDs and values that show the domain handler state.
        /// </summary>
        private static void UpdateDomainHandlerState()
        {
            DanteFacade.Domains.DomainHandlerState state = DanteAPI.DomainHandler.State;

            LedValueEventArgs ledValue;
            switch (state)
            {
                case DanteFacade.Domains.DomainHandlerState.Reconnecting:
                    ledValue = LedValueEventArgs.Create(LedStatus.FastFlash, LedColourType.Green, LedColourType.NotSet);
                    break;
                case DanteFacade.Domains.DomainHandlerState.Connected:
                    ledValue = LedValueEventArgs.Create(LedStatus.On, LedColourType.Green, LedColourType.NotSet);
                    break;
                default:
                    ledValue = LedValueEventArgs.Create(LedStatus.On, LedColourType.Red, LedColourType.NotSet);
                    break;
            }

            domainHandlerStateLed.SendToDisplays(ledValue);

            domainHandlerStateDescription.SendValue(state.ToString());

            // When disconnected, the domain list is emptied and the ad hoc name is shown, because
            // the DDM data no longer applies.
            if (state == DanteFacade.Domains.DomainHandlerState.Disconnected)
            {
                availableDomains.SendValue(emptyDomainList);
                currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }

            UpdateReconnectionAvailability();
        }

        /// <summary>
        /// Refreshes the available domains and the current domain.
        /// </summary>
        private static void RefreshDomainInformation()
        {
            RequestAvailableDomains();
            RequestCurrentDomainInfo();
        }

        /// <summary>
        /// Requests the list of available domains.
        /// </summary>
        private static void RequestAvailableDomains()
        {
            if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Connected)
            {
                DanteAPI.DomainHandler.RequestGetDomainData(new DanteFacade.Domains.GetDomainDataRequest { Callback = request => {

                    if (request.WasSuccessful)
                    {
                        // A successful reply with no domain data shows the empty list. A failed
                        // reply leaves the previous list on display.
                        List<string> domainNames = request.DomainData?.Select(domainInfo => domainInfo.GetCheckedName()).ToList() ?? emptyDomainList;
                        domainNames.Sort();

                        availableDomains.SendValue(domainNames);
                    }
	            } });
            }
            else
            {
                availableDomains.SendValue(emptyDomainList);
            }
        }

        /// <summary>
        /// Requests the current domain information.
        /// </summary>
        private static void RequestCurrentDomainInfo()
        {
            if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Connected)
            {
                DanteAPI.DomainHandler.RequestGetCurrentDomainInfo(new DanteFacade.Domains.GetCurrentDomainInfoRequest { Callback = request => {

                    if (request.WasSuccessful)
                    {
                        // If the reply has no current domain, it is shown as the ad hoc name. A
                        // failed reply leaves the old value.
                        var domainName = request.CurrentDomainInfo?.GetCheckedName() ?? AdHocDomainExtensions.PreferredAdHocName;

                        currentDomain.SendValue(domainName);
                    }
	            } });
            }
            else
            {
                currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }
        }

        /// <summary>
        /// Requests reconnection to the DDM.
        /// </summary>
        private static void RequestReconnection()
        {
            RequestBeginStateMachine(BeginReason.ReconnectionRequested);
        }

        /// <summary>
        /// Queues a request to begin the state machine.
        /// </summary>
        /// <param name="reason">The reason to begin the state machine.</param>
        private static void RequestBeginStateMachine(BeginReason reason)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestBeginStateMachine with {0}", reason);
            // The request records the settings as they are at this moment. Later edits affect only
            // later requests. Every change queues its own request, and the requests run one pass
            // at a time, in order.
            beginRequests.Enqueue(
                new StateMachineRequest(
                    reason,
                    ddmNameOrIpAddressSetting.CurrentTextValue.TxtValue,
                    userNameSetting.CurrentTextValue.TxtValue,
                    userPasswordSetting.CurrentTextValue.TxtValue,
                    selectedDomainSetting.CurrentTextValue.TxtValue));
        }

        /// <summary>
        /// The state machine loop.
        /// </summary>
        private static void StateMachineThread()
        {
            ThreadManager.Add((string)null);

            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    switch (currentState)
                    {
                        case State.Stopped:
                            // While the domain handler is connecting or reconnecting by itself,
                            // queued requests are left waiting. This keeps a pass from starting in
                            // the middle of a connection attempt.
                            if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Reconnecting || DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Connecting)
                            {
                                Thread.Sleep(WaitTime);
                                break;
                            }

                            // A queued request takes priority over automatic reconnection.
                            // Reconnection is considered only when the queue is empty and the
                            // handler is not connected.
                            if (beginRequests.TryDequeue(out var request))
                            {
                                BeginStateMachinePass(request);
                            }
                            else if (DanteAPI.DomainHandler.State != DanteFacade.Domains.DomainHandlerState.Connected)
                            {
                                if (reconnectAutomatically)
                                {
                                    // A reconnect is requested only when there is no ConMon client
                                    // or the client reports Disconnected.
                                    if (!DanteAPI.ConMonClientExists || DanteAPI.ConMonClient.State == DanteFacade.ConMon.ClientState.Disconnected)
                                    {
                                        // There is no automatic reconnection once
                                        // MaxReconnectionAttempts (5) passes have been used. The
                                        // count is reset only by a successful connection, or by a
                                        // pass for SystemInitialised, a changed address or
                                        // credentials, or ReconnectionRequested while
                                        // disconnected.
                                        if (reconnectionAttempts < MaxReconnectionAttempts)
                                        {
                                            traceSource.TraceEvent(TraceEventType.Error, 0, "DDM is not connected. Requesting reconnection.");
                                            RequestBeginStateMachine(BeginReason.DdmDisconnected);
                                            // The break skips the sleep, so the DdmDisconnected
                                            // request just queued is taken on the next loop.
                                            break;
                                        }
                                    }
                                }

                                Thread.Sleep(WaitTime);
                            }
                            else
                            {
                                Thread.Sleep(WaitTime);
                            }
                            break;

                        case State.RequestingDisconnect:
                            // Each Requesting state polls for its callback. On success it moves to
                            // the matching Awaiting state, and on failure or timeout it stops.
                            WaitForResponse<DanteFacade.Domains.DomainHandlerRequest>(State.AwaitingDisconnect);
                            break;

                        case State.AwaitingDisconnect:
                            // After a disconnect, the handler must report Disconnected before the
                            // manual DDM is set. If it does not do so within StateTimeout, the
                            // pass stops.
                            if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Disconnected)
                            {
                                RequestSetManualDdm();
                            }
                            else
                            {
                                CheckForTimeout();
                            }
                            break;

                        case State.RequestingSetManualDdm:
                            WaitForResponse<DanteFacade.Domains.SetManualDdmRequest>(State.AwaitingSetManualDdm);
                            break;

                        case State.AwaitingSetManualDdm:
                            // Setting the manual DDM is expected to leave the handler
                            // Disconnected, and only then is the login started.
                            if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Disconnected)
                            {
                                RequestInitiateConnection();
                            }
                            else
                            {
                                CheckForTimeout();
                            }
                            break;

                        case State.RequestingInitiateConnection:
                            WaitForResponse<DanteFacade.Domains.InitiateConnectionRequest>(State.AwaitingInitiateConnection);
                            break;

                        case State.AwaitingInitiateConnection:
                            if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Connected)
                            {
                                // A successful connection resets the automatic attempt count, so a
                                // later drop gets the full five attempts again.
                                reconnectionAttempts = 0;
                                RequestSetCurrentDomain();
                            }
                            else
                            {
                                CheckForTimeout();
                            }
                            break;

                        case State.RequestingSetCurrentDomain:
                            // Setting the domain is the last step. Success leads to Stopped
                            // through SwitchToStopped, which clears the request.
                            WaitForResponse<DanteFacade.Domains.SetCurrentDomainRequest>(State.Stopped);
                            break;

                        default:
                            PriroraAssert.Assert(false, string.Format("Unhandled state ({0})", currentState));
                            SwitchToStopped();
                            Thread.Sleep(WaitTime);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "StateMachineThread error {0}", ex);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        // Rethrowing ends this background thread with an unhandled exception.
                        // Otherwise the loop carries on.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Begins a state machine pass for the given request.
        /// </summary>
        /// <param name="request">The <see cref="StateMachineRequest"/> instance containing the event data.</param>
        private static void BeginStateMachinePass(StateMachineRequest request)
        {
            traceSource.TraceEvent(
                TraceEventType.Information, 0, 
                "Beginning with {0}", 
                request.BeginReason);

            // Responses left over from an earlier pass are discarded, so they cannot be taken as
            // the reply to this pass's first request.
            currentRequest = request;
            ClearResponses();

            switch (currentRequest.BeginReason)
            {
                case BeginReason.SystemInitialised:
                case BeginReason.DdmNameOrIpAddressChanged:
                case BeginReason.UserNameOrPasswordChanged:
                    reconnectionAttempts = 0;
                    // If already connected, the machine disconnects first so the new address or
                    // credentials take effect. Otherwise it goes straight to setting the manual
                    // DDM.
                    if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Connected)
                    {
                        RequestDisconnect();
                    }
                    else
                    {
                        RequestSetManualDdm();
                    }
                    break;

                case BeginReason.ReconnectionRequested:
                    // A reconnect asked for while already connected requests no step, so the
                    // machine stays Stopped. The request still decides reconnectAutomatically
                    // below.
                    if (DanteAPI.DomainHandler.State != DanteFacade.Domains.DomainHandlerState.Connected)
                    {
                        reconnectionAttempts = 0;
                        RequestSetManualDdm();
                    }
                    break;

                case BeginReason.DdmDisconnected:
                    if (DanteAPI.DomainHandler.State != DanteFacade.Domains.DomainHandlerState.Connected)
                    {
                        // Each automatic attempt raises the count by one. On the fifth attempt the
                        // warning is logged. If that attempt fails, the Stopped branch sees 5 < 5
                        // as false and stops retrying.
                        ++reconnectionAttempts;

                        if (reconnectionAttempts == MaxReconnectionAttempts)
                        {
                            traceSource.TraceEvent(TraceEventType.Warning, 0, "Maximum reconnection attempts reached. Will not try again if this attempt fails.");
                        }

                        RequestSetManualDdm();
                    }
                    break;

                case BeginReason.SelectedDomainChanged:
                    // When not connected, a domain change runs the full connection sequence, which
                    // sets the domain at the end.
                    if (DanteAPI.DomainHandler.State == DanteFacade.Domains.DomainHandlerState.Connected)
                    {
                        RequestSetCurrentDomain();
                    }
                    else
                    {
                        RequestSetManualDdm();
                    }
                    break;

                default:
                    PriroraAssert.Assert(false, string.Format("Unhandled begin reason ({0})", currentRequest.BeginReason));
                    SwitchToStopped();
                    break;
            }

            // This runs after the switch, and the switch may already have called SwitchToStopped.
            // For example, an empty DDM address leads to SwitchToStopped, which sets
            // currentRequest to null, so the null test is needed and the result is then false.
            // Automatic reconnection is also off when any detail is missing or when the ad hoc
            // domain is selected.
            reconnectAutomatically = currentRequest != null && currentRequest.HasAllDetails() && !currentRequest.SelectedDomainName.Equals(AdHocDomainExtensions.PreferredAdHocName, StringComparison.Ordinal);

            UpdateReconnectionAvailability();
        }

        /// <summary>
        /// Update for the check if Reset or Connect are available
        /// </summary>
        private static void UpdateReconnectionAvailability()
        {
            // The reconnect control is usable only when automatic reconnection is off or used up,
            // and the handler is neither Connected nor Reconnecting. The conditional operator
            // binds last, so the whole && chain is the condition.
            var result = (!reconnectAutomatically || reconnectionAttempts == MaxReconnectionAttempts) && DanteAPI.DomainHandler.State != DanteFacade.Domains.DomainHandlerState.Connected && DanteAPI.DomainHandler.State != DanteFacade.Domains.DomainHandlerState.Reconnecting ? InputValidity.InputValid : InputValidity.InputInvalid;

            attemptReconnection.SetInputValidity(result);
        }

        /// <summary>
        /// Requests disconnection from the DDM
        /// </summary>
        private static void RequestDisconnect()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting disconnect");
            // The state and its entry time are set before the request is sent. A callback that
            // arrives at once is therefore queued while the machine is already waiting for it, and
            // the timeout runs from the moment of sending.
            SwitchToState(State.RequestingDisconnect);
            DanteAPI.DomainHandler.RequestDisconnect(new DanteFacade.Domains.DomainHandlerRequest { Callback = DisconnectRequestCallback });
        }

        /// <summary>
        /// Disconnect request callback
        /// </summary>
        /// <param name="request">The completed request.</param>
        private static void DisconnectRequestCallback(DanteFacade.Domains.DomainHandlerRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "DomainHandlerRequestCallback");
            // Callbacks only queue the completed request. The state is moved forward only on the
            // state machine thread, by WaitForResponse.
            responses.Enqueue(new RequestHolder(request));
        }

        /// <summary>
        /// Sets the DDM to be managed manually
        /// </summary>
        private static void RequestSetManualDdm()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting set manual DDM");
            // currentRequest is null after a stop, and the null-conditional access then gives
            // null. That counts as missing, and the machine stops.
            string ddmNameOrIpAddress = currentRequest?.DdmNameOrIpAddress;

            if (!string.IsNullOrEmpty(ddmNameOrIpAddress))
            {
                SwitchToState(State.RequestingSetManualDdm);
                DanteAPI.DomainHandler.RequestSetManualDdm(new DanteFacade.Domains.SetManualDdmRequest(ddmNameOrIpAddress, DdmSessionPort) { Callback = SetManualDdmRequestCallback });
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot set manual DDM without all data. Stopping.", currentState);
                SwitchToStopped();
            }
        }

        /// <summary>
        /// SetManualDdm request callback
        /// </summary>
        /// <param name="request">The completed request.</param>
        private static void SetManualDdmRequestCallback(DanteFacade.Domains.SetManualDdmRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SetManualDdmRequestCallback");
            responses.Enqueue(new RequestHolder(request));
        }

        /// <summary>
        /// Initiates connection to the DDM
        /// </summary>
        private static void RequestInitiateConnection()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting initiate connection");
            string userName = currentRequest?.UserName;
            string userPassword = currentRequest?.UserPassword;

            // A missing name or password stops the pass after the DDM has already been set, so the
            // handler stays disconnected.
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(userPassword))
            {
                SwitchToState(State.RequestingInitiateConnection);
                DanteAPI.DomainHandler.RequestInitiateConnection(new DanteFacade.Domains.InitiateConnectionRequest(userName, userPassword) { Callback = InitiateConnectionRequestCallback });
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot initiate connection without all data ({1}, {2}). Stopping.", currentState, !string.IsNullOrEmpty(userName), !string.IsNullOrEmpty(userPassword));
                SwitchToStopped();
            }
        }

        /// <summary>
        /// InitiateConnection request callback
        /// </summary>
        /// <param name="request">The completed request.</param>
        private static void InitiateConnectionRequestCallback(DanteFacade.Domains.InitiateConnectionRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "InitiateConnectionRequestCallback");
            responses.Enqueue(new RequestHolder(request));
        }

        /// <summary>
        /// Selects the domain for the DDM
        /// </summary>
        private static void RequestSetCurrentDomain()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting set current domain");
            string selectedDomainName = currentRequest?.SelectedDomainName;

            if (!string.IsNullOrEmpty(selectedDomainName))
            {
                SwitchToState(State.RequestingSetCurrentDomain);

                // Ad hoc names are sent as the AdHoc UUID, not as a name.
                if (selectedDomainName.IsAdHocDomainName())
                {
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(new DanteFacade.Domains.SetCurrentDomainRequest(DanteFacade.Domains.DanteDomainUuid.AdHoc) { Callback = SetCurrentDomainRequestCallback });
                }
                else
                {
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(new DanteFacade.Domains.SetCurrentDomainRequest(selectedDomainName) { Callback = SetCurrentDomainRequestCallback });
                }
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot set current domain without all data. Stopping.", currentState);
                SwitchToStopped();
            }
        }

        /// <summary>
        /// SetCurrentDomain request callback
        /// </summary>
        /// <param name="request">The completed request.</param>
        private static void SetCurrentDomainRequestCallback(DanteFacade.Domains.SetCurrentDomainRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SetCurrentDomainRequestCallback");

            // The response is queued before the display is updated. An empty name in a successful
            // reply is shown as the ad hoc name.
            responses.Enqueue(new RequestHolder(request));

            if (request.WasSuccessful)
            {
                if (!string.IsNullOrEmpty(request.DomainName))
                {
                    currentDomain.SendValue(request.DomainName);
                }
                else
                {
                    currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
                }
            }
        }

        /// <summary>
        /// Waits for the response to a request and moves to the next state
        /// </summary>
        /// <typeparam name="T">Type of the request waited for</typeparam>
        /// <param name="nextState">The state to move to on success.</param>
        private static void WaitForResponse<T>(State nextState)
        {
            RequestHolder response = null;

            // Every queued response is dequeued but only the last one is kept. Earlier responses
            // are thrown away, so the step is decided by whichever callback arrived most recently.
            while (responses.Count > 0 && responses.TryDequeue(out response))
            {
            }

            if (response != null)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "WaitForResponse got {0}", response.Request);
                // The response has to be of the type this step waits for and also successful. A
                // response of any other type, such as a late callback from an earlier step, is
                // treated as a failure and ends the pass.
                if (response.Request is T && response.Request.WasSuccessful)
                {
                    // Stopped is reached only through SwitchToStopped, so currentRequest and any
                    // queued responses are cleared along with the state change.
                    if (nextState == State.Stopped)
                    {
                        SwitchToStopped();
                    }
                    else
                    {
                        SwitchToState(nextState);
                    }
                }
                else
                {
                    // Any failed or unexpected response ends the pass. Retrying is left to the
                    // automatic reconnection in the Stopped branch.
                    traceSource.TraceEvent(TraceEventType.Error, 0, "State {0} request failed ({1}). Stopping.", currentState, response.Request);
                    SwitchToStopped();
                }
            }
            else
            {
                CheckForTimeout();
            }
        }

        /// <summary>
        /// Stops the state machine if it has been too long in the current state, otherwise waits.
        /// </summary>
        private static void CheckForTimeout()
        {
            // Every Requesting and Awaiting state stops after more than StateTimeout (10000 ms).
            // At WaitTime of 1000 ms that is about ten polls.
            if (TimeInCurrentState > StateTimeout)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Timed out in state {0}. Stopping.", currentState);
                SwitchToStopped();
                return;
            }

            Thread.Sleep(WaitTime);
        }

        /// <summary>
        /// Switches to stopped state
        /// </summary>
        private static void SwitchToStopped()
        {
            // Once currentRequest is cleared, any later step method sees null details and stops
            // instead of sending a request.
            currentRequest = null;
            ClearResponses();
            SwitchToState(State.Stopped);
        }

        /// <summary>
        /// Discards all received responses.
        /// </summary>
        private static void ClearResponses()
        {
            RequestHolder response;

            // This empties the queue completely. A callback that arrives during or after the loop
            // is kept.
            while (!responses.IsEmpty && responses.TryDequeue(out response))
            {
            }
        }

        /// <summary>
        /// Switches to the given state.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void SwitchToState(State state)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Switching to state {0}", state);
            currentState = state;

            // The timeout clock restarts on every switch, including a switch to the same state.
            stateEnteredTime = Environment.TickCount;
        }

        #endregion

        /// <summary>
        /// A request to begin the state machine, with the settings captured at that time
        /// </summary>
        private class StateMachineRequest
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="StateMachineRequest"/> class.
            /// </summary>
            /// <param name="beginReason">The reason to begin.</param>
            /// <param name="ddmNameOrIpAddress">The DDM name or IP address.</param>
            /// <param name="userName">The user name.</param>
            /// <param name="userPassword">The user password.</param>
            /// <param name="selectedDomainName">The selected domain name.</param>
            public StateMachineRequest(BeginReason beginReason, string ddmNameOrIpAddress, string userName, string userPassword, string selectedDomainName)
            {
                this.beginReason = beginReason;
                this.ddmNameOrIpAddress = ddmNameOrIpAddress;
                this.userName = userName;
                this.userPassword = userPassword;
                this.selectedDomainName = selectedDomainName;
            }

            /// <summary>
            /// The reason to begin
            /// </summary>
            private readonly BeginReason beginReason;

            /// <summary>
            /// Gets the BeginReason.
            /// </summary>
            public BeginReason BeginReason { get { return beginReason; } }

            /// <summary>
            /// The ddm name or IP address
            /// </summary>
            private readonly string ddmNameOrIpAddress;

            /// <summary>
            /// Gets the DdmNameOrIpAddress.
            /// </summary>
            public string DdmNameOrIpAddress { get { return ddmNameOrIpAddress; } }

            /// <summary>
            /// The user name
            /// </summary>
            private readonly string userName;

            /// <summary>
            /// Gets the user name.
            /// </summary>
            public string UserName { get { return userName; } }

            /// <summary>
            /// The user password
            /// </summary>
            private readonly string userPassword;

            /// <summary>
            /// Gets the user password.
            /// </summary>
            public string UserPassword { get { return userPassword; } }

            /// <summary>
            /// The selected domain name
            /// </summary>
            private readonly string selectedDomainName;

            /// <summary>
            /// Gets the selected name of the domain.
            /// </summary>
            public string SelectedDomainName { get { return selectedDomainName; } }

            /// <summary>
            /// Determines whether [has DDM name or IP address].
            /// </summary>
            /// <returns>
            ///   <c>true</c> if a DDM name or IP address is present; otherwise, <c>false</c>.
            /// </returns>
            public bool HasDdmNameOrIpAddress()
            {
                return !string.IsNullOrEmpty(DdmNameOrIpAddress);
            }

            /// <summary>
            /// Determines whether [has user name and password].
            /// </summary>
            /// <returns>
            ///   <c>true</c> if a user name and password are present; otherwise, <c>false</c>.
            /// </returns>
            public bool HasUserNameAndPassword()
            {
                return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(UserPassword);
            }

            /// <summary>
            /// Determines whether this instance has everything.
            /// </summary>
            /// <returns>
            ///   <c>true</c> if this instance has everything; otherwise, <c>false</c>.
            /// </returns>
            public bool HasAllDetails()
            {
                // The same rule as HaveAllDetails, applied to the values captured in this request
                // rather than the live settings.
                return HasDdmNameOrIpAddress() && HasUserNameAndPassword();
            }
        }

        /// <summary>
        /// Holds a completed request so it can be queued.
        /// </summary>
        private class RequestHolder
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="RequestHolder"/> class.
            /// </summary>
            /// <param name="request">The request.</param>
            public RequestHolder(DanteFacade.Request request)
            {
                this.request = request;
            }

            /// <summary>
            /// The request
            /// </summary>
            private readonly DanteFacade.Request request;

            /// <summary>
            /// Gets the request.
            /// </summary>
            public DanteFacade.Request Request { get { return request; } }
        }
    }
}
