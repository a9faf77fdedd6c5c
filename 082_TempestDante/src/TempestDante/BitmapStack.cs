using CmdArgsDelegate = PRIRORA.CmdInterp.CmdArgsDelegate;
using CmdDelegate = PRIRORA.CmdInterp.CmdDelegate;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Domains;
using LedColourType = PRIRORA.NetworkTypes.LedColourType;
using LedStatus = PRIRORA.NetworkTypes.LedStatus;
using Request = DanteFacade.Request;
using ReadonlyLedAssignerFunction = PRIRORA.AssignerLib.ReadonlyLedAssignerFunction;
using ReadonlyStringAssignerFunction = PRIRORA.AssignerLib.ReadonlyStringAssignerFunction;
using ReadonlyStringListAssignerFunction = PRIRORA.AssignerLib.ReadonlyStringListAssignerFunction;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.DanteDotNet;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using StringListValueEventArgs = PRIRORA.NetworkTypes.StringListValueEventArgs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TextValueEventArgs = PRIRORA.NetworkTypes.TextValueEventArgs;

namespace TempestDante
{
    /// <summary>
    /// Drives the connection to a Dante Domain Manager and the selection of a Dante domain.
    /// </summary>
    internal static class BitmapStack
    {
        #region Constants

        /// <summary>
        /// The number of milliseconds the state machine thread sleeps between checks.
        /// </summary>
        private const int PollIntervalMs = 1000;

        /// <summary>
        /// The port used to connect to the Dante Domain Manager.
        /// </summary>
        private const ushort DdmPort = 8443;

        private static readonly SeverityTraceSource Tr =
            new SeverityTraceSource("DanteDomains", SourceLevels.Information);

        #endregion

        /// <summary>
        /// The reason borne along with a <see cref="BeginStateMachine"/> request, informing the
        /// state machine thread why a pass is being requested.
        /// </summary>
        private enum BeginReason
        {
            /// <summary>When the system has finished initialising.</summary>
            SystemInitialised,

            /// <summary>When it is detected the DDM has disconnected.</summary>
            DdmDisconnected,

            /// <summary>
            /// When the user has changed the DDM Name / IP Address configuration setting.
            /// </summary>
            DdmNameOrIpAddressChanged,

            /// <summary>
            /// When the user has changed the User Name and / or User Password configuration 
            /// settings.
            /// </summary>
            UserNameOrPasswordChanged,

            /// <summary>
            /// When the user has changed the Selected Domain configuration setting.
            /// </summary>
            SelectedDomainChanged,

            /// <summary>
            /// When the user has requested the driver to reconnect to the DDM.
            /// </summary>
            ReconnectionRequested
        }

        /// <summary>
        /// A transfer class used to send state machine data to the state machine thread.
        /// </summary>
        private class StateMachineData
        {
            /// <summary>
            /// Creates a new <see cref="StateMachineData"/> object.
            /// </summary>
            /// <param name="beginReason">The begin reason.</param>
            /// <param name="ddmNameOrIpAddress">
            /// The Dante Domain Manager address.
            /// </param>
            /// <param name="userName">The Dante Domain Manager username.</param>
            /// <param name="userPassword">The Dante Domain Manager password.</param>
            /// <param name="selectedDomainName">The selected Dante Domain.</param>
            public StateMachineData(
                BeginReason beginReason,
                string ddmNameOrIpAddress,
                string userName,
                string userPassword,
                string selectedDomainName)
            {
                BeginReason = beginReason;
                DdmNameOrIpAddress = ddmNameOrIpAddress;
                UserName = userName;
                UserPassword = userPassword;
                SelectedDomainName = selectedDomainName;
            }

            /// <summary>
            /// The reason why the state machine thread has been requested to act.
            /// </summary>
            public BeginReason BeginReason { get; }

            /// <summary>
            /// The Dante Domain Manager address.
            /// </summary>
            public string DdmNameOrIpAddress { get; }

            /// <summary>
            /// The Dante Domain Manager username.
            /// </summary>
            public string UserName { get; }

            /// <summary>
            /// The Dante Domain Manager password.
            /// </summary>
            public string UserPassword { get; }

            /// <summary>
            /// The currently selected Dante Domain.
            /// </summary>
            public string SelectedDomainName { get; }

            /// <summary>
            /// Returns a <see cref="bool"/> that indicates whether the data has a valid
            /// Dante Domain Manager address or not.
            /// </summary>
            /// <returns></returns>
            public bool HasDdmNameOrIpAddress()
            {
                // An empty address counts as missing as well as a null one.
                return !string.IsNullOrEmpty(DdmNameOrIpAddress);
            }

            /// <summary>
            /// Returns a <see cref="bool"/> that indicates whether the data has valid
            /// Dante Domain Manager credentials or not.
            /// </summary>
            /// <returns></returns>
            public bool HasCredentials()
            {
                // Both credentials must be non-empty for automatic reconnection to be intended.
                return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(UserPassword);
            }

            /// <summary>
            /// Returns a <see cref="bool"/> that indicates whether all required data has been
            /// provided or not.
            /// </summary>
            /// <returns></returns>
            public bool IsComplete()
            {
                return HasDdmNameOrIpAddress() && HasCredentials();
            }
        }

        /// <summary>
        /// A transfer class used to pass a DDM response to the state machine thread.
        /// </summary>
        private class DdmResponse
        {
            /// <summary>
            /// Creates a new <see cref="DdmResponse"/> object.
            /// </summary>
            /// <param name="request">The completed request.</param>
            public DdmResponse(Request request)
            {
                Request = request;
            }

