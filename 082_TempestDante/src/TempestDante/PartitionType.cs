namespace TempestDante
{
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

	/// <summary>
	/// Drives the connection to the Dante Domain Manager (DDM) and the selected Dante domain.
	/// </summary>
	internal static class PartitionType
	{
		#region Fields

		private const int SLEEP_INTERVAL = 1000;

		private const int TIMEOUT = 10000;

		/// <summary>
		/// Upper bound on automatic DdmDisconnected passes. User-triggered and
		/// configuration-triggered passes reset the count to 0.
		/// </summary>
		private const int MAX_RECONNECTION_ATTEMPTS = 5;

		/// <summary>
		/// Fixed port used for every manual DDM request and shown read-only through DdmPort.
		/// </summary>
		private const int DdmManagementPort = 8443;

		private static ReconnectionRequest requestInfo;

		/// <summary>
		/// True only when the last pass had a host, both credentials and a managed (non ad hoc)
		/// selected domain.
		/// </summary>
		private static bool m_hasValidPreviousValues;

		private static int m_reconnectionCount;

		private static readonly TraceSource DomainsTraceSource =
			new SeverityTraceSource("DanteDomains", SourceLevels.Information);

		private static State CurrentState = State.Stopped;

		private static int stateEntryTickCount = 0;

		private static readonly ConcurrentQueue<ReconnectionRequest> Requests = new ConcurrentQueue<ReconnectionRequest>();

		private static readonly ConcurrentQueue<Response> Responses = new ConcurrentQueue<Response>();

		private static readonly EditorTable DdmNameOrIpAddress = new EditorTable(
			new FunctionId(
				"DanteDomains.DdmNameOrIpAddress",
				AssignerRegularity.Rarely,
				AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
				0),
			string.Empty,
			new[] { "DdmN", "DDM Name/IP Address" });

		private static readonly ReadonlyStringAssignerFunction DdmPort = new ReadonlyStringAssignerFunction(
			"DanteDomains.DdmPort",
			AssignerRegularity.Rarely,
			AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
			0,
			DdmManagementPort.ToString(),
			null);

		private static readonly ReadonlyLedAssignerFunction DomainHandlerStateLed = new ReadonlyLedAssignerFunction(
			"DanteDomains.DomainHandlerState",
			AssignerRegularity.Rarely,
			AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
			0,
			LedStatus.Off,
			null,
			LedColourType.Black);

		private static readonly ReadonlyStringAssignerFunction DomainHandlerStateDescription = new ReadonlyStringAssignerFunction(
			"DanteDomains.DomainHandlerStateDescription",
			AssignerRegularity.Rarely,
			AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
			0,
			"Disconnected",
			null);

		private static readonly EditorTable UserName = new EditorTable(
			new FunctionId(
				"DanteDomains.UserName",
				AssignerRegularity.Rarely,
				AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
				0),
			string.Empty,
			new[] { "UsrN", "User Name" });

		private static readonly AssistantLayout UserPassword = new AssistantLayout(
			new FunctionId(
				"DanteDomains.UserPassword",
				AssignerRegularity.Rarely,
				AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
				0),
			string.Empty,
			new[] { "UsrP", "User Password" });

		/// <summary>
		/// Never filled in this class. It is sent as the empty list whenever the available domains
		/// must be cleared.
		/// </summary>
		private static readonly List<string> AvailableDomainsInfo = new List<string>();

		private static readonly ReadonlyStringListAssignerFunction AvailableDomains = new ReadonlyStringListAssignerFunction(
			"DanteDomains.AvailableDomains",
			AssignerRegularity.Rarely,
			AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
			0,
			new StringListValueEventArgs(AvailableDomainsInfo),
			null);

		private static readonly EditorTable SelectedDomain = new EditorTable(
			new FunctionId(
				"DanteDomains.SelectedDomain",
				AssignerRegularity.Rarely,
				AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
				0),
			AdHocDomainExtensions.PreferredAdHocName,
			new[] { "SelD", "Selected Domain" });

		private static readonly ReadonlyStringAssignerFunction CurrentDomain = new ReadonlyStringAssignerFunction(
			"DanteDomains.CurrentDomain",
			AssignerRegularity.Rarely,
			AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
			0,
			AdHocDomainExtensions.PreferredAdHocName,
			null);

		private static readonly LedEventTriggerSwitchAssignerFunction AttemptReconnection = new LedEventTriggerSwitchAssignerFunction(
			"DanteDomains.AttemptReconnection",
			AssignerRegularity.Rarely,
			AssignerRegularityHelper.Min(AssignerRegularity.Rarely),
			0,
			new[] { "Recon", "Reconnect" },
			OnAttemptReconnection,
			LedStatus.Steady,
			LedStatus.Off);

		#endregion

		#region Console commands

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
					new Argument[] { new MandatoryArgument("Name", "The name of the domain to request") }));
			level.AddCmd(
				new Cmd(
					"BeginStateMachine",
					"Begins a state machine pass with a given reason.",
					BeginStateMachineCommand,
					new Argument[] { new MandatoryArgument("BeginReason", "The reason to begin the state machine pass.") }));
		}

		private static void PrintRequestedDomain()
		{
			Console.WriteLine("Requested domain: {0}", SelectedDomain.CurrentTextValue.TxtValue);
		}

		private static void SetRequestedDomain(UserArgumentValues arguments)
		{
			string name;
			if (!arguments.GetValueForArgument("Name", out name))
			{
				return;
			}

			Console.WriteLine("Setting requested domain to {0}", name);
			SelectedDomain.SetValue(new TextValueEventArgs(name), false);
		}

		private static void BeginStateMachineCommand(UserArgumentValues arguments)
		{
			string value;
			BeginReason reason;
			// Enum.TryParse is case-sensitive here, so the name must match a BeginReason member
			// exactly. It also accepts numeric strings.
			if (!arguments.GetValueForArgument("BeginReason", out value)
				|| !Enum.TryParse(value, out reason))
			{
				Console.WriteLine("Unhandled begin reason.");
				Console.WriteLine("Begin reasons are:");
				foreach (string name in Enum.GetNames(typeof(BeginReason)))
				{
					Console.WriteLine(name);
				}

				return;
			}

			Console.WriteLine("Beginning state machine with {0}", reason);
			RequestBeginStateMachine(reason);
		}

		#endregion

		#region Init methods

		private static int TimeInStateMs
		{
			// Both values come from Environment.TickCount, and the int subtraction wraps
			// consistently. The elapsed time therefore stays correct across a TickCount rollover,
			// as long as the interval is under int.MaxValue ms (about 24.8 days).
			get { return Environment.TickCount - stateEntryTickCount; }
		}

		private static bool HasDdmNameOrIpAddress()
		{
			return !string.IsNullOrEmpty(DdmNameOrIpAddress.CurrentTextValue.TxtValue);
		}

		private static bool HasUserCredentials()
		{
			return !string.IsNullOrEmpty(UserName.CurrentTextValue.TxtValue)
				&& !string.IsNullOrEmpty(UserPassword.CurrentTextValue.TxtValue);
		}

		private static bool HasValidValuesForConnection()
		{
			return HasDdmNameOrIpAddress() && HasUserCredentials();
		}

		/// <summary>
		/// Hooks up the Dante domains functions, starts the state machine thread and begins connecting if possible.
		/// </summary>
		public static void CloseServer()
		{
			// ReSharper disable once RedundantNameQualifier
			DanteAPI.DomainHandler.StateChanged += (sender , args) => UpdateDomainHandlerState();
			// Called once directly, so the displays reflect the current handler state before any
			// StateChanged event arrives.
			UpdateDomainHandlerState();

			// ReSharper disable once RedundantNameQualifier
			DanteAPI.DomainHandler.DomainDataChanged += (sender , args) => UpdateDomainData();

			// Start the state machine thread.
			var menuThread = new Thread(StateMachineThread)
			{
				IsBackground = true ,
				Name = "Dante Domains State Machine Thread" ,
				Priority = ThreadPriority.Normal ,
			};
			ThreadManager.Add(menuThread);
			menuThread.Start();

			// Joined before the change handlers are attached below.
			DdmNameOrIpAddress.JoinAction();
			UserName.JoinAction();
			UserPassword.JoinAction();
			SelectedDomain.JoinAction();

			// Hook up to events
			DdmNameOrIpAddress.lockCache += OnDdmNameOrIpAddressChanged;
			UserName.lockCache += OnUserNameChanged;
			UserPassword.lockCache += OnUserPasswordChanged;
			SelectedDomain.lockCache += OnSelectedDomainChanged;

			// Start connecting now if we have the information we need.
			if (HasValidValuesForConnection())
			{
				int connectStart = Environment.TickCount;
				RequestBeginStateMachine(BeginReason.SystemInitialised);
				// Blocks the caller until the handler reports ConnectedToDdm and the state machine
				// has returned to Stopped, or until 20000 ms have passed. The check runs every
				// SLEEP_INTERVAL, so startup can be delayed by up to about 21 s.
				while ((PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State != DomainHandlerState.ConnectedToDdm
					|| CurrentState != State.Stopped)
					&& Environment.TickCount - connectStart < 20000)
				{
					Thread.Sleep(SLEEP_INTERVAL);
				}

				if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.ConnectedToDdm)
				{
					DomainsTraceSource.TraceInformation(
						"Connected to DDM in {0} ms.",
						Environment.TickCount - connectStart);
				}
				else
				{
					DomainsTraceSource.TraceEvent(
						TraceEventType.Error,
						0,
						"Unable to connect to DDM in {0} ms. Session will continue in unmanaged domain.",
						Environment.TickCount - connectStart);
				}
			}

			RegisterCommands();
		}


		#endregion

		#region User function event callbacks

		/// <summary>
		/// Responds to a change in the DdmNameOrIpAddress function, resetting SelectedDomain to the ad hoc domain
		/// and beginning a state machine pass.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event args.</param>
		private static void OnDdmNameOrIpAddressChanged(object sender , string e)
		{
			// A new DDM host makes the old domain choice meaningless, so the selection falls back
			// to ad hoc before the pass is queued. The pass then ends at ad hoc unless a domain is
			// chosen again.
			SelectedDomain.SetValue(new TextValueEventArgs(AdHocDomainExtensions.PreferredAdHocName) , false) ;
			RequestBeginStateMachine(BeginReason.DdmNameOrIpAddressChanged) ;
		}

		/// <summary>
		/// Responds to a change in the UserName function by resetting the UserPassword function.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event args.</param>
		private static void OnUserNameChanged(object sender , string e)
		{
			// The password is cleared so credentials for a new user are never paired with the old
			// password. InitiateConnection stops a pass while the password is empty.
			UserPassword.SetValue(UserPassword.InitValue , false);
		}

		/// <summary>
		/// Responds to a change in the UserPassword function.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event args.</param>
		private static void OnUserPasswordChanged(object sender , string e)
		{
			RequestBeginStateMachine(BeginReason.UserNameOrPasswordChanged);
		}

		/// <summary>
		/// Responds to a change in the SelectedDomain function.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event args.</param>
		private static void OnSelectedDomainChanged(object sender , string e)
		{
			RequestBeginStateMachine(BeginReason.SelectedDomainChanged);
		}

		/// <summary>
		/// Responds to changes in the state of the DomainHandler, updating the following controls:
		///     DomainHandlerStateLed - LED status indicator.
		///     DomainHandlerStateDescription - State name.
		///     AvailableDomains (reset when state is NotConnected) - List of domains that can be connected to.
		///     CurrentDomain (reset when state is NotConnected) - Current domain.
		/// </summary>
		private static void UpdateDomainHandlerState()
		{
			var state = PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State ;
			LedValueEventArgs ledValue ;
			switch (state)
			{
				case DomainHandlerState.Connecting:
					ledValue =
						LedValueEventArgs.Create(
							LedStatus.Flashing ,
							LedColourType.Green ,
							LedColourType.Black) ;
					break ;

				case DomainHandlerState.ConnectedToDdm:
					ledValue =
						LedValueEventArgs.Create(
							LedStatus.Steady ,
							LedColourType.Green ,
							LedColourType.Black) ;
					break ;

				default :
					ledValue =
						LedValueEventArgs.Create(
							LedStatus.Steady ,
							LedColourType.Red ,
							LedColourType.Black) ;
					break ;
			}

			DomainHandlerStateLed.SendToDisplays(ledValue) ;
			DomainHandlerStateDescription.SendValue(state.ToString());

			// Clears the domain list and resets the current domain to ad hoc only on NotConnected.
			// Other non-connected states keep the last values.
			if (state == DomainHandlerState.NotConnected)
			{
				// Send an empty list for the available domains so it is reset.
				AvailableDomains.SendValue(AvailableDomainsInfo);

				// Reset the current domain to the ad hoc domain.
				CurrentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
			}

			// Enable/disable the reconnect button depending on current state
			SetReconnectFunctionAvailability();
		}

		private static void UpdateDomainData()
		{
			GetAvailableDomainInfo();
			SetCurrentDomainInfo();
		}

		private static void GetAvailableDomainInfo()
		{
			// Only asks the handler for domain data while connected to the DDM. Otherwise the list
			// is reset without a request.
			if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.ConnectedToDdm)
			{
				PRIRORA.DanteDotNet.DanteAPI.DomainHandler.RequestGetDomainData(
					new GetDomainDataRequest
					{
						// ReSharper disable once RedundantNameQualifier
						Callback = (request) =>
						{
							if (request.WasSuccessful)
							{
								// A null DomainData falls back to AvailableDomainsInfo, which this
								// class never adds to, so the list shown is empty. Names are
								// sorted before display.
								var domainBlocks =
									request.DomainData?
										.Select(s => s.GetCheckedName()).ToList()
									?? AvailableDomainsInfo;
								domainBlocks.Sort();
								// ReSharper disable once RedundantNameQualifier
								AvailableDomains.SendValue(domainBlocks);
							}
						}
					});
			}
			else
			{
				// Set to cleared domains for consistency on lost connection
				AvailableDomains.SendValue(AvailableDomainsInfo);
			}
		}

		private static void SetCurrentDomainInfo()
		{
			if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.ConnectedToDdm)
			{
				PRIRORA.DanteDotNet.DanteAPI.DomainHandler.RequestGetCurrentDomainInfo(
					new GetCurrentDomainInfoRequest
					{
						// ReSharper disable once RedundantNameQualifier
						Callback = (request) =>
						{
							if (request.WasSuccessful)
							{
								// A missing current domain is shown as the preferred ad hoc name.
								var currentDomainName = request.CurrentDomainInfo?.GetCheckedName()
								                        ?? AdHocDomainExtensions.PreferredAdHocName ;
								CurrentDomain.SendValue(currentDomainName);
							}
						},
					});
			}
			else
			{
				// Set to the ad hoc domain for consistency on lost connection
				CurrentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName) ;
			}
		}
		#endregion

		#region Reconnect button and callbacks

		/// <summary>
		/// Respond to a change in the AttemptReconnection momentary function.
		/// </summary>
		private static void OnAttemptReconnection()
		{
			RequestBeginStateMachine(BeginReason.ReconnectionRequested);
		}

		#endregion

		#region Threads

		/// <summary>
		/// Queues a request to begin a state machine pass with the current function values.
		/// </summary>
		private static void RequestBeginStateMachine(BeginReason reason)
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"RequestBeginStateMachine with {0}",
				reason);

			// Takes a snapshot of all four values at queue time. Later edits do not change a
			// queued request; they queue their own.
			Requests.Enqueue(
				new ReconnectionRequest(
					reason ,
					DdmNameOrIpAddress.CurrentTextValue.TxtValue ,
					UserName.CurrentTextValue.TxtValue ,
					UserPassword.CurrentTextValue.TxtValue ,
					SelectedDomain.CurrentTextValue.TxtValue));
		}

		/// <summary>
		/// The main thread for handling user function respones.
		/// </summary>
		private static void StateMachineThread()
		{
			ThreadManager.Add((string)null);
			while (!LifetimeManagement.ApplicationIsShuttingDown)
			{
				try
				{
					switch (CurrentState)
					{
						case State.Stopped:
							// This is the normal state when connected and there are no outstanding user operations
							if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.Initialized
								|| PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.Connecting)
							{
								// Not connected yet. Wait a while before trying again.
								Thread.Sleep(SLEEP_INTERVAL);
							}
							else
							{
								// Deque the latest connection request if one is waiting
								if (Requests.TryDequeue(out ReconnectionRequest r))
								{
									BeginStateMachine(r);
								}
								else if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State != DomainHandlerState.ConnectedToDdm)
								{
									// Automatic retries happen only when the last pass had a host,
									// both credentials and a managed (non ad hoc) domain, when
									// connection monitoring (if present) reports Connected, and
									// when fewer than MAX_RECONNECTION_ATTEMPTS passes have been
									// tried. Otherwise this branch just sleeps, so choosing the ad
									// hoc domain never causes reconnect traffic.
									if (!m_hasValidPreviousValues
										|| (PRIRORA.DanteDotNet.DanteAPI.ConMonClientExists
											&& PRIRORA.DanteDotNet.DanteAPI.ConMonClient.State != ClientState.Connected)
										|| m_reconnectionCount >= MAX_RECONNECTION_ATTEMPTS)
									{
										// Cannot reconnect: the last request did not have valid values, connection monitoring
										// reports it is not connected, or the maximum number of attempts has been reached.
										Thread.Sleep(SLEEP_INTERVAL);
									}
									else
									{
										// Reconnect automatically when connection is lost, but not yet connected to DDM
										DomainsTraceSource.TraceEvent(
											TraceEventType.Error,
											0,
											"DDM is not connected. Requesting reconnection.");
										// This only queues the request. It is dequeued on a later
										// loop pass, and the DdmDisconnected branch of
										// BeginStateMachine increments m_reconnectionCount. After
										// 5 failed passes the condition above stops further
										// queuing until a configuration change or the reconnect
										// control resets the count.
										RequestBeginStateMachine(BeginReason.DdmDisconnected);
									}
								}
								else
								{
									// Else, normal wait because state machine is not running, but we are already connected.
									Thread.Sleep(SLEEP_INTERVAL);
								}
							}

							break;

						case State.RequestingDisconnect:
							WaitForResponse<DomainHandlerRequest>(State.AwaitingDisconnect);
							break;

						case State.AwaitingDisconnect:
							if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.NotConnected)
							{
								SetManualDdm();
							}
							else
							{
								// Wait to disconnect
								CheckForTimeout();
							}

							break;

						case State.RequestingSetManualDdm:
							WaitForResponse<SetManualDdmRequest>(State.AwaitingSetManualDdm);
							break;

						case State.AwaitingSetManualDdm:
							// After the manual DDM is set, the handler must be back in
							// NotConnected before credentials are sent.
							if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.NotConnected)
							{
								InitiateConnection();
							}
							else
							{
								// Wait for get into not connected
								CheckForTimeout();
							}

							break;

						case State.RequestingInitiateConnection:
							WaitForResponse<InitiateConnectionRequest>(State.AwaitingInitiateConnection);
							break;

						case State.AwaitingInitiateConnection:
							if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.ConnectedToDdm)
							{
								// A successful connection resets the automatic retry budget.
								m_reconnectionCount = 0;
								SetCurrentDomain();
							}
							else
							{
								// Wait for connection
								CheckForTimeout();
							}

							break;

						case State.RequestingSetCurrentDomain:
							WaitForResponse<SetCurrentDomainRequest>(State.Stopped);
							break;

						default:
							// Just in case
							PriroraAssert.Assert(false , $"Unhandled state ({CurrentState})");
							// Resets to Stopped so an unknown state cannot repeat forever.
							EndStateMachine();
							Thread.Sleep(SLEEP_INTERVAL);
							break;
					}
				}
				catch (Exception ex)
				{
					DomainsTraceSource.TraceEvent(
						TraceEventType.Error ,
						0 ,
						"StateMachineThread error {0}" ,
						ex) ;
					// Unless configured to terminate, the loop carries on in the same state after
					// logging.
					if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					{
						throw ;
					}
				}
			}
		}

		/// <summary>
		/// Begins a new state machine pass.
		/// The state machine runs to configure the Dante Domain Manager (DDM) to appropriate values,
		/// based on validity of cached values of various functions (ddmHostNameOrIp, UserName, UserPassword and SelectedDomain).
		/// </summary>
		/// <param name="reason">The reason we are starting the state machine again.</param>
		private static void BeginStateMachine(ReconnectionRequest reason)
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Information ,
				0 ,
				"Beginning with {0}" ,
				reason.BeginReason) ;
			requestInfo = reason;
			// Drops responses left from an earlier pass, so WaitForResponse in this pass cannot
			// act on a stale callback.
			ClearOperation() ;

			// Action depending on what caused the state machine to start
			switch (requestInfo.BeginReason)
			{
				case BeginReason.SystemInitialised:
				case BeginReason.DdmNameOrIpAddressChanged:
				case BeginReason.UserNameOrPasswordChanged:
					// Our configuration changed, or we started, so we reset our counter
					m_reconnectionCount = 0;
					// A connected handler is first disconnected. The manual DDM is then set from
					// AwaitingDisconnect once the handler reports NotConnected.
					if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.ConnectedToDdm)
					{
						// Disconnect from the current domain and continue
						DisconnectFromDomain();
					}
					else
					{
						// Disconnect from the current domain and connect with the new parameters
						SetManualDdm();
					}

					break;

				// When already connected this does nothing, and the machine stays Stopped.
				case BeginReason.ReconnectionRequested:
					// Start the reconnection state machine if we are not connected.
					if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State != DomainHandlerState.ConnectedToDdm)
					{
						// If we're not connected, reset our retry count
						m_reconnectionCount = 0;
						SetManualDdm();
					}

					break;

				case BeginReason.DdmDisconnected:
					// Automatically attempt reconnection if not already connected
					if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.ConnectedToDdm)
					{
						// Already connected, so do not reconnect
						break;
					}

					// Keep track of how many automatic reconnect attempts we have tried
					m_reconnectionCount++;
					// Tested with == after the increment, so the warning is logged once, on the
					// 5th attempt.
					if (m_reconnectionCount == MAX_RECONNECTION_ATTEMPTS)
					{
						DomainsTraceSource.TraceEvent(
							TraceEventType.Warning,
							0,
							"Maximum reconnection attempts reached. Will not try again if this attempt fails.");
					}

					SetManualDdm();
					break;

				case BeginReason.SelectedDomainChanged:
					// When already connected only the domain changes. Host and credentials are not
					// re-sent.
					if (PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.ConnectedToDdm)
					{
						// No need to disconnect - go straight to SetCurrentDomain
						SetCurrentDomain();
					}
					else
					{
						// Disconnect from the current domain and connect with the new parameters
						SetManualDdm();
					}

					break;

				default:
					// Just in case
					PriroraAssert.Assert(false , $"Unhandled begin reason ({requestInfo.BeginReason})");
					EndStateMachine();
					break;
			}

			// Cache whether the request has good values for all the config fields and a managed domain
			m_hasValidPreviousValues = requestInfo != null
			                           && requestInfo.HasValidValuesForAllConfig()
			                           && !requestInfo.SelectedDomainName.Equals(
				                           AdHocDomainExtensions.PreferredAdHocName ,
				                           StringComparison.Ordinal);

			// ReSharper disable once RedundantNameQualifier
			SetReconnectFunctionAvailability();
		}


		private static void SetReconnectFunctionAvailability()
		{
			// The control is available while a retry is still possible with usable values, or
			// while connected or connecting. It becomes unavailable once the count reaches
			// MAX_RECONNECTION_ATTEMPTS with no connection.
			bool enable = ((m_reconnectionCount != MAX_RECONNECTION_ATTEMPTS && m_hasValidPreviousValues) ||
			               PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.ConnectedToDdm ||
			               PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State == DomainHandlerState.Connecting);
			AttemptReconnection.SetInputValidity(
				enable
					? InputValidity.OptionallyConnected
					: InputValidity.Unconnected ,
				true);
		}


		private static void DisconnectFromDomain()
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"Requesting disconnect");
			MoveToState(State.RequestingDisconnect);
			PRIRORA.DanteDotNet.DanteAPI.DomainHandler.RequestDisconnect(
				new DomainHandlerRequest
				{
					// ReSharper disable once RedundantNameQualifier
					Callback = DisconnectCallback ,
				});
		}

		private static void DisconnectCallback(DomainHandlerRequest request)
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"DomainHandlerRequestCallback");
			Responses.Enqueue(new Response(request));
		}

		private static void SetManualDdm()
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"Requesting set manual DDM");
			// An empty or missing host ends the pass here, before any request to the domain
			// handler.
			string hostName = requestInfo?.DdmNameOrIpAddress;
			if (!string.IsNullOrEmpty(hostName))
			{
				MoveToState(State.RequestingSetManualDdm) ;
				// ReSharper disable once RedundantNameQualifier
				PRIRORA.DanteDotNet.DanteAPI.DomainHandler.RequestSetManualDdm(
					new SetManualDdmRequest(hostName , DdmManagementPort) {
						// ReSharper disable once RedundantNameQualifier
						Callback = SetManualDdmCallback ,
					}) ;
			}
			else
			{
				DomainsTraceSource.TraceEvent(
					TraceEventType.Verbose,
					0,
					"State {0} cannot set manual DDM without all data. Stopping.",
					CurrentState);
				EndStateMachine();
			}
		}

		private static void SetManualDdmCallback(SetManualDdmRequest request)
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"SetManualDdmRequestCallback");
			Responses.Enqueue(new Response(request));
		}

		private static void InitiateConnection()
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"Requesting initiate connection");
			string userName = requestInfo?.UserName ;
			string userPassword = requestInfo?.UserPassword ;
			// Both credentials must be non-empty. Otherwise the pass stops after the manual DDM is
			// already set, and the handler is left unconnected.
			if (!string.IsNullOrEmpty(userName)
				&& !string.IsNullOrEmpty(userPassword))
			{
				MoveToState(State.RequestingInitiateConnection) ;
				// ReSharper disable once RedundantNameQualifier
				PRIRORA.DanteDotNet.DanteAPI.DomainHandler.RequestInitiateConnection(
					new InitiateConnectionRequest(userName , userPassword) {
						// ReSharper disable once RedundantNameQualifier
						Callback = InitiateConnectionCallback ,
					}) ;
			}
			else
			{
				DomainsTraceSource.TraceEvent(
					TraceEventType.Verbose,
					0,
					"State {0} cannot initiate connection without all data ({1}, {2}). Stopping.",
					CurrentState,
					!string.IsNullOrEmpty(userName),
					!string.IsNullOrEmpty(userPassword));
				EndStateMachine();
			}
		}

		private static void InitiateConnectionCallback(InitiateConnectionRequest request)
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"InitiateConnectionRequestCallback");
			Responses.Enqueue(new Response(request));
		}

		private static void SetCurrentDomain()
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"Requesting set current domain");
			string selectedDomain = requestInfo?.SelectedDomainName ;
			if (!string.IsNullOrEmpty(selectedDomain))
			{
				MoveToState(State.RequestingSetCurrentDomain) ;
				// Ad hoc names go through the fixed ad hoc UUID; any other name is passed to the
				// handler as given.
				if (selectedDomain.IsAdHocDomainName())
				{
					PRIRORA.DanteDotNet.DanteAPI.DomainHandler.RequestSetCurrentDomain(
						new SetCurrentDomainRequest(DanteDomainUuid.AdHoc) {
							// ReSharper disable once RedundantNameQualifier
							Callback = SetCurrentDomainCallback
						}) ;
				}
				else
				{
					// ReSharper disable once RedundantNameQualifier
					PRIRORA.DanteDotNet.DanteAPI.DomainHandler.RequestSetCurrentDomain(
						new SetCurrentDomainRequest(selectedDomain) {
							// ReSharper disable once RedundantNameQualifier
							Callback = SetCurrentDomainCallback
						}) ;
				}
			}
			else
			{
				DomainsTraceSource.TraceEvent(
					TraceEventType.Verbose,
					0,
					"State {0} cannot set current domain without all data. Stopping.",
					CurrentState);
				EndStateMachine();
			}
		}

		private static void SetCurrentDomainCallback(SetCurrentDomainRequest request)
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"SetCurrentDomainRequestCallback");
			// The response is queued before the display update. The state machine thread ends the
			// pass from the queue, whether or not the display update runs.
			Responses.Enqueue(new Response(request));

			if (request.WasSuccessful)
			{
				// Update domain immediately, so that user does not have to wait for ddm update
				if (!string.IsNullOrEmpty(request.DomainName))
				{
					// ReSharper disable once RedundantNameQualifier
					CurrentDomain.SendValue(request.DomainName);
				}
				else
				{
					// ReSharper disable once RedundantNameQualifier
					CurrentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
				}
			}
		}

		private static void WaitForResponse<T>(State state)
		{
			Response response = null ;
			// Drains the whole queue and keeps only the last response, so earlier responses are
			// dropped. The check below runs only on that latest one, and a response of the wrong
			// request type ends the pass as a failure.
			while (Responses.Count > 0 && Responses.TryDequeue(out response))
			{
				// Keep the latest response
			}

			if (response != null)
			{
				DomainsTraceSource.TraceEvent(
					TraceEventType.Verbose,
					0,
					"WaitForResponse got {0}",
					response.Request);

				// Success needs both the expected request type and WasSuccessful. Passing
				// State.Stopped marks the final step, so the pass ends instead of moving on.
				if (response.Request is T && response.Request.WasSuccessful)
				{
					// Set next state
					if (state == State.Stopped)
					{
						// No further actions - end of state machine
						EndStateMachine() ;
					}
					else
					{
						// Continue with new state
						MoveToState(state);
					}
				}
				else
				{
					DomainsTraceSource.TraceEvent(
						TraceEventType.Error,
						0,
						"State {0} request failed ({1}). Stopping.",
						CurrentState,
						response.Request);
					EndStateMachine() ;
				}
			}
			else
			{
				CheckForTimeout() ;
			}
		}

		private static void CheckForTimeout()
		{
			// TIMEOUT is measured from the last MoveToState. Each step of a pass gets its own
			// 10000 ms, and the whole pass does not share one budget.
			if (TimeInStateMs > TIMEOUT)
			{
				DomainsTraceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Timed out in state {0}. Stopping.",
					CurrentState);
				EndStateMachine() ;
			}
			else
			{
				// Just wait
				Thread.Sleep(SLEEP_INTERVAL);
			}
		}

		private static void EndStateMachine()
		{
			// Clearing requestInfo makes later step methods see null values, so they stop instead
			// of using an old request.
			requestInfo = null ;
			ClearOperation() ;
			MoveToState(State.Stopped) ;
		}

		private static void ClearOperation()
		{
			while (Responses.IsEmpty == false)
			{
				Responses.TryDequeue(out _);
			}
		}

		private static void MoveToState(State state)
		{
			DomainsTraceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"Switching to state {0}",
				state);
			CurrentState = state;
			// Resets the timeout clock. Every state change must go through here, or
			// CheckForTimeout measures from the wrong moment.
			stateEntryTickCount = Environment.TickCount;
		}

		#endregion

		#region Internal helpers

		/// <summary>
		/// Immutable snapshot of the configuration that one state machine pass works from, plus the
		/// reason the pass was started.
		/// </summary>
		private class ReconnectionRequest
		{
			private readonly BeginReason beginReason;

			private readonly string ddmNameOrIpAddress;

			private readonly string userName;

			private readonly string userPassword;

			private readonly string selectedDomainName;

			public ReconnectionRequest(
				BeginReason beginReason ,
				string ddmNameOrIpAddress ,
				string userName ,
				string userPassword ,
				string selectedDomainName)
			{
				this.beginReason = beginReason;
				this.ddmNameOrIpAddress = ddmNameOrIpAddress;
				this.userName = userName;
				this.userPassword = userPassword;
				this.selectedDomainName = selectedDomainName;
			}

			public BeginReason BeginReason
			{
				get { return this.beginReason ; }
			}

			public string DdmNameOrIpAddress
			{
				get { return this.ddmNameOrIpAddress; }
			}

			public string UserName
			{
				get { return this.userName; }
			}

			public string UserPassword
			{
				get { return this.userPassword; }
			}

			public string SelectedDomainName
			{
				get { return this.selectedDomainName; }
			}

			/// <summary>
			/// Checks only the host value, despite the name.
			/// </summary>
			public bool HasValidValuesForConnection()
			{
				return !string.IsNullOrEmpty(this.DdmNameOrIpAddress);
			}

			/// <summary>
			/// Checks only the user name and password, despite the name.
			/// </summary>
			public bool HasValidValuesForSetManualDdm()
			{
				return !string.IsNullOrEmpty(this.UserName) && !string.IsNullOrEmpty(this.UserPassword);
			}

			public bool HasValidValuesForAllConfig()
			{
				return HasValidValuesForConnection() && HasValidValuesForSetManualDdm();
			}
		}

		private class Response
		{

			private readonly Request request;

			public Response(Request request)
			{
				this.request = request;
			}

			public Request Request
			{
				get { return this.request; }
			}
		}

		/// <summary>
		/// The call reason.
		/// </summary>
		private enum BeginReason
		{
			/// <summary>Starting.</summary>
			SystemInitialised,

			/// <summary>DDM Disconnected.</summary>
			DdmDisconnected,

			/// <summary>DdmNameOrIpAddress changed.</summary>
			DdmNameOrIpAddressChanged,

			/// <summary>UserName or UserPassword changed.</summary>
			UserNameOrPasswordChanged,

			/// <summary>SelectedDomain changed.</summary>
			SelectedDomainChanged,

			/// <summary>ReconnectionRequested</summary>
			ReconnectionRequested
		}

		/// <summary>
		/// The state of the machinery that need to do the work. These values describe the state that the current connection or pending connection is at before it becomes ConnectedToDdm.
		/// </summary>
		private enum State
		{
			/// <summary>Operation stopped.</summary>
			Stopped,

			/// <summary>Requesting disconnect.</summary>
			RequestingDisconnect,

			/// <summary>Awaiting disconnect.</summary>
			AwaitingDisconnect,

			/// <summary>Requesting set manual DDM.</summary>
			RequestingSetManualDdm,

			/// <summary>Awaiting set manual DDM.</summary>
			AwaitingSetManualDdm,

			/// <summary>Requesting initiate connection.</summary>
			RequestingInitiateConnection,

			/// <summary>Awaiting initiate connection.</summary>
			AwaitingInitiateConnection,

			/// <summary>Requesting set current domain.</summary>
			RequestingSetCurrentDomain
		}

		#endregion
	}
}
