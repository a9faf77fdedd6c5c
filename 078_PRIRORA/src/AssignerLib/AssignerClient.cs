/*
 * AssignerClient keeps one duplex service connection to the assigner service at a single server
 * location and forwards proxy-control creation, expiry, inputs and assignments to it. The
 * constructor builds the connection details, wires the duplex client's events and starts
 * connecting. It also starts two one-shot timers that rearm themselves: a 2-second keep-alive and
 * an hourly tick-offset resynchronisation. Most calls to the service lock the duplex client
 * object, check that it is connected and subscribed, then take its ClientLock around the remote
 * call. Batched operations go through the nested InputBatcher, whose background thread sends lists
 * of up to 100 elements and can drop stale inputs, while connection changes are raised on
 * m_connectionChangedNotifyQueue, off the WCF client thread.
 */
using System;
using System.Threading;
using PRIRORA.AssignerService;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.CmdInterp;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.UtilsLib;
using System.Threading.Tasks;
using System.Globalization;

namespace PRIRORA.AssignerLib
{
	public class AssignerClient
	{
        #region Constructors and initialisation
		/// <summary>
		/// The client name joins the lower-cased short name of the component type and the short
		/// name of the server location with an underscore. It names the command level and both
		/// trace sources. Connecting starts before the constructor returns, so the duplex client's
		/// events can fire on other threads while the constructor is still running.
		/// </summary>
		public AssignerClient(ServerLocation serverLocation, Assigner assigner, ComponentType type, HostNetworkInfo netInfo, NetworkComponentType connectToComponent, bool disableInputTimeout)
        {
            // We trace to this
            string clientName = type.ShortEnumName().ToLower() + "_" + serverLocation.ShortEnumName();

            // CommandLevelName returns this value, so the terminal command level is "Client_"
            // followed by the client name.
            m_uri = "Client_" + clientName;

            // The client uses this for tracing
            m_clientTrace = new SeverityTraceSource("AssignerClient_" + clientName);
            // This source is fixed at Information level and carries connection-state and
            // tick-offset messages, while m_clientTrace carries the errors and verbose traces of
            // server communication.
            m_traceSource = new SeverityTraceSource(string.Format("AssignerClient_{0}(info)", clientName), SourceLevels.Information);

            // When true, HandleConnected lets input through without the 1-second delay, even on a
            // system that is not multi-FPP.
            m_noInputTimeout = disableInputTimeout;

			// get the network info we need in the the thread
            string myIpAddress = netInfo.RegisterAndGetCurrentIpAddress(this.LocalMachineIpAddressChanged);

            // Connection details
            var clientDetails = new EndpointConnectionData(type, ProcessUtil.MachineName)
            {
                EndpointNetworkComponentType = connectToComponent.ToString(),
                EndPointIpAddress = myIpAddress,
                EndpointUserName = ProcessUtil.MachineName
            };

            // m_connectionDetails is shared by nearly every method: it holds the client details
            // sent to the server, and the status, server machine name and MAC address taken from
            // server replies.
            m_connectionDetails = new ServiceConnectionInfo(clientDetails, serverLocation);

            m_assigner = assigner;
            // Connection-changed notifications are run as tasks on this queue, so handlers of
            // ConnectionChanged never run on the WCF client thread.
            m_connectionChangedNotifyQueue = new PcQueue("AssignerClient Connection Change notifier " + clientName, m_clientTrace, ThreadPriority.Normal);

            // The batcher starts its sending thread at once and reads
            // m_connectionDetails.ServerLocation for the thread name, so it must be created after
            // m_connectionDetails is set.
            m_similarFunctionAssigner = new InputBatcher(this, m_clientTrace);

            // The callback handler receives both the assigner and this client, so callbacks from
            // the server can reach either one.
            m_duplexClient = new ConnectedDuplexManagedClient<IAssignerService, IAssignerServiceCallback>(new AssignerServiceCallbackHandler(m_assigner, this), connectToComponent, typeof(IAssignerService).ToString(), true,
																																						   DefaultBindings.GetLargeMessageServiceBindings());
            // The custom synchronization context gives the WCF client thread a name that
            // identifies the server location in diagnostics.
            m_duplexClient.SynchronizationContextForClient = new AssignerSyncronisationContext(string.Format("WCF client thread for \"{0}\"", serverLocation));
            // The behaviour replacer is installed before connecting, so it is in place on the
            // first connection.
            ReplaceBehaviorManager();
            // Before each disconnect this handler sends an Unsubscribe while the channel is still
            // usable.
            m_duplexClient.PrepareForDisconnect += DuplexClient_PrepareForDisconnect;
            // This handler does the subscribe and resynchronise work on connect, and the cleanup
            // on disconnect.
            m_duplexClient.ConnectionStateHasChanged += m_duplexClient_ConnectionStateHasChanged;

            // Start trying to connect up
            m_duplexClient.StartConnecting();

            // start a timer to tell the server at intervals that we are still alive
            m_connectionStillAlive = new Timer(TellServerWeAreAlive, null, m_keepAliveTimeInterval, Timeout.InfiniteTimeSpan);
            // This timer must be created after the keep-alive timer; its first run is after
            // m_currentServerResychTime, which is one hour by default.
            SetResychTimer();
		}
		#endregion
		#region Timeout related code
		/// <summary>
		/// Stops the batcher from discarding stale input elements until EnableInputTimoutAfterDelay
		/// turns discarding back on.
		/// </summary>
		public void DisableInputtimout()
		{
			this.m_similarFunctionAssigner.StopTimeoutInput();
		}