            /// <summary>
            /// The completed request.
            /// </summary>
            public Request Request { get; }
        }

        /// <summary>
        /// A queue to store state machine requests in whilst it is executing one.
        /// </summary>
        private static readonly ConcurrentQueue<StateMachineData> Queue =
            new ConcurrentQueue<StateMachineData>();

        /// <summary>
        /// A queue to store DDM responses in for the state machine thread.
        /// </summary>
        private static readonly ConcurrentQueue<DdmResponse> DdmResponseQueue =
            new ConcurrentQueue<DdmResponse>();

        /// <summary>The state the state machine thread is currently in.</summary>
        private enum State
        {
            /// <summary>
            /// Indicates the state machine is not running because it has no requests.
            /// </summary>
            Stopped,

            /// <summary>
            /// Indicates the state machine has begun a pass with a request and wants to disconnect 
            /// from the Dante Domain Manager.
            /// </summary>
            RequestingDisconnect,

            /// <summary>
            /// Indicates the state machine is waiting for the Dante Domain Manager <see 
            /// cref="DomainHandler"/> to disconnect from the DDM before moving onto setting the 
            /// manual DDM.
            /// </summary>
            AwaitingDisconnect,

            /// <summary>
            /// Indicates the state machine wants to set the driver's DDM to manual.
            /// </summary>
            RequestingSetManualDdm,

            /// <summary>
            /// Indicates the state machine is waiting for the DDM <see cref="DomainHandler"/> to
            /// be ready before moving onto initiating the connection.
            /// </summary>
            AwaitingSetManualDdm,

            /// <summary>
            /// Indicates the state machine wants to connect to the DDM.
            /// </summary>
            RequestingInitiateConnection,

            /// <summary>
            /// Indicates the state machine is waiting for the DDM <see cref="DomainHandler"/> to
            /// connect to the DDM before moving onto selecting the domain.
            /// </summary>
            AwaitingInitiateConnection,

            /// <summary>
            /// Indicates the state machine wants to set the Dante domain to the currently selected
            /// domain.
            /// </summary>
            RequestingSetCurrentDomain
        }

        /// <summary>The state the state machine is currently in.</summary>
        private static State CurrentState = State.Stopped;

        /// <summary>
        /// The data of the state machine pass currently being processed.
        /// </summary>
        private static StateMachineData CurrentData;

        /// <summary>
        /// Whether the last pass had all the data needed to reconnect automatically to a managed
        /// domain.
        /// </summary>
        private static bool IntendingToReconnect;

        /// <summary>
        /// A counter for the number of reconnection attempts so far.
        /// </summary>
        private static int ReconnectionAttemptsSoFar;

        /// <summary>
        /// The maximum number of reconnect attempts to perform after a disconnection before
        /// giving up until further user interaction.
        /// </summary>
        private const int MaxReconnectAttemptsAfterDisconnection = 5;

        /// <summary>
        /// Retrieves the total number of ticks that have elapsed since the machine state last
        /// changed.
        /// </summary>
        private static int MachineStateElapsed
        {
            // Subtracting TickCount values stays correct across the sign wrap of
            // Environment.TickCount, because the integer difference wraps back to the true elapsed
            // span for intervals shorter than about 24.8 days.
            get { return Environment.TickCount - MachineTimestamp; }
        }

        /// <summary>
        /// A <see cref="int"/> using Environment.TickCount to indicate the timestamp at which the
        /// current state machine state was switched to.
        /// </summary>
        private static int MachineTimestamp = 0;

        /// <summary>
        /// The maximum number of ticks with the state machine in any state allowed.
        /// </summary>
        private const int MaxStateMachineTicks = 10000;