		/// <summary>
		/// Restarts the 60-second grace window from the current Environment.TickCount and turns
		/// discarding back on. Input is only checked for staleness after that window has passed.
		/// </summary>
		public void EnableInputTimoutAfterDelay()
		{
			this.m_similarFunctionAssigner.ResetListAndEnableInputTimeout();
		}
		#endregion
		#region Properties
		public string CommandLevelName
		{
			get
			{
				return m_uri;
			}
		}
		#endregion
		#region Connection handling
		/// <summary>
		/// Reads the status without taking the duplex client lock, so the answer can be out of date
		/// by the time the caller acts on it.
		/// </summary>
		public bool Subscribed()
		{
			return this.m_connectionDetails.ServerStatus == ServerConnectionStatus.Subscribed;
		}

		public ServerLocation ServerLocationFromClient
		{
			get
			{
				return this.m_connectionDetails.ServerLocation;
			}
		}

		public string Name
		{
			get
			{
				return m_connectionDetails.ClientDetails.EndpointMachineName;
			}
		}

		/// <summary>
		/// The server machine name is filled from subscription replies, so it stays empty or stale
		/// until a subscription has succeeded.
		/// </summary>
		public string DiagName
		{
			get
			{
				return m_connectionDetails.ServerDetails.EndpointMachineName + "|" + m_connectionDetails.ServerLocation;
			}
		}


		/// <summary>
		/// Returns 1 while no version has been fetched, that is before subscribing, after a
		/// disconnect or after a failed fetch; otherwise it returns the version the service
		/// reported.
		/// </summary>
		public int ServiceVersion
		{
			get
			{
				if(m_serviceVersion == null)
				{
					return 1;
				}
				return (int)m_serviceVersion;
			}
		}