        /// <summary>
        /// Returns whether the data (manual DDM address) for manual DDM selection is
        /// available or not.
        /// </summary>
        private static bool HasManualDdmData()
        {
            // Reads the live setting, not a pass snapshot, so this reflects values that may have
            // changed since the last pass was queued.
            return !string.IsNullOrEmpty(DdmNameOrIpAddress.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Returns whether the data (username and password) for connection to the DDM is available
        /// or not.
        /// </summary>
        private static bool HasInitiateConnectionData()
        {
            return !string.IsNullOrEmpty(UserName.CurrentTextValue.TxtValue)
                   && !string.IsNullOrEmpty(UserPassword.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Returns whether all the required data is available to be able to configure the state
        /// machine or not.
        /// </summary>
        /// <returns></returns>
        private static bool HasRequiredData()
        {
            return HasManualDdmData() && HasInitiateConnectionData();
        }

        /// <summary>
        /// A private helper method to print the various begin reasons to the console.
        /// </summary>
        private static void LogBeginReasons()
        {
            Console.WriteLine(@"Begin reasons are:");

            foreach (string beginReasonName in Enum.GetNames(typeof(BeginReason)))
            {
                Console.WriteLine(beginReasonName);
            }
        }

        /// <summary>
        /// Prints the currently selected domain name to the console.
        /// </summary>
        private static void PrintRequestedDomain()
        {
            Console.WriteLine(@"Requested domain: {0}", 
                SelectedDomain.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Sets the currently selected domain name to the user-entered value.
        /// </summary>
        /// <param name="args">The interpreter arguments.</param>
        private static void SetRequestedDomain(UserArgumentValues args)
        {
            // With no Name argument, the command does nothing.
            if (args.GetValueForArgument("Name", out string name))
            {
                Console.WriteLine(@"Setting requested domain to {0}", name);

                SelectedDomain.SetValue(
                    new TextValueEventArgs(name),
                    false);
            }
        }

        /// <summary>
        /// Starts the state machine in a pass with the user-entered reason.
        /// </summary>
        /// <param name="args">The interpreter arguments.</param>
        private static void BeginStateMachine(UserArgumentValues args)
        {
            // The reason must match a BeginReason name; otherwise the valid names are listed and
            // nothing is queued.
            if (!args.GetValueForArgument("BeginReason", out string userInput) ||
                !Enum.TryParse(userInput, out BeginReason beginReason))
            {
                Console.WriteLine(@"Unhandled begin reason.");
                LogBeginReasons();
                return;
            }

            Console.WriteLine(@"Beginning state machine with {0}", beginReason);
            RequestBeginStateMachine(beginReason);
        }

        /// <summary>
        /// Registers the Dante domains driver interpreter commands.
        /// </summary>
        private static void RegisterCommands()
        {
            CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel(
                "DanteDomains",
                "The Tempest Dante class that drives the base Dante domains functionality.");
            level.AddCmd(
                new Cmd(
                    "PrintRequestedDomain",
                    "Prints the domain that the user wants to connect to.",
                    PrintRequestedDomain));
            level.AddCmd(
                new Cmd(
                    "SetRequestedDomain",
                    "Sets the domain that the user wants to connect to.",
                    SetRequestedDomain,
                    new MandatoryArgument("Name", "The name of the domain to request")));
            level.AddCmd(
                new Cmd(
                    "BeginStateMachine",
                    "Begins a state machine pass with a given reason.",
                    BeginStateMachine,
                    new MandatoryArgument("BeginReason", "The reason to begin the state machine pass.")));
        }

        /// <summary>
        /// Called once the system has finished initialisation.
        /// </summary>
        public static void OnPostLoad()
        {
            // Every handler state change refreshes the LED, the description and the reconnect
            // button.
            DanteAPI.DomainHandler.StateChanged += (sender, e) => DisplayOutputs();
            DisplayOutputs();
            // Changes to domain data trigger fresh queries for the domain list and the current
            // domain.
            DanteAPI.DomainHandler.DomainDataChanged += (sender, e) => ListenControls();

            // The thread starts before the settings are read and the save handlers are hooked up.
            // It only reads queued snapshots, and none are queued until later in this method.
            Thread stateMachineThread = new Thread(StateMachineThreadMethod)
                {IsBackground = true, Name = "Dante Domains State Machine Thread", Priority = ThreadPriority.Normal};
            ThreadManager.Add(stateMachineThread);
            stateMachineThread.Start();

            // Extract current configuration settings
            DdmNameOrIpAddress.ExtractConfigData();
            UserName.ExtractConfigData();
            UserPassword.ExtractConfigData();
            SelectedDomain.ExtractConfigData();

            DdmNameOrIpAddress.SaveCalled += OnDdmNameOrIpAddressSaveCalled;
            UserName.SaveCalled += OnUserNameSaveCalled;
            UserPassword.SaveCalled += OnUserPasswordSaveCalled;
            SelectedDomain.SaveCalled += OnSelectedDomainSaveCalled;

            // Start-up blocks the caller for up to 20000 ms while the first pass runs. The wait
            // ends when the handler is Normal and the state machine has stopped, or when the time
            // runs out.
            if (HasRequiredData())
            {
                int startTick = Environment.TickCount;
                RequestBeginStateMachine(BeginReason.SystemInitialised);
                // The wait uses TickCount differences, so it survives the counter wrapping.
                while ((DanteAPI.DomainHandler.State != DomainHandlerState.Normal 
                        || CurrentState != State.Stopped) && Environment.TickCount - startTick < 20000)
                {
                    Thread.Sleep(PollIntervalMs);
                }

                // Reaching the time limit is not fatal; the session carries on unmanaged, and the
                // background thread keeps handling any later passes.
                if (DanteAPI.DomainHandler.State == DomainHandlerState.Normal)
                {
                    Tr.TraceInformation("Connected to DDM in {0} ms.",
                        Environment.TickCount - startTick);
                }
                else
                {
                    Tr.TraceEvent(TraceEventType.Error, 0,
                        "Unable to connect to DDM in {0} ms. Session will continue in unmanaged domain.",
                        Environment.TickCount - startTick);
                }
            }


            // Console commands are registered only after the start-up wait, so they are
            // unavailable for up to 20 seconds.
            RegisterCommands();
        }

        private static void OnDdmNameOrIpAddressSaveCalled(object source, string value)
        {
            // Changing the DDM address resets the selected domain to the preferred ad hoc name
            // before queuing the pass, so a domain name from the old DDM is not requested on the
            // new one.
            SelectedDomain.SetValue(
                new TextValueEventArgs(AdHocDomainExtensions.PreferredAdHocName), false);
            RequestBeginStateMachine(BeginReason.DdmNameOrIpAddressChanged);
        }

        private static void OnUserNameSaveCalled(object source, string value)
        {
            // Saving a new user name resets the password to its initial value and queues no pass.
            // A pass is queued only once the password is saved.
            UserPassword.SetValue(UserPassword.InitValue, false);
        }

        private static void OnUserPasswordSaveCalled(object source, string value)
        {
            RequestBeginStateMachine(BeginReason.UserNameOrPasswordChanged);
        }

        private static void OnSelectedDomainSaveCalled(object source, string value)
        {
            RequestBeginStateMachine(BeginReason.SelectedDomainChanged);
        }

        #region FunctionDefinitions

        /// <summary>
        /// The Dante Domain Manager Name or IP Address, used to connect to the Dante Domain
        /// Manager.
        /// </summary>
        private static readonly XmlFileSettings DdmNameOrIpAddress = 
            new XmlFileSettings(
                new FunctionId("DanteDomains.DdmNameOrIpAddress",
                    AssignerRegularity.TwentyFivefps,
                    AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                    0)
                ,string.Empty,
                new string[]
                {
                    "DdmN",
                    "DDM Name/IP Address"
                });

        /// <summary>
        /// The Dante Domain Manager Port used to connect to the Dante Domain Manager.
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction Port =
            new ReadonlyStringAssignerFunction("DanteDomains.DdmPort",
                AssignerRegularity.TwentyFivefps,
                AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                0,
                DdmPort.ToString(),
                null);

        /// <summary>
        /// An LED showing the current domain handler state.
        /// </summary>
        private static readonly ReadonlyLedAssignerFunction DomainHandlerStateLed =
            new ReadonlyLedAssignerFunction("DanteDomains.DomainHandlerState",
                AssignerRegularity.TwentyFivefps,
                AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                0,
                LedStatus.Low,
                null,
                LedColourType.Grey);

        /// <summary>
        /// Description of the current state.  This will show the current number if the state is
        /// unknown.
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction DomainHandlerStateDescription =
            new ReadonlyStringAssignerFunction("DanteDomains.DomainHandlerStateDescription",
                AssignerRegularity.TwentyFivefps,
                AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                0,
                "Disconnected",
                null);

        /// <summary>
        /// The Dante Domain Manager Username, used to authenticate with the Dante Domain
        /// Manager.
        /// </summary>
        private static readonly XmlFileSettings UserName =
            new XmlFileSettings(
                new FunctionId("DanteDomains.UserName",
                    AssignerRegularity.TwentyFivefps,
                    AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                    0),
                string.Empty,
                new string[]
                {
                    "UsrN",
                    "User Name"
                });

        /// <summary>
        /// The Dante Domain Manager Password, used to authenticate with the Dante Domain
        /// Manager.
        /// </summary>
        private static readonly PasswordFileSettings UserPassword =
            new PasswordFileSettings(
                new FunctionId("DanteDomains.UserPassword",
                    AssignerRegularity.TwentyFivefps,
                    AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                    0),
                string.Empty,
                new string[]
                {
                    "UsrP",
                    "User Password"
                });

        /// <summary>
        /// A list of the names of domains which are available to connect to.
        /// </summary>
        private static readonly List<string> AvailableDomains_Data = new List<string>();
        private static readonly ReadonlyStringListAssignerFunction AvailableDomains =
            new ReadonlyStringListAssignerFunction("DanteDomains.AvailableDomains",
                AssignerRegularity.TwentyFivefps,
                AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                0,
                new StringListValueEventArgs(AvailableDomains_Data),
                null);

        /// <summary>
        /// The Dante domain that requested to connect to next.
        /// </summary>
        private static readonly XmlFileSettings SelectedDomain =
            new XmlFileSettings(
                new FunctionId("DanteDomains.SelectedDomain",
                    AssignerRegularity.TwentyFivefps,
                    AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                    0),
                AdHocDomainExtensions.PreferredAdHocName,
                new string[]
                {
                    "SelD",
                    "Selected Domain"
                });

        /// <summary>
        /// The domain the driver is currently connected to.
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction CurrentDomain =
            new ReadonlyStringAssignerFunction("DanteDomains.CurrentDomain",
                AssignerRegularity.TwentyFivefps,
                AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                0,
                AdHocDomainExtensions.PreferredAdHocName,
                null);

        /// <summary>
        /// An assigner attached to the Reconnect LED button trigger, that allows the user to
        /// attempt reconnection to the DDM.
        /// </summary>
        private static readonly LedEventTriggerSwitchAssignerFunction AttemptReconnection =
            new LedEventTriggerSwitchAssignerFunction(
                "DanteDomains.AttemptReconnection",
                AssignerRegularity.TwentyFivefps,
                AssignerRegularityHelper.Min(AssignerRegularity.TwentyFivefps),
                0,
                new[]
                {
                    "Recon",
                    "Reconnect"
                },
                OnReconnectTriggered,
                LedStatus.High,
                LedStatus.Low);

        #endregion

        #region Output Updates

        /// <summary>
        /// This is the delegate method to update send the new Dante Domains information to the 
        /// Tempest UI.  This is done when the DomainHandler signals a state change.
        /// </summary>
        private static void DisplayOutputs()
        {
            DomainHandlerState currentControllerState = DanteAPI.DomainHandler.State;
            switch (currentControllerState)
            {
                case DomainHandlerState.Updating:
                    DomainHandlerStateLed.SendToDisplays(
                        LedValueEventArgs.Create(LedStatus.LowFlashing,
                            LedColourType.Green, LedColourType.Grey));
                    break;
                case DomainHandlerState.Normal:
                    DomainHandlerStateLed.SendToDisplays(
                        LedValueEventArgs.Create(LedStatus.High,
                            LedColourType.Green, LedColourType.Grey));
                    break;
                default:
                    DomainHandlerStateLed.SendToDisplays(
                        LedValueEventArgs.Create(LedStatus.High,
                            LedColourType.Red, LedColourType.Grey));
                    break;
            }

            DomainHandlerStateDescription.SendValue(currentControllerState.ToString());

            // Only NotConnected clears the domain list and the current domain. Other non-Normal
            // states leave the last shown values in place.
            if (currentControllerState == DomainHandlerState.NotConnected)
            {
                AvailableDomains.SendValue(AvailableDomains_Data);
                CurrentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }

            ListenReconnect();
        }

        /// <summary>
        /// Updates the domains driver outputs.
        /// </summary>
        private static void ListenControls()
        {
            RequestDomainData();
            RequestCurrentDomainInfo();
        }

        /// <summary>
        /// Requests the latest domain data.
        /// </summary>
        private static void RequestDomainData()
        {
            // Outside Normal, no query is made and the stored list is shown instead.
            if (DanteAPI.DomainHandler.State == DomainHandlerState.Normal)
            {
                DanteAPI.DomainHandler.RequestGetDomainData(new GetDomainDataRequest
                {
                    Callback = req =>
                    {
                        if (req.WasSuccessful)
                        {
                            // Null domain data falls back to the shared AvailableDomains_Data
                            // list. Sorting then works on that shared list in place.
                            List<string> domainNames = req.DomainData?
                                .Select(d => d.GetCheckedName()).ToList();
                            if (domainNames == null)
                            {
                                domainNames = AvailableDomains_Data;
                            }

                            domainNames.Sort();
                            AvailableDomains.SendValue(domainNames);
                        }
                    }
                });
            }
            else
            {
                AvailableDomains.SendValue(AvailableDomains_Data);
            }
        }

        /// <summary>
        /// Requests the current domain information.
        /// </summary>
        private static void RequestCurrentDomainInfo()
        {
            if (DanteAPI.DomainHandler.State == DomainHandlerState.Normal)
            {
                DanteAPI.DomainHandler.RequestGetCurrentDomainInfo(new GetCurrentDomainInfoRequest
                {
                    Callback = req =>
                    {
                        if (req.WasSuccessful)
                        {
                            // A successful reply with no current domain information is shown as
                            // the preferred ad hoc name.
                            string currentDomainName = 
                                req.CurrentDomainInfo?.GetCheckedName() 
                                ?? AdHocDomainExtensions.PreferredAdHocName;
                            CurrentDomain.SendValue(currentDomainName);
                        }
                    }
                });
            }
            else
            {
                CurrentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }
        }

        #endregion

        #region State Machine Processing

        /// <summary>
        /// This delegate method will process the requests placed on the delegate queue by the user,
        /// in a first in - first out basis.
        /// </summary>
        private static void StateMachineThreadMethod()
        {
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    switch (CurrentState)
                    {
                        case State.Stopped:
                            // New passes are held back while the handler is Starting or Updating,
                            // so that a request is not issued in the middle of a handler
                            // transition.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Starting
                                || DanteAPI.DomainHandler.State == DomainHandlerState.Updating)
                            {
                                Thread.Sleep(PollIntervalMs);
                            }
                            else
                            {
                                if (Queue.TryDequeue(out StateMachineData data))
                                {
                                    ProcessBeginStateMachineRequest(data);
                                }
                                else
                                {
                                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Normal)
                                    {
                                        if (IntendingToReconnect)
                                        {
                                            // A retry is requested only when no ConMon client
                                            // exists or the client reports Unavailable. While the
                                            // client is otherwise present, this thread just keeps
                                            // polling.
                                            if (DanteAPI.ConMonClientExists == false
                                                || DanteAPI.ConMonClient.State == ClientState.Unavailable)
                                            {
                                                // At most MaxReconnectAttemptsAfterDisconnection
                                                // automatic retries are queued. The counter is reset
                                                // only by a successful connection or by a pass
                                                // started by the user or at start-up.
                                                if (ReconnectionAttemptsSoFar
                                                    < MaxReconnectAttemptsAfterDisconnection)
                                                {
                                                    Tr.TraceEvent(TraceEventType.Error, 0,
                                                        "DDM is not connected. Requesting reconnection.");
                                                    RequestBeginStateMachine(
                                                        BeginReason.DdmDisconnected);
                                                    // Breaks out of the switch straight away without
                                                    // sleeping, so the queued pass is taken on the next
                                                    // loop iteration.
                                                    break;
                                                }
                                            }
                                        }

                                        // If no reconnection is intended, the ConMon client is
                                        // available or we've reached the maximum number of
                                        // attempts at reconnection, just sleep.
                                        Thread.Sleep(PollIntervalMs);
                                    }
                                    else
                                    {
                                        // If the DomainHandlerState is Normal, just sleep.
                                        Thread.Sleep(PollIntervalMs);
                                    }
                                }
                            }

                            break;
                        case State.RequestingDisconnect:
                            WaitForDisconnectResponse();
                            break;
                        case State.AwaitingDisconnect:
                            // The disconnect is only confirmed once the handler reports
                            // NotConnected. A successful callback alone is not enough.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.NotConnected)
                            {
                                // We've disconnected, move on to setting the manual DDM.
                                RequestSetManualDdm();
                            }
                            else
                            {
                                // Still connected, wait and refresh timeouts.
                                CheckForTimeout();
                            }

                            break;
                        case State.RequestingSetManualDdm:
                            WaitForSetManualDdmResponse();
                            break;
                        case State.AwaitingSetManualDdm:
                            // After the manual DDM is set, the handler is expected to settle back
                            // to NotConnected before a connection is initiated.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.NotConnected)
                            {
                                // Manual DDM set, move on to initiating the connection.
                                RequestInitiateConnection();
                            }
                            else
                            {
                                // Not ready yet, wait and refresh timeouts.
                                CheckForTimeout();
                            }

                            break;
                        case State.RequestingInitiateConnection:
                            WaitForInitiateConnectionResponse();
                            break;
                        case State.AwaitingInitiateConnection:
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Normal)
                            {
                                // We're connected, move on to selecting the domain.
                                ReconnectionAttemptsSoFar = 0;
                                RequestSetCurrentDomain();
                            }
                            else
                            {
                                // Not connected, wait and refresh timeouts.
                                CheckForTimeout();
                            }

                            break;
                        case State.RequestingSetCurrentDomain:
                            WaitForSetCurrentDomainResponse();
                            break;
                        default:
                            // The state enum is fully handled, so this branch is reached only
                            // through an unexpected value. The machine is forced back to Stopped.
                            PriroraAssert.Assert(false, $"Unhandled state ({CurrentState})");
                            StopStateMachine();
                            Thread.Sleep(PollIntervalMs);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Tr.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "StateMachineThread error {0}",
                        ex);

                    // Exceptions are logged and the loop continues unless the process is
                    // configured to terminate on unhandled exceptions. In that case the exception
                    // is rethrown and ends this thread.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Processes the first request on the queue and starts a state machine pass to action it.
        /// </summary>
        /// <param name="data">
        /// A <see cref="StateMachineData"/> object containing all the required data to process the
        /// state machine request.
        /// </param>
        private static void ProcessBeginStateMachineRequest(StateMachineData data)
        {
            Tr.TraceEvent(TraceEventType.Information, 0, "Beginning with {0}",
                data.BeginReason);

            // The pass works from this snapshot, not from the live settings, so edits made during
            // the pass apply only to the pass they queue.
            CurrentData = data;
            // Responses left over from an earlier pass are discarded, so they cannot be taken as
            // answers to this pass's requests.
            DiscardResponseQueue();

            // Determine if any action is needed based upon the reason we've been asked to start.
            switch (data.BeginReason)
            {
                case BeginReason.SystemInitialised:
                case BeginReason.DdmNameOrIpAddressChanged:
                case BeginReason.UserNameOrPasswordChanged:
                    ReconnectionAttemptsSoFar = 0;
                    // When the handler is already Normal, a changed address or credentials first
                    // need a disconnect, so the pass starts at RequestingDisconnect. Otherwise it
                    // goes straight to setting the manual DDM.
                    if (DanteAPI.DomainHandler.State == DomainHandlerState.Normal)
                    {
                        RegisterClientConnection();
                    }
                    else
                    {
                        RequestSetManualDdm();
                    }

                    break;
                case BeginReason.ReconnectionRequested:
                    // A reconnection request while already connected does nothing and leaves the
                    // state Stopped.
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Normal)
                    {
                        ReconnectionAttemptsSoFar = 0;
                        RequestSetManualDdm();
                    }

                    break;
                case BeginReason.DdmDisconnected:
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Normal)
                    {
                        ReconnectionAttemptsSoFar++;
                        // The warning is logged on the final allowed attempt. The Stopped state
                        // queues no further DdmDisconnected passes once the counter reaches the
                        // maximum.
                        if (ReconnectionAttemptsSoFar ==
                            MaxReconnectAttemptsAfterDisconnection)
                        {
                            Tr.TraceEvent(TraceEventType.Warning, 0,
                                "Maximum reconnection attempts reached. Will not try again if this attempt fails.");
                        }

                        RequestSetManualDdm();
                    }

                    break;
                case BeginReason.SelectedDomainChanged:
                    // Already connected means only the domain needs changing. Otherwise the whole
                    // manual DDM sequence runs first.
                    if (DanteAPI.DomainHandler.State == DomainHandlerState.Normal)
                    {
                        RequestSetCurrentDomain();
                    }
                    else
                    {
                        RequestSetManualDdm();
                    }

                    break;
                default:
                    PriroraAssert.Assert(false,
                        $"Unhandled begin reason ({data.BeginReason})");
                    StopStateMachine();
                    break;
            }

            // Automatic reconnection is only intended when the pass had an address, a user name
            // and a password, and the selected domain is not the preferred ad hoc name. This is
            // worked out after the switch, so it reflects this pass's data even if the switch
            // stopped the machine.
            IntendingToReconnect =
                CurrentData != null && CurrentData.IsComplete()
                && !CurrentData.SelectedDomainName.Equals(
                    AdHocDomainExtensions.PreferredAdHocName, StringComparison.Ordinal);

            ListenReconnect();
        }

        /// <summary>
        /// Updates the button's validity state according to the current DDM and state machine
        /// conditions.
        /// </summary>
        private static void ListenReconnect()
        {
            // The reconnect button is enabled only when automatic retries are not expected or have
            // reached their limit, and only when the handler is neither Normal nor Updating.
            bool canReconnect =
                (!IntendingToReconnect
                 || ReconnectionAttemptsSoFar == MaxReconnectAttemptsAfterDisconnection)
                && DanteAPI.DomainHandler.State != DomainHandlerState.Normal
                && !(DanteAPI.DomainHandler.State == DomainHandlerState.Updating);
            AttemptReconnection.SetInputValidity(
                canReconnect ? InputValidity.Valid : InputValidity.Invalid, true);
        }

        /// <summary>
        /// Sets the state to RequestingDisconnect and requests a disconnection from the DDM.
        /// </summary>
        private static void RegisterClientConnection()
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "Requesting disconnect");
            SwitchState(State.RequestingDisconnect);

            DanteAPI.DomainHandler.RequestDisconnect(new DomainHandlerRequest
                {Callback = StoreResponse});
        }