		/// <summary>
		/// Registered with NetworkConnectionManager when subscribing, this callback re-sends the
		/// client details with an UpdateClientDetails command after the surface ID changes. Nothing
		/// is sent when the client is disconnected or the new ID is null. Failures of the remote
		/// call are traced and never thrown.
		/// </summary>
		void SurfaceIdUpdateCallback(object callState, SurfaceId? newSurfaceId)
		{
			this.m_clientTrace.TraceEvent(TraceEventType.Information, 0, "SurfaceIdUpdateCallback: Got callback with Surface ID {0}", newSurfaceId);
	
			lock(m_duplexClient)
			{
				if(this.m_duplexClient.Connected())
				{
					if(!newSurfaceId.HasValue)
					{
						this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "SurfaceIdUpdateCallback: Called back but there is no Surface ID!");
						return;
					}

					// Servers that report a service version below 5 are not sent the surface ID
					// update.
					if(this.m_serviceVersion  < 5)
					{
						this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "SurfaceIdUpdateCallback: Service version too old to update Surface ID");
					}
					else
					{
						// The connection index is narrowed to int before it is stored in the
						// client details.
						this.m_connectionDetails.ClientDetails.Index = (int)newSurfaceId.Value.ConnectionIndex;
						this.m_connectionDetails.ClientDetails.ConnectivityMode = newSurfaceId.Value.ConnectivityMode.ToString();

						var request = new ClientSubscriptionRequestArgs()
						{
							Command = ServerConnectionCommand.UpdateClientDetails,
							ServerLocationFromClient = m_connectionDetails.ServerLocation,
							ClientDetails = m_connectionDetails.ClientDetails
						};

						try
						{
							ServerSubscriptionReplyArgs reply;
							// The lock order is always the duplex client object first and then its
							// ClientLock; every method in this class takes the two locks in this
							// order.
							lock(m_duplexClient.ClientLock)
							{
								reply = m_duplexClient.Client.UpdateSubscription(request);
							}

							// The status from the reply replaces the stored status, so a refused
							// update can take the client out of the Subscribed state that
							// ValidateClientConnectionState needs.
							this.m_connectionDetails.ServerStatus = reply.ServerStatus;
							this.m_connectionDetails.ServerMessage = reply.ServerMessage;
						}
						catch(Exception e)
						{
							this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "SurfaceIdUpdateCallback: Exception: {0}", e);
						}
					}
				}
				else
				{
					this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "SurfaceIdUpdateCallback: Cannot update Surface ID - Not connected.");
				}
			}
		}

		/// <summary>
		/// Passing true subscribes: it fetches the surface ID and registers
		/// SurfaceIdUpdateCallback, sends Subscribe, stores the server's MAC address, name, status,
		/// client ID and message, then fetches the service version. Passing false sends Unsubscribe
		/// and clears the version. Nothing happens when the client is not connected, and exceptions
		/// from the request are traced rather than thrown.
		/// </summary>
		void IncorporateNewSurfaceIdGetSetVersion(bool actSubscribe)
		{
			lock(m_duplexClient)
			{
				if(m_duplexClient.Connected())
				{
					// The endpoint address and the local flag are refreshed on every call, so a
					// reconnect to a different endpoint is reported to the server.
					this.m_connectionDetails.ClientDetails.Address = this.m_duplexClient.CurrentEndpoint;
					this.m_connectionDetails.ClientDetails.IsLocal = this.m_duplexClient.LocalUri;

					if(actSubscribe == true)
					{
						SurfaceId? surfaceId = NetworkConnectionManager.Instance.GetSurfaceIdCallback(this.SurfaceIdUpdateCallback, this);
						if(surfaceId == null)
						{
							this.m_clientTrace.TraceEvent(TraceEventType.Information, 0, "UpdateServerStatus: Could not get Surface ID at connection time.");
						}
						// When no surface ID is available yet, the index and connectivity mode
						// fall back to SurfaceId.DefaultInternalId.
						this.m_connectionDetails.ClientDetails.Index = (int)(surfaceId == null ? SurfaceId.DefaultInternalId.ConnectionIndex : surfaceId.Value.ConnectionIndex);
						this.m_connectionDetails.ClientDetails.ConnectivityMode = (surfaceId == null ? SurfaceId.DefaultInternalId.ConnectivityMode.ToString() : surfaceId.Value.ConnectivityMode.ToString());
					}

					// Configure subscription request
					ClientSubscriptionRequestArgs request = new ClientSubscriptionRequestArgs()
					{
						Command = actSubscribe ? ServerConnectionCommand.Subscribe : ServerConnectionCommand.Unsubscribe,
						ServerLocationFromClient = m_connectionDetails.ServerLocation,
						ClientDetails = this.m_connectionDetails.ClientDetails
					};

					try
					{
						ServerSubscriptionReplyArgs reply;
						lock(m_duplexClient.ClientLock)
						{
							reply = this.m_duplexClient.Client.UpdateSubscription(request);
						}

						this.m_clientTrace.TraceEvent(TraceEventType.Verbose, 0, "UpdateServerStatus: reply was '{0}'", reply);

						this.m_connectionDetails.ServerDetails.EndpointMacAddress = reply.ServerMacAddress;
						this.m_connectionDetails.ServerDetails.EndpointMachineName = reply.ServerMachineName;
						this.m_connectionDetails.ServerStatus = reply.ServerStatus;
						// A client ID of -1 means the server assigned none; it is reported here
						// only for subscribe requests.
						if(reply.ClientId == -1 & actSubscribe)
						{
							this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "UpdateServerStatus: Got default ClientId in response to a connection attempt.");
						}
						// The ID is stored even when it is -1, and keep-alives, proxy-control
						// calls and batches then send that value.
						this.m_connectionDetails.ClientDetails.InstanceId = reply.ClientId;
                        this.m_connectionDetails.ServerMessage = reply.ServerMessage;

						// Only fetch the service version when connecting - otherwise clear it
						if(actSubscribe)
						{
							// The version is fetched in its own try block, so if the fetch fails
							// the subscription results are kept and m_serviceVersion stays as it
							// was.
							try
							{
								lock(m_duplexClient.ClientLock)
								{
									this.m_serviceVersion = this.m_duplexClient.Client.AssignerServiceVersion();
								}
							}
							catch(Exception e)
							{
								this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "UpdateServerStatus: Failed to get service version: {0}", e);
							}
						}
						else
						{
							this.m_serviceVersion = null;
						}
					}
					catch(Exception e)
					{
						this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "UpdateServerStatus: Get exception: {0}", e);
					}
				}
			}
		}

		/// <summary>
		/// Sends the instance ID to the server only while the client is connected and subscribed;
		/// any failure is traced.
		/// </summary>
		private void TellServerWeAreAlive(object argument)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("TellServerWeAreAlive");
				m_clientTrace.TraceEvent(TraceEventType.Verbose, 0, "TellServerWeAreAlive() called");
				try
				{
					lock(m_duplexClient)
					{
						if(ValidateClientConnectionState())
						{
							lock(m_duplexClient.ClientLock)
							{
								m_duplexClient.Client.TellSeverWereAlive(m_connectionDetails.ClientDetails.InstanceId);
							}
						}
					}
				}
				catch(Exception e)
				{
					this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "TellServerWeAreAlive: Failed with {0}", e);
				}
			}
			finally
			{
				// The timer is rearmed whether or not the call succeeded, which keeps the 2-second
				// cadence running through failures.
				this.m_connectionStillAlive.Change(m_keepAliveTimeInterval, Timeout.InfiniteTimeSpan);
				ThreadManager.ClearDebugName();
			}
		}

		// This is called in the context of the WCF client thread
		private void IncorporateNewStatus(ServiceConnectionInfo ci)
		{
			// The event args are built under the lock, and the event is then queued so that slow
			// handlers cannot hold the WCF client thread. Connected is true only when the status
			// is Subscribed, not merely when the channel is open.
			this.m_clientTrace.TraceEvent(TraceEventType.Information, 0, "DoConnectionChanged called with {0}", ci.ServerStatus);
			// We need to get the information out of the WCF time
			try
			{
				ConnectionChangedEventArgs args = new ConnectionChangedEventArgs();
				lock(m_duplexClient)
				{
					args.Address = m_duplexClient.CurrentEndpoint;
					args.Connected = ci.ServerStatus == ServerConnectionStatus.Subscribed;
					args.EndpointMacAddress = ci.ServerDetails.EndpointMacAddress;
				}

				this.m_connectionChangedNotifyQueue.EnqueueTask(() => this.ConnectionChangedAction(args));
			}
			catch(Exception e)
			{
				this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "DoConnectionChanged encountered exception: {0}", e);
			}
		}

		private void ConnectionChangedAction(ConnectionChangedEventArgs args)
		{
			// Send the connection changed event
			try
			{
				// Handler exceptions are caught here so they do not escape into the notification
				// queue's worker.
				ConnectionChanged?.Invoke(this, args);
			}
			catch(Exception e)
			{
				this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "ConnectionChangedAction exception during callback: {0}", e);
			}
		}

		// This is called in the context of the WCF client thread
		private void ServiceReassignmentBegins(bool localUri, bool status)
		{
			// The event reports whether the connection is local and whether a reassignment is
			// under way, with true sent at the start and false at the end.
			this.ServiceReassignmentStatusChanged?.Invoke(this, new ClientReassignmentInfoEventArgs { ConnectedLocally = localUri, ReassignmentInProgress = status });
		}

		public class ClientReassignmentInfoEventArgs : EventArgs
		{
			public bool ConnectedLocally { get; set; }
			public bool ReassignmentInProgress { get; set; }
		}

		private void ReassignAssignments()
		{
			// LocalUri is read once, so the start and end events carry the same value even if the
			// endpoint changes in between.
			bool localUri = m_duplexClient.LocalUri;
			try
			{
				this.ServiceReassignmentBegins(localUri, true);
				this.m_assigner.SendAssignmentsToService(this.m_connectionDetails.ServerLocation);
			}
			finally
			{
				// The finally block makes sure the "reassignment finished" event is raised even
				// when SendAssignmentsToService throws.
				this.ServiceReassignmentBegins(localUri, false);
			}
		}

		public bool WaitForProxyFunctionsToConnect(int timeout)
		{
			// Delegates to the assigner, scoped to this client's server location.
			return m_assigner.WaitForProxyFunctionsToConnect(this.m_connectionDetails.ServerLocation, timeout);
		}

		// This is called in the context of the WCF client thread
		void DuplexClient_PrepareForDisconnect(object sender, EventArgs e)
		{
			try
			{
				// Passing false sends Unsubscribe and clears the service version.
				IncorporateNewSurfaceIdGetSetVersion(false);
			}
			catch(Exception err)
			{
				this.m_clientTrace.TraceEvent(TraceEventType.Error, 0,
											  "DisconnectThenTryReconnect: Update server status failed with {0}", err);
			}
		}

		// This is called in the context of the WCF client thread
		void m_duplexClient_ConnectionStateHasChanged(object sender, ConnectionStateChangedEventArgs e)
		{
			// The whole connect or disconnect sequence runs under the duplex client lock, so proxy
			// calls, keep-alives and batch sends wait until it is done.
			lock(m_duplexClient)
			{
				m_traceSource.TraceEvent(TraceEventType.Information, 0,
										 "AssignerClient: ManagedClient Connection to {0} is now {1}",
										 m_connectionDetails.ServerLocation,
											m_duplexClient.Connected() ? "Connected" : "Disconnected");

				if(m_duplexClient.Connected())
				{
					// HandleConnected runs first, so the batcher has its input-age setting before
					// any assignments are resent.
					HandleConnected();

					try
					{
						// The sequence counter is reset so that a new server's first sequence
						// number, 1, passes CheckSequence without an error.
						lastSequenceNo = 0;
						IncorporateNewSurfaceIdGetSetVersion(true);
						this.RegisterForResychronisation();

						// This overrides whatever status the subscription reply stored, so the
						// client is treated as subscribed from here on.
						m_connectionDetails.ServerStatus = ServerConnectionStatus.Subscribed;
						m_traceSource.TraceEvent(TraceEventType.Information, 0, "AssignerClient: now subscribed to {0} AssignerService with Client Id {1}",
												 m_connectionDetails.ServerLocation, m_connectionDetails.ClientDetails.InstanceId);

						// Assignments are resent while the lock is still held, so no batch is sent
						// in between.
						this.ReassignAssignments();
					}
					catch(Exception err)
					{
						this.m_clientTrace.TraceEvent(TraceEventType.Error, 0,
													  "OnConnectionStateHasChanged: Reconnecting failed: {0}", err);
					}
				}
				else // not connected
				{
					m_connectionDetails.ServerStatus = ServerConnectionStatus.NotConnectedToService;
					// The instance ID is reset to -1, matching the value that a subscribe reply
					// gives when no ID was assigned.
					m_connectionDetails.ClientDetails.InstanceId = -1;
					this.m_assigner.DisconnectFromServer(this.m_connectionDetails.ServerLocation);
					this.m_serviceVersion = null;
				}
			}
			// Raised after the lock is released; the args are rebuilt under the lock inside
			// IncorporateNewStatus.
			this.IncorporateNewStatus(m_connectionDetails);
		}

		/// <summary>
		/// Chooses how long input elements may wait from the endpoint's URI scheme. For net.tcp the
		/// limit is 1000 ms, or none on a multi-FPP system or when input timeouts are disabled. For
		/// net.pipe there is no limit. Any other scheme, or an empty endpoint, leaves the previous
		/// setting unchanged.
		/// </summary>
		private void HandleConnected()
		{
			string uriString = m_duplexClient.CurrentEndpoint;
			if(!String.IsNullOrWhiteSpace(uriString))
			{
				Uri uri = new Uri(uriString);
				if(uri.Scheme == "net.tcp")
				{
					// Block messages until we're ready
					if(NetworkGroupManager.Instance.PartOfMultiFppSystem() || this.m_noInputTimeout)
					{
						// A null setting means the batcher neither stamps input elements with a
						// time nor drops them as stale.
						this.m_similarFunctionAssigner.UnblockMessagesAfterDelay(null);
					}
					else
					{
						// 1s for off-master systems
						const int offMasterDelay = 1000; // ms
						this.m_similarFunctionAssigner.UnblockMessagesAfterDelay(offMasterDelay);
					}
				}
				else if(uri.Scheme == Uri.UriSchemeNetPipe)
				{
					// Permit messages
					this.m_similarFunctionAssigner.UnblockMessagesAfterDelay(null);
				}
			}
		}

		/// <summary>
		/// Registers three terminal commands on the given level: show the connection, set the
		/// resynchronise interval, and adjust the tick offset.
		/// </summary>
		public void AddTerminalCommands(CmdLevel level)
		{
			level.AddCmd(new Cmd("Show", "Show information about the connection",
								 m_terminalCmd_ShowConnectionInfo));

			level.AddCmd(new Cmd("RESyncInterval", "<seconds> Change the client resynchronise interval",
								 m_terminalCmd_SetResychInterval));

			level.AddCmd(new Cmd("ServerTicks", "<ticks> Add some ticks to the server tick offset",
								 m_terminalCmd_SetTickOffset, new MandatoryArgument("ticks", "Ticks to add to the server tick offset")));
		}

		private void m_terminalCmd_SetTickOffset(UserArgumentValues values)
		{
			int addTicks;
			values.GetInt32ValueForArgument("ticks", out addTicks);
			// The added ticks last only until the next resynchronisation recomputes the offset,
			// for example an offset of 500 plus 20 gives 520 until then.
			m_serverTickOffset += addTicks;
		}

		private void m_terminalCmd_ShowConnectionInfo()
		{
			Console.WriteLine("Information on assigner client:");
			this.Show("  ");
		}

		public void Show(string preamble)
		{
			Console.WriteLine("{0}Server tick offset {1}", preamble, m_serverTickOffset);
			Console.WriteLine("{0}Resych after {1}", preamble, m_currentServerResychTime);
			// Shows both the raw fetched version ("Not Set" when null) and the version
			// ServiceVersion reports, which defaults to 1.
			Console.WriteLine("{0}Service version {1} (returned service version {2})", preamble, m_serviceVersion == null ? "Not Set" : ((int)m_serviceVersion).ToString(CultureInfo.InvariantCulture), ServiceVersion);
			Console.WriteLine("{0}Part of multi-FPP console {1}", preamble, NetworkGroupManager.Instance.PartOfMultiFppSystem());
			Console.WriteLine("{0}Batcher information:", preamble);
			this.m_similarFunctionAssigner.Show("    " + preamble);
			Console.WriteLine("{0}Duplex client status:", preamble);
			this.m_duplexClient.Show("    " + preamble);
			Console.WriteLine("{0}Connection information:", preamble);
			this.m_connectionDetails.Show("    " + preamble);
		}

		private void m_terminalCmd_SetResychInterval()
		{
			// The seconds value is read from the command interpreter singleton rather than from
			// parsed arguments.
			int seconds = Singleton<CmdInterp.Interp>.Instance.GetInt();
			SetResychInterval(TimeSpan.FromSeconds(seconds));
		}

		/// <summary>
		/// Notifies the client when it connects or disconnects
		/// </summary>
		public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

		/// <summary>
		/// Address is the duplex client's current endpoint, and Connected means subscribed.
		/// </summary>
		public class ConnectionChangedEventArgs : EventArgs
		{
            public string Address { get; set; }

            public bool Connected { get; set; }

			public string EndpointMacAddress {get; set;}
		}


		public event EventHandler<ClientReassignmentInfoEventArgs> ServiceReassignmentStatusChanged;
        #endregion
        #region Properties used by the proxy
        /// <summary>
        /// Monitor locks are re-entrant, so callers that already hold the duplex client lock can
        /// call this method safely.
        /// </summary>
        internal bool ValidateClientConnectionState()
        {
            lock(m_duplexClient)
            {
                return this.m_duplexClient.Connected() && this.m_connectionDetails.ServerStatus == ServerConnectionStatus.Subscribed;
            }
        }

        #endregion

		#region Sequence numbering

		/// <summary>
		/// Each number is expected to be the previous one plus 1; a gap is only traced, and the new
		/// number becomes the base anyway. For example, with a last value of 4, receiving 7 traces
		/// an error, stores 7, and 8 is expected next. A value of -1 is skipped entirely.
		/// </summary>
		public void CheckSequence(int sequenceNo)
		{
			lock(m_sequenceLock)
			{
				if(sequenceNo != -1) // Some things (like implicit control creations) result in -1 - don't check them
				{
					if(sequenceNo != lastSequenceNo + 1)
					{
						this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "out-of-sequence number: this {0} last {1}", sequenceNo, lastSequenceNo);
					}
					lastSequenceNo = sequenceNo;
				}
			}
		}
		#endregion

		#region Direct server support commands
		/// <summary>
		/// Send a diagnostic message to the server - used for testing.
		/// </summary>
		/// <param name="mess">The message - this is passed directly to the type IAssignerService.SendMessage</param>
		public void SendMessage(string mess)
		{
			lock(m_duplexClient)
			{
				if(this.ValidateClientConnectionState())
				{
					lock(m_duplexClient.ClientLock)
					{
						m_duplexClient.Client.SendMessage(mess);
					}
				}
			}
		}
		#endregion

		#region Functions that the stub proxies need

		/// <summary>
		/// Creates a proxy control
		/// </summary>
		/// <param name="functionHandle">The handle to the function (created by AddFunction)</param>
		/// <param name="functionId">The Id for the function so we can match it with the control</param>
		/// <returns>The control handle</returns>
		public int CreateProxyControl(int functionHandle, FunctionId functionId)
		{
			int handle = -1;
			try
			{
				lock(m_duplexClient)
				{
					if(this.ValidateClientConnectionState())
					{
						lock(m_duplexClient.ClientLock)
						{
							handle = m_duplexClient.Client.CreateProxyControl(this.m_connectionDetails.ClientDetails.InstanceId, functionHandle, functionId);
						}
					}
				}
			}
			catch(Exception err)
			{
				this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "Failed calling CreateProxyControl on server {0} for function {1}", this.m_connectionDetails.ServerDetails.EndpointMachineName, functionId);
				this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "Error with client when creating proxy control {0}", err);
				throw;
			}

			return handle;
		}

		public void CreateProxyControlBatch(int functionHandle, FunctionId functionId)
		{
			// The function ID is copied, so changes the caller makes to its own instance do not
			// reach the queued element.
			this.m_similarFunctionAssigner.BatchInput(new CreateProxyControlBatchElem(functionHandle, new FunctionId(functionId)));
		}

		// Expire
		public void ExpireProxyControlBatch(int controlHandle, int functionHandle, FunctionId functionId)
		{
			this.m_similarFunctionAssigner.BatchInput(new EpireProxyControlBatchElem(controlHandle, functionHandle, new FunctionId(functionId)));
		}

		// Inputs

		public void SendProxyInputBatch(int controlHandle, ValueEventArgs value)
		{
			// The element comes from a memory pool, and the batcher returns it to the pool after
			// sending or discarding it. The value is cloned through AssignerArgs, so a value of
			// any other type throws InvalidCastException.
			SendProxyInputBatchElem toBatch = SendProxyInputBatchElem.MemoryPool.Get();
			toBatch.ControlHandle = controlHandle;
			toBatch.Value = (ValueEventArgs)((AssignerArgs)value).Clone();
			this.m_similarFunctionAssigner.BatchInput(toBatch);
		}


		public void MakeAssignmentBatch(FunctionId functionId, AssignerFunctionLocation functionLocation, ControlId controlId)
		{
			// Both IDs are copied before queuing, for the same reason as in
			// CreateProxyControlBatch.
			this.m_similarFunctionAssigner.BatchInput(new MakeAssignmentBatchElem()
			{
				FunctionId = new FunctionId(functionId),
				FunctionLocation = functionLocation,
				ControlId = new ControlId(controlId)
			});
		}
		#endregion

		#region Duplex client specific
		private void ReplaceBehaviorManager()
		{
			// Installs a ProtoBufBehaviourReplacer on the duplex client; the constructor calls
			// this before connecting.
			this.m_duplexClient.BehaviorReplacer = new ProtoBufBehaviourReplacer();
		}
		#endregion

		public override string ToString()
		{
			return "{" + this.ServerLocationFromClient + "-" + this.m_connectionDetails.ClientDetails.EndpointMachineName + "}";
		}
		#region Resynchronise timer code
		private void SetResychTimer()
		{
			// One-shot timer; ResychroniseOnTimer rearms it after each run.
			m_serverResychTimer = new Timer(ResychroniseOnTimer, null, m_currentServerResychTime, Timeout.InfiniteTimeSpan);
		}

		private void ResychroniseOnTimer(object state)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("ResychroniseOnTimer");
				RegisterForResychronisation();
			}
			catch(Exception e)
			{
				m_clientTrace.TraceEvent(TraceEventType.Error, 0, "ResychroniseOnTimer: Exception: {0}", e);
			}
			finally
			{
				// Rearming uses the current interval, so a change made by SetResychInterval
				// applies from the next cycle onwards.
				m_serverResychTimer.Change(m_currentServerResychTime, Timeout.InfiniteTimeSpan);
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Timer.Change restarts the countdown from now. For example, 600 seconds puts the next
		/// resynchronisation 10 minutes away, and later ones follow every 10 minutes.
		/// </summary>
		void SetResychInterval(TimeSpan  newInterval)
		{
			m_currentServerResychTime = newInterval;

			// Change the timer
			m_serverResychTimer.Change(m_currentServerResychTime, Timeout.InfiniteTimeSpan);
		}

		/// <summary>
		/// Usually reached from the server when it sees stale input; the work runs on the thread
		/// pool, so the caller is not blocked by the remote round-trip.
		/// </summary>
		public void RequestResynchronise()
		{
			m_clientTrace.TraceEvent(TraceEventType.Error, 0, "Got request to resynchronise from server due to stale input received from us.");
			if(m_resychInProgress == false)
			{
				Task.Run(() => this.ResycJustInCaseValueIsStale());
			}
		}

		private void ResycJustInCaseValueIsStale()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("ResynchroniseOnRequest");
				RegisterForResychronisation();
			}
			catch(Exception e)
			{
				this.m_clientTrace.TraceEvent(TraceEventType.Error, 0, "ResynchroniseOnRequest: Exception: {0}", e);
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Computes the offset as the server's ticks minus the local ticks; for example, local 1000
		/// and server 1500 give 500. A local URI sets it to 0, any exception resets it to 0, and
		/// when the client is disconnected the offset is left unchanged.
		/// </summary>
		private void RegisterForResychronisation()
		{
			try
			{
				if(m_resychInProgress)
				{
					m_clientTrace.TraceEvent(TraceEventType.Error, 0, "GetServerTickOffset: Already resynchronising.");
					return;
				}

				lock(m_duplexClient)
				{
					if(m_duplexClient.Connected())
					{
						lock(m_duplexClient.ClientLock)
						{
							if(m_duplexClient.LocalUri)
							{
								m_serverTickOffset = 0;
								return;
							}

							// The local tick count is sent with the request, and the reply is
							// compared against this same value.
							long thisSystemTicks = (long)EnvironmentEx.TickCount64;
							long serverTicks = m_duplexClient.Client.GetServerTicks(thisSystemTicks);
							long oldOffset = m_serverTickOffset;
							// The client thinks remote = local + this offset
							m_serverTickOffset = serverTicks - thisSystemTicks;
							m_traceSource.TraceEvent(TraceEventType.Information, 0,
												 String.Format("GetServerTickOffset: Old offset:{0}", oldOffset) +
												 String.Format(" New offset:{0} Changed by:{1}", m_serverTickOffset, m_serverTickOffset - oldOffset));
						}
					}
				}
			}
			catch(Exception)
			{
				this.m_serverTickOffset = 0;
			}
			finally
			{
				m_resychInProgress = false;
			}
		}
		#endregion
		#region Private stuff
		private readonly ServiceConnectionInfo m_connectionDetails;
		private readonly Assigner m_assigner; // Need to pass this to the duplex client creator

		private readonly ConnectedDuplexManagedClient<IAssignerService, IAssignerServiceCallback> m_duplexClient;
		private readonly InputBatcher m_similarFunctionAssigner;
		private readonly string m_uri;

		private readonly SeverityTraceSource m_clientTrace;    // Use for server communications traces
		private readonly SeverityTraceSource m_traceSource;        // Use for everything else

		private readonly PcQueue m_connectionChangedNotifyQueue;
        #endregion

        private int? m_serviceVersion;    // The returned service version - null if it has not been fetched

		private class InputBatcher
		{
			public InputBatcher(AssignerClient client, SeverityTraceSource clientTraceSource)
			{
				this.m_client = client;
				this.m_clientTraceSource = clientTraceSource;

				// Start the messageSendingThread
				Thread messageSendingThread = new Thread(this.InputMessageSendingThreadWorker)
				{
					IsBackground = true,
					Name = string.Format("Assigner Input Batcher for \"{0}\"", client.m_connectionDetails.ServerLocation),
					Priority = ThreadPriority.AboveNormal
				};
				messageSendingThread.Start();
				ThreadManager.Add(messageSendingThread);
			}


			#region Input Batching code
			/// <summary>
			/// Once a list holds this many elements, it is moved to the send queue and a new list
			/// is started.
			/// </summary>
			private const int MaxBatchSize = 100; // Magic number
			/// <summary>
			/// Input timeouts take effect only after this many milliseconds past
			/// m_inputTimeoutStartTime.
			/// </summary>
			private const int TimeWeAcceptInput = 60 * 1000; // periods less than this are spurious input
			private List<AssignerBatchElem> m_batchList;
			private Queue<List<AssignerBatchElem>> m_sendQueue = new Queue<List<AssignerBatchElem>>();
			private readonly AssignerClient m_client;
			private readonly SeverityTraceSource m_clientTraceSource;
			private readonly object m_listLockObject = new object();
			private readonly AutoResetEvent m_messsageReady = new AutoResetEvent(false);
			/// <summary>
			/// Starts enabled with m_inputTimeoutStartTime at 0, so until
			/// ResetListAndEnableInputTimeout is called the grace window ends 60 seconds after
			/// Environment.TickCount zero.
			/// </summary>
			private bool m_timeoutInput = true;
			private int m_inputTimeoutStartTime;
			/// <summary>
			/// Maximum age in ms of a queued input element; null means no stamping and no
			/// discarding.
			/// </summary>
			private int? m_standardQueueTimeout = null;

			public void StopTimeoutInput()
			{
				this.m_timeoutInput = false;
			}

			public void ResetListAndEnableInputTimeout()
			{
				this.m_inputTimeoutStartTime = Environment.TickCount;
				// Enable input timeouts
				this.m_timeoutInput = true;
			}

			public void UnblockMessagesAfterDelay(int? timeout)
			{
				this.m_standardQueueTimeout = timeout;
			}
			/// <summary>
			/// The element is stamped only when a timeout is set. A full list is moved to the queue
			/// before the new element is added, so the 101st element starts a fresh list. The
			/// AutoResetEvent folds many signals into one wake-up, and the worker then takes
			/// everything that is pending.
			/// </summary>
			public void BatchInput(AssignerBatchElem elem)
			{
				if(m_standardQueueTimeout != null)
				{
					elem.AddTime = (long)EnvironmentEx.TickCount64;
				}
				lock(m_listLockObject)
				{
					if(m_batchList != null)
					{
						if(m_batchList.Count >= MaxBatchSize)
						{
							// Move list to the queue and null it out
							m_sendQueue.Enqueue(m_batchList);
							m_batchList = null;
						}
					}

					// Create new list if we need to
					if(m_batchList == null)
					{
						m_batchList = new List<AssignerBatchElem>();
					}

					// Add to list
					m_batchList.Add(elem);

					// signal
					m_messsageReady.Set();
				}
			}

			private void InputMessageSendingThreadWorker()
			{
				ThreadManager.Add();

				// This should never exit unless we shut down the process
				while(!LifetimeManagement.ApplicationIsShuttingDown)
				{
					try
					{
						// One wake-up drains both the queued full lists and the current partial
						// list.
						m_messsageReady.WaitOne();
						// Get the queue and list locally, then give it to the sender
						Queue<List<AssignerBatchElem>> sendQueue = null;
						List<AssignerBatchElem> batchList;
						List<AssignerBatchElem> sendList;
						// The queue and list are swapped out under the lock, so producers are
						// blocked only for this step and not while sends are in progress.
						lock(m_listLockObject)
						{
							if(m_sendQueue.Count > 0)
							{
								sendQueue = m_sendQueue;
								// Create new queue 
								m_sendQueue = new Queue<List<AssignerBatchElem>>();
							}
							batchList = this.m_batchList;
							m_batchList = null;
						}

						// Loop while we have entries in the queue or list
						do
						{
							// Queued full lists are sent first, in FIFO order, and the partial
							// list last; the loop ends when there is nothing left to send.
							if((sendQueue != null) && (sendQueue.Count > 0))
							{
								sendList = sendQueue.Dequeue();
							}
							else
							{
								sendList = batchList;
								batchList = null;
							}
							if(sendList != null)
							{
								try
								{
									// Holding the duplex client lock during the send stops a
									// connection change from running in the middle of a batch.
									lock(this.m_client.m_duplexClient)
									{
										// When the client is not subscribed, the batch is not
										// sent, but its elements are still freed below.
										if(m_client.ValidateClientConnectionState())
										{
											List<AssignerBatchElem> newList;
											// Do we have stale input messages?
											if(m_timeoutInput && Environment.TickCount > m_inputTimeoutStartTime + TimeWeAcceptInput)
											{
												if(m_standardQueueTimeout != null)
												{
													newList = new List<AssignerBatchElem>();
													foreach(AssignerBatchElem batchElem in sendList)
													{
														// Only SendProxyInputBatchElem elements are ever
														// dropped. For example, with a 1000 ms limit, an
														// element added at tick 5000 and checked at 6200 has
														// passed 6000, so it is discarded.
														if((batchElem is SendProxyInputBatchElem) && (batchElem.AddTime + m_standardQueueTimeout.Value) < (long)EnvironmentEx.TickCount64)
														{
															// Message is too old, so toss it out
															long timeInQueue = (long)EnvironmentEx.TickCount64 - batchElem.AddTime;
															m_clientTraceSource.TraceEvent(TraceEventType.Error, 0, "Discarding stale element {0} which has been waiting {1:ss\\.fff} seconds to be sent", batchElem, TimeSpan.FromTicks(timeInQueue));
															MemoryPool.IMemoryPoolable mp = batchElem as MemoryPool.IMemoryPoolable;
															mp?.Free();
														}
														else
														{
															// Kept elements are restamped with the current local
															// ticks plus the server offset, so the AddTime sent
															// is expressed in the server's ticks.
															batchElem.AddTime = (long)EnvironmentEx.TickCount64 + m_client.m_serverTickOffset;
															newList.Add(batchElem);
														}
													}
													sendList = newList; // newList must not be null since we have tested it above
												} // m_standardQueueTimeout != null

                                                // If every element was discarded, no remote call is
                                                // made.
                                                if(sendList.Count > 0)
                                                {
                                                    lock(m_client.m_duplexClient.ClientLock)
                                                    {
                                                        m_client.m_duplexClient.Client.BatchInput(m_client.m_connectionDetails.ClientDetails.InstanceId, new AssignerBatchSend(sendList));
                                                    }
                                                }
                                            }
											else // !m_timeoutInput || Environment.TickCount <= m_inputTimeoutStartTime + TimeWeAcceptInput
											{
												lock(m_client.m_duplexClient.ClientLock)
												{
													// During the grace window, or with timeouts
													// disabled, the list is sent unchanged, and its
													// AddTime values are neither checked nor restamped.
													m_client.m_duplexClient.Client.BatchInput(m_client.m_connectionDetails.ClientDetails.InstanceId, new AssignerBatchSend(sendList));
												}
											}
										}
									}
								}
								catch(Exception err)
								{
									this.m_clientTraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to send batch of {0} items because {1}",
										sendList.Count, err);
								}
								// Free the list
								foreach(AssignerBatchElem ae in sendList)
								{
									MemoryPool.IMemoryPoolable mp = ae as MemoryPool.IMemoryPoolable;
									mp?.Free();
								}

								// Let other threads run
								Thread.Yield();
							}
						} while(sendList != null);
					}
					catch(Exception err)
					{
						this.m_clientTraceSource.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", err);
						// Depending on process settings, the exception either ends the thread or
						// is traced and the loop carries on.
						if(ProcessUtil.UnhandledExceptionsTerminateProcess)
						{
							throw;
						}
					}

					Thread.Yield();
				}
			}

			/// <summary>
			/// Show internal batching info
			/// </summary>
			public void Show(string preamble)
			{
				// A null timeout is shown as "No input timeout".
				Console.WriteLine("{0}Input timeout {1}", preamble, m_standardQueueTimeout == null ? "No input timeout" : m_standardQueueTimeout + "ms");
				Console.WriteLine("{0}Input timeout enabled {1}", preamble, m_timeoutInput);
				lock(m_listLockObject)
				{
					Console.WriteLine("{0}Queue depth {1}", preamble, m_sendQueue.Count);
					Console.WriteLine("{0}List length {1}", preamble, this.m_batchList == null ? "No list" : this.m_batchList.Count.ToString());
				}
			}
			#endregion
		}

		#region Re-synch server code fields
		/// <summary>
		/// Interval between keep-alive calls.
		/// </summary>
		private readonly TimeSpan m_keepAliveTimeInterval = TimeSpan.FromSeconds(2);

		private readonly object m_sequenceLock = new object();
		private int lastSequenceNo;
		#endregion

        #region Re-synch server data
        /// <summary>
        /// Default resynchronise interval; it can be changed with the RESyncInterval command.
        /// </summary>
        private TimeSpan m_currentServerResychTime = TimeSpan.FromHours(1);
		private Timer m_serverResychTimer;

		#endregion

		#region Re-synch server code fields and properties
		// This is the estimated difference between this machine's tick count and the
		// remote machine's equivalent. We sync up lazily.
		private long m_serverTickOffset = 0;
		/// <summary>
		/// Checked by RequestResynchronise and RegisterForResychronisation to avoid a second
		/// concurrent resync; reset to false when RegisterForResychronisation finishes.
		/// </summary>
		private bool m_resychInProgress = false;

		private void LocalMachineIpAddressChanged(object sender, IpAddressChangeEventArgs e)
		{
			// Updates the address in place, so the next request built from ClientDetails carries
			// it.
			this.m_connectionDetails.ClientDetails.EndPointIpAddress = e.NewIpAddress;
		}

		/// <summary>
		/// Created after StartConnecting in the constructor and rearmed by TellServerWeAreAlive.
		/// </summary>
		private readonly Timer m_connectionStillAlive;
		#endregion

		/// <summary>
		/// Set once in the constructor and read only by HandleConnected.
		/// </summary>
		private readonly bool m_noInputTimeout;
	}

}