        /// <summary>
        /// Sets the state to RequestingSetManualDdm and requests the manual DDM to be set.
        /// </summary>
        private static void RequestSetManualDdm()
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "Requesting set manual DDM");
            
            // A missing address or pass data stops the pass, not throwing, so the thread returns
            // to Stopped.
            string ddmNameOrIpAddress = CurrentData?.DdmNameOrIpAddress;

            if (!string.IsNullOrEmpty(ddmNameOrIpAddress))
            {
                SwitchState(State.RequestingSetManualDdm);

                DanteAPI.DomainHandler.RequestSetManualDdm(
                    new SetManualDdmRequest(ddmNameOrIpAddress, DdmPort)
                        {Callback = StoreResponse});
            }
            else
            {
                Tr.TraceEvent(TraceEventType.Verbose, 0,
                    "State {0} cannot set manual DDM without all data. Stopping.",
                    CurrentState);
                StopStateMachine();
            }
        }

        /// <summary>
        /// Sets the state to RequestingInitiateConnection and requests a connection to the DDM.
        /// </summary>
        private static void RequestInitiateConnection()
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "Requesting initiate connection");

            string username = CurrentData?.UserName;
            string password = CurrentData?.UserPassword;

            // Both the user name and the password must be non-empty; the log records which one was
            // present, without recording their values.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                SwitchState(State.RequestingInitiateConnection);

                DanteAPI.DomainHandler.RequestInitiateConnection(
                    new InitiateConnectionRequest(username, password)
                        {Callback = StoreResponse});
            }
            else
            {
                Tr.TraceEvent(TraceEventType.Verbose, 0,
                    "State {0} cannot initiate connection without all data ({1}, {2}). Stopping.",
                    CurrentState,
                    !string.IsNullOrEmpty(username), !string.IsNullOrEmpty(password));
                StopStateMachine();
            }
        }

        /// <summary>
        /// Sets the state to RequestingSetCurrentDomain and requests the selected domain.
        /// </summary>
        private static void RequestSetCurrentDomain()
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "Requesting set current domain");

            string selectedDomainName = CurrentData?.SelectedDomainName;

            // An empty selected domain stops the pass before any request is sent, leaving the
            // connection made by the earlier steps in place.
            if (!string.IsNullOrEmpty(selectedDomainName))
            {
                SwitchState(State.RequestingSetCurrentDomain);

                // Ad hoc names are sent as the AdHoc UUID, not as a name, because the ad hoc
                // domain is requested by its identifier.
                if (selectedDomainName.IsAdHocDomainName())
                {
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(
                        new SetCurrentDomainRequest(DanteDomainUuid.AdHoc)
                            {Callback = StoreResponse});
                }
                else
                {
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(
                        new SetCurrentDomainRequest(selectedDomainName)
                            {Callback = StoreResponse});
                }
            }
            else
            {
                Tr.TraceEvent(TraceEventType.Verbose, 0,
                    "State {0} cannot set current domain without all data. Stopping.",
                    CurrentState);
                StopStateMachine();
            }
        }

        /// <summary>
        /// Waits for a response to the disconnect request, failing if something unexpected
        /// comes back.
        /// </summary>
        private static void WaitForDisconnectResponse()
        {
            WaitForResponse<DomainHandlerRequest>(State.AwaitingDisconnect);
        }

        /// <summary>
        /// Waits for a response to the SetManualDdm request, failing if something unexpected
        /// comes back.
        /// </summary>
        private static void WaitForSetManualDdmResponse()
        {
            WaitForResponse<SetManualDdmRequest>(State.AwaitingSetManualDdm);
        }

        /// <summary>
        /// Waits for a response to the InitiateConnection request, failing if something
        /// unexpected comes back.
        /// </summary>
        private static void WaitForInitiateConnectionResponse()
        {
            WaitForResponse<InitiateConnectionRequest>(State.AwaitingInitiateConnection);
        }

        /// <summary>
        /// Waits for a response to the SetCurrentDomain request, failing if something
        /// unexpected comes back.
        /// </summary>
        private static void WaitForSetCurrentDomainResponse()
        {
            // Setting the current domain is the last step, so a successful response ends the pass
            // instead of moving to a waiting state.
            WaitForResponse<SetCurrentDomainRequest>(State.Stopped);
        }
        
        /// <summary>
        /// Takes the latest response from the DDM response queue.
        /// </summary>
        /// <typeparam name="T">
        /// The type of response to wait for. If a different response type or an unsuccessful
        /// response arrives, the state machine will be stopped.
        /// </typeparam>
        /// <param name="postResponseState">
        /// The state to move to if a response was present.
        /// </param>
        private static void WaitForResponse<T>(State postResponseState)
        {
            DdmResponse response = null;
            // Drains every queued response and keeps only the last one, so older responses are
            // dropped and only the most recent decides success or failure.
            while (DdmResponseQueue.Count > 0 && DdmResponseQueue.TryDequeue(out response))
            {
            }

            if (response != null)
            {
                Tr.TraceEvent(TraceEventType.Verbose, 0,
                    "WaitForResponse got {0}", response.Request);

                // A response of another request type counts as a failure, as does an unsuccessful
                // one, so a late reply from an earlier step stops the pass rather than advancing
                // it.
                if (response.Request is T && response.Request.WasSuccessful)
                {
                    if (postResponseState == State.Stopped)
                    {
                        StopStateMachine();
                    }
                    else
                    {
                        SwitchState(postResponseState);
                    }
                }
                else
                {
                    Tr.TraceEvent(TraceEventType.Error, 0,
                        "State {0} request failed ({1}). Stopping.",
                        CurrentState, response.Request);
                    StopStateMachine();
                }
            }
            else
            {
                CheckForTimeout();
            }
        }

        /// <summary>
        /// Sleeps, or indicates a timeout after MaxStateMachineTicks in the current state and
        /// stops.
        /// </summary>
        private static void CheckForTimeout()
        {
            // With a 10000 ms limit and 1000 ms polls, a state times out after about ten polls;
            // for example, a state entered at tick 5000 is still within the limit at tick 15000
            // and stops at the first check after that.
            if (MachineStateElapsed > MaxStateMachineTicks)
            {
                Tr.TraceEvent(TraceEventType.Error, 0,
                    "Timed out in state {0}. Stopping.",
                    CurrentState);
                StopStateMachine();
            }
            else
            {
                Thread.Sleep(PollIntervalMs);
            }
        }

        /// <summary>
        /// Clears the current pass data and switches the state machine state to Stopped, causing
        /// it to stop a pass.
        /// </summary>
        private static void StopStateMachine()
        {
            // Stopping clears the pass data and pending responses, so a late callback cannot
            // affect the next pass.
            CurrentData = null;
            DiscardResponseQueue();
            SwitchState(State.Stopped);
        }

        /// <summary>
        /// Clears the DDM response queue of data.
        /// </summary>
        private static void DiscardResponseQueue()
        {
            DdmResponse item;
            // Loops until the queue is empty, so responses enqueued by callbacks while the loop
            // runs are also removed.
            while (!DdmResponseQueue.IsEmpty)
            {
                DdmResponseQueue.TryDequeue(out item);
            }
        }

        /// <summary>
        /// Logs the switch to the trace system and switches to the new state, updating the
        /// internal timer.
        /// </summary>
        /// <param name="newState">The state to switch to.</param>
        private static void SwitchState(State newState)
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "Switching to state {0}", newState);
            CurrentState = newState;
            // Resetting the timestamp on every switch gives each state its own time limit, not one
            // for the whole pass.
            MachineTimestamp = Environment.TickCount;
        }

        #endregion

        #region Client Callbacks

        /// <summary>
        /// Requests to begin a pass of the state machine, for the given reason.
        /// </summary>
        /// <param name="beginReason">
        /// The reason the state machine should begin a pass.
        /// </param>
        private static void RequestBeginStateMachine(BeginReason beginReason)
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "RequestBeginStateMachine with {0}", beginReason);
            // Captures the settings' current values at request time; the state machine thread only
            // ever reads this snapshot.
            Queue.Enqueue(new StateMachineData(beginReason, DdmNameOrIpAddress.CurrentTextValue.TxtValue,
                UserName.CurrentTextValue.TxtValue, UserPassword.CurrentTextValue.TxtValue,
                SelectedDomain.CurrentTextValue.TxtValue));
        }

        /// <summary>
        /// Callback for a DomainHandler.RequestDisconnect response to enqueue a response to handle
        /// in the state machine thread.
        /// </summary>
        /// <param name="req">The DomainHandler.RequestDisconnect response.</param>
        private static void StoreResponse(DomainHandlerRequest req)
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "DomainHandlerRequestCallback");
            // Callbacks may come on another thread, so the response is passed through the
            // concurrent queue and handled only by the state machine thread.
            DdmResponseQueue.Enqueue(new DdmResponse(req));
        }

        /// <summary>
        /// Callback for a DomainHandler.RequestSetManualDdm response to enqueue a response to
        /// handle in the state machine thread.
        /// </summary>
        /// <param name="req">The DomainHandler.RequestSetManualDdm response.</param>
        private static void StoreResponse(SetManualDdmRequest req)
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "SetManualDdmRequestCallback");
            DdmResponseQueue.Enqueue(new DdmResponse(req));
        }

        /// <summary>
        /// Callback for a DomainHandler.RequestInitiateConnection response to enqueue a response to
        /// handle in the state machine thread.
        /// </summary>
        /// <param name="req">The DomainHandler.RequestInitiateConnection response.</param>
        private static void StoreResponse(InitiateConnectionRequest req)
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "InitiateConnectionRequestCallback");
            DdmResponseQueue.Enqueue(new DdmResponse(req));
        }

        /// <summary>
        /// Callback for a DomainHandler.RequestSetCurrentDomain response to enqueue a response to
        /// handle in the state machine thread and to show the domain now in use.
        /// </summary>
        /// <param name="req">The DomainHandler.RequestSetCurrentDomain response.</param>
        private static void StoreResponse(SetCurrentDomainRequest req)
        {
            Tr.TraceEvent(TraceEventType.Verbose, 0,
                "SetCurrentDomainRequestCallback");
            DdmResponseQueue.Enqueue(new DdmResponse(req));

            // The UI is updated directly from the callback thread here, separately from the queued
            // response handled by the state machine.
            if (req.WasSuccessful)
            {
                // An empty domain name in a successful reply is shown as the preferred ad hoc
                // name.
                if (!string.IsNullOrEmpty(req.DomainName))
                {
                    CurrentDomain.SendValue(req.DomainName);
                }
                else
                {
                    CurrentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
                }
            }
        }

        #endregion

        #region UI Commands

        /// <summary>
        /// Callback from the AttemptReconnection LED Trigger to initiate a new pass of the state
        /// machine.
        /// </summary>
        private static void OnReconnectTriggered()
        {
            RequestBeginStateMachine(BeginReason.ReconnectionRequested);
        }

        #endregion
    }
}
