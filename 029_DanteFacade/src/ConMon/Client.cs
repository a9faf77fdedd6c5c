using System;

namespace DanteFacade.ConMon
{
	/// <summary>
	/// Abstract base Client class for ConMon API.
	/// </summary>
	public abstract unsafe partial class Client : IDisposable
	{
		/// <summary>
		/// Invalidates the client if it still holds a ConMon resource.
		/// </summary>
		void conmon_client_free()
		{
			// Only a client still holding a native handle is invalidated, so a second Dispose
			// after Invalidate has zeroed the handle does nothing.
			if (m_dapiResourceId != IntPtr.Zero)
			{
				Invalidate();
			}
		}

		//--------------------------------------------------------------------------------------------
		// Client
		//--------------------------------------------------------------------------------------------

		/// <summary>
		/// Get trace.
		/// </summary>
		public System.Diagnostics.TraceSource Trace
		{
			get
			{
				return m_trace;
			}
		}

		/// <summary>
		/// Get name.
		/// </summary>
		public abstract string Name
		{
			get;
		}

		/// <summary>
		/// Get state.
		/// </summary>
		public ClientState State
		{
			get
			{
				return m_connectionState;
			}
		}

		/// <summary>
		/// Get server version.
		/// </summary>
		public Version ServerVersion
		{
			get
			{
				// A null result means the server version is not available yet, so Version.Null is
				// returned instead of dereferencing the pointer.
				var version = NativeMethods.conmon_client_get_server_version((conmon_client*)m_dapiResourceId.ToPointer());
				if (version != null)
				{
					return new Version(*version);
				}
				return Version.Null;
			}
		}

		/// <summary>
		/// Get Dante device name.
		/// </summary>
		public string DanteDeviceName
		{
			get
			{
				return new string(NativeMethods.conmon_client_get_dante_device_name((conmon_client*)m_dapiResourceId.ToPointer()));
			}
		}

		/// <summary>
		/// Get instance id.
		/// </summary>
		public InstanceId InstanceId
		{
			get
			{
				// Returns null rather than an empty id when the native call gives no instance id,
				// so callers must check for null.
				var instanceId = NativeMethods.conmon_client_get_instance_id((conmon_client*)m_dapiResourceId.ToPointer());
				if (instanceId != null)
				{
					return new InstanceId(*instanceId);
				}
				return null;
			}
		}

		/// <summary>
		/// Get DnsDomainName.
		/// </summary>
		public string DnsDomainName
		{
			get
			{
				return new string(NativeMethods.conmon_client_get_dns_domain_name((conmon_client*)m_dapiResourceId.ToPointer()));
			}
		}

		/// <summary>
		/// Get MeteringChannelIsActive.
		/// </summary>
		public bool MeteringChannelIsActive
		{
			get
			{
				// The native call reports the metering channel as active only when it returns
				// exactly 1; any other value reads as inactive.
				return NativeMethods.conmon_client_is_metering_channel_active((conmon_client*)m_dapiResourceId.ToPointer()) == 1u;
			}
		}

		/// <summary>
		/// Get the FenrovoVendorMessagesHandler that will be informed about any control, PRIRORA monitoring or KA messages with vendor ID Fenrovo
		/// </summary>
		public FenrovoVendorMessagesHandler FenrovoVendorMessagesHandler
		{
			get
			{
				return m_fenrovoVendorMessagesHandler;
			}
			set
			{
				m_fenrovoVendorMessagesHandler = value;
			}
		}

		/// <summary>
		/// For internal use.
		/// </summary>
		public string GetRequestsDiagnosticString()
		{
			return m_requests.ToString();
		}

		/// <summary>
		/// Get the max body size for a control message. For internal use.
		/// </summary>
		internal static uint ControlMessageMaxBodySizeBytes
		{
			get
			{
				// This value is static, so it holds the last size read by any connected client and
				// starts at 1448 before any connection.
				return s_controlMessageMaxBodySize;
			}
		}

		/// <summary>
		/// Get the max body size for a monitoring message. For internal use.
		/// </summary>
		internal static uint MonitoringMessageMaxBodySizeBytes
		{
			get
			{
				return s_monitoringMessageMaxBodySize;
			}
		}

		/// <summary>
		/// Deregisters and destroys ConMon client.
		/// </summary>
		internal void Invalidate()
		{
			using (new Lock(m_requestLock))
			{
				// Pending requests are dropped and the native client deleted under the request
				// lock, so CancelRequest cannot reach the native handle while it is being freed.
				m_requests.Clear();
				NativeMethods.conmon_client_delete((conmon_client*)m_dapiResourceId.ToPointer());
				// Deregistration uses the handle as its key, so it must happen before the handle
				// is zeroed on the next line.
				Instances.Deregister(m_dapiResourceId);
				// Zeroing the handle is what makes later calls to conmon_client_free skip
				// Invalidate.
				m_dapiResourceId = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Must be called from ConMon when the connection state changes.
		/// </summary>
		internal void ProcessConnectionStateChanged()
		{
			m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RECV: Connection State Changed.");

			// Handle state change: the constructor's call and the runtime's callback each handle a change once.
			lock (m_connectionStateLock)
			{
			var connectionState = (ClientState)NativeMethods.conmon_client_state((conmon_client*)m_dapiResourceId.ToPointer());
			if (connectionState != m_connectionState)
			{
				var oldState = m_connectionState;
				// The new state is stored before HandleStateChanged runs, so handlers see the new
				// state in m_connectionState and the previous one in oldState.
				m_connectionState = connectionState;
				m_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Connection state changed to {0}.", connectionState);
				HandleStateChanged(oldState);
			}
			}
		}

		/// <summary>
		/// Must be called from ConMon when the monitored network sockets have changed.
		/// </summary>
		internal void ProcessSocketsChanged()
		{
			m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RECV: Sockets Changed.");
			m_socketsChanged = true;
		}

		/// <summary>
		/// Must be called from ConMon when monitored networks have changed.
		/// </summary>
		internal void ProcessNetworksChanged()
		{
		}

		/// <summary>
		/// Must be called from ConMon when the Dante device name changes.
		/// </summary>
		internal void ProcessDanteDeviceNameChanged()
		{
		}

		/// <summary>
		/// Must be called from ConMon when the DNS domain name changes.
		/// </summary>
		internal void ProcessDnsDomainNameChanged()
		{
		}

		/// <summary>
		/// Must be called from ConMon when an event occurs.
		/// </summary>
		internal void ProcessEvent(conmon_client_event* ev)
		{
			// The event flags are a bit set, and each handler below runs for its own bit, so one
			// event can trigger several handlers in this fixed order.
			var flags = NativeMethods.conmon_client_event_get_flags(ev);

			// Optional handle of domain changing event.
			if ((flags & 1u) != 0)
			{
				HandleDomainChangingEvent();
			}

			// Optional handle of domain changed event.
			if ((flags & 2u) != 0)
			{
				HandleDomainChangedEvent();
			}

			// Optional handle of ddm connection changed event.
			if ((flags & 4u) != 0)
			{
				// Any non-zero value from the native call counts as connected.
				var connected = NativeMethods.conmon_client_get_ddm_is_connected((conmon_client*)m_dapiResourceId.ToPointer()) == 0 ? false : true;
				HandleDdmConnectionChangedEvent(connected);
			}

			// Optional handle of max body size changed event.
			if ((flags & 64u) != 0)
			{
				// Refreshes the static body size limits that all clients share.
				HandleMaxBodySizeChangedEvent();
			}
		}

		/// <summary>
		/// Must be called from ConMon when a control message is received.
		/// </summary>
		protected virtual void ProcessControlMessage(RxMessage message)
		{
		}

		/// <summary>
		/// Must be called from ConMon when a ConMon control message is received.
		/// </summary>
		internal void ProcessControlMessage(conmon_message_head* head, conmon_message_body_t* body)
		{
			var headAndBody = new RxMessage(head, body);
			m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RECV: Control Message ({0}).", headAndBody.Head.SourceDeviceId);

			using (new Lock(m_diagnosticSummaryLock))
			{
				// Counted under the summary lock because DiagnosticSummary reads and resets the
				// same counter on another thread.
				m_diagnosticSummaryControlRecvDelta++;
			}

			ProcessControlMessage(headAndBody);
		}

		/// <summary>
		/// Must be called from ConMon when a monitoring message is received.
		/// </summary>
		protected virtual void ProcessMonitoringMessage(ChannelType channelType, ChannelDirection channelDirection, RxMessage message)
		{
		}

		/// <summary>
		/// Must be called from ConMon when a ConMon monitoring message is received.
		/// </summary>
		internal void ProcessMonitoringMessage(ushort channelType, ushort channelDirection, conmon_message_head* head, conmon_message_body_t* body)
		{
			var chType = (ChannelType)channelType;
			var chDirection = (ChannelDirection)channelDirection;

			using (new Lock(m_diagnosticSummaryLock))
			{
				m_diagnosticSummaryMonitorRecvDelta++;
			}

			// Fenrovo vendor messages are handled here and never reach the virtual
			// ProcessMonitoringMessage; other vendors' messages reach it only for a channel type
			// other than None.
			if (NativeMethods.conmon_vendor_id_equals(NativeMethods.conmon_message_head_get_vendor_id(head), NativeMethods.CONMON_VENDOR_ID_FENROVO) != 0)
			{
				m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RECV: Monitoring Message ({0}, {1}).", chType, chDirection);

				if (chType == ChannelType.Metering)
				{
					// Fenrovo metering messages go to ProcessMeteringMessage, and the vendor
					// handler only ever sees the other Fenrovo channel types.
					ProcessMeteringMessage(chDirection, new MeteringRxMessage(head, body));
				}
				else
				{
					// The handler is read into a local once, so a concurrent set to null between
					// the check and the call cannot cause a null dereference.
					var fenrovoMessagesHandler = FenrovoVendorMessagesHandler;
					if (fenrovoMessagesHandler != null)
					{
						fenrovoMessagesHandler.ProcessMessage(chType, chDirection, head, body);
					}
				}
			}
			else if (chType != ChannelType.None)
			{
				var headAndBody = new RxMessage(head, body);
				m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RECV: PRIRORA Monitoring Message ({0}, {1}, {2}).", headAndBody.Head.SourceDeviceId, chType, chDirection);

				ProcessMonitoringMessage(chType, (ChannelDirection)channelDirection, headAndBody);
			}
			else
			{
				// Messages from other vendors on channel None are only traced and then dropped.
				m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RECV: PRIRORA Monitoring Message ({0}, {1}).", ChannelType.None, chDirection);
			}
		}

		//----------------------------------------------------------------------------------------
		// Request
		//----------------------------------------------------------------------------------------

		/// <summary>
		/// Get active request limit.
		/// </summary>
		protected uint ActiveRequestsLimit
		{
			get
			{
				return m_activeRequestsLimit;
			}
		}

		/// <summary>
		/// Get count of pending requests.
		/// </summary>
		protected uint PendingRequestCount
		{
			get
			{
				// This count comes from the native client, while RequestCollectionCount counts the
				// managed collection; the two can differ, which is what HandleStateChanged checks
				// after cancelling.
				return NativeMethods.conmon_client_requests_pending((conmon_client*)m_dapiResourceId.ToPointer());
			}
		}

		/// <summary>
		/// Get count of pending requests.
		/// </summary>
		protected uint RequestCollectionCount
		{
			get
			{
				return m_requests.Count;
			}
		}

		/// <summary>
		/// Get all pending requests.
		/// </summary>
		protected System.Collections.Generic.List<Request> AllRequests
		{
			get
			{
				return m_requests.All;
			}
		}

		/// <summary>
		/// Cancels a request.
		/// </summary>
		protected void CancelRequest(Request request, bool isTimeOut)
		{
			m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "CancelRequest: cancelling {0}.", request);
			using (new Lock(m_requestLock))
			{
				// The native cancel and the removal from the collection happen under one lock, so
				// the request cannot be cancelled and still be found in the collection.
				NativeMethods.conmon_client_request_cancel((conmon_client*)m_dapiResourceId.ToPointer(), request.Id);
				m_requests.Remove(request);
			}

			// The response is delivered outside the lock, so a callback that issues a new request
			// cannot deadlock on m_requestLock.
			var result = !isTimeOut ? Result.Cancelled : Result.TimedOut;
			request.ProcessResponse(result);
		}

		//--------------------------------------------------------------------------------------------
		// Subscription
		//--------------------------------------------------------------------------------------------

		/// <summary>
		/// Get maximum number of subscriptions.
		/// </summary>
		protected ushort MaxSubscriptions
		{
			get
			{
				return NativeMethods.conmon_client_max_subscriptions((conmon_client*)m_dapiResourceId.ToPointer());
			}
		}

		/// <summary>
		/// Get number of subscriptions.
		/// </summary>
		protected ushort NumSubscriptions
		{
			get
			{
				var client = (conmon_client*)m_dapiResourceId.ToPointer();
				var maxSubscriptions = NativeMethods.conmon_client_max_subscriptions(client);
				ushort i;
				ushort count = 0;

				// Subscription slots can be empty, so every index up to the maximum is checked and
				// only the non-null ones are counted.
				for (i = 0; i < maxSubscriptions; ++i)
				{
					var conMonSubscription = NativeMethods.conmon_client_subscription_at_index(client, i);
					if (conMonSubscription != null)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Get all subscriptions.
		/// </summary>
		protected System.Collections.Generic.List<ClientSubscription> AllSubscriptions
		{
			get
			{
				var subUnits = new System.Collections.Generic.List<ClientSubscription>();
				var client = (conmon_client*)m_dapiResourceId.ToPointer();
				var maxSubscriptions = NativeMethods.conmon_client_max_subscriptions(client);
				ushort i;

				for (i = 0; i < maxSubscriptions; ++i)
				{
					unsafe
					{
						var conMonSubscription = NativeMethods.conmon_client_subscription_at_index(client, i);
						if (conMonSubscription != null)
						{
							var subPtr = new IntPtr(conMonSubscription);
							subUnits.Add(new ClientSubscription(subPtr));
						}
					}
				}
				return subUnits;
			}
		}

		/// <summary>
		/// Get subscription.
		/// </summary>
		protected ClientSubscription GetSubscription(ChannelType channelType, string deviceName)
		{
			// Builds a new wrapper on every call instead of looking one up among the existing
			// subscriptions.
			return new ClientSubscription(m_dapiResourceId, channelType, deviceName);
		}

		/// <summary>
		/// Get whether the client is globally subscribed on a channel.
		/// </summary>
		protected bool IsGloballySubscribedOnChannel(ChannelType channelType)
		{
			return NativeMethods.conmon_client_is_subscribed_global((conmon_client*)m_dapiResourceId.ToPointer(), (ushort)channelType) == 0 ? false : true;
		}

		/// <summary>
		/// Must be called from ConMon when there have been subscription changes.
		/// </summary>
		protected virtual void ProcessSubscriptionChanges(ClientSubscription[] changedSubscriptions)
		{
		}

		/// <summary>
		/// Must be called from ConMon when a metering message is received.
		/// </summary>
		protected virtual void ProcessMeteringMessage(ChannelDirection channelDirection, MeteringRxMessage message)
		{
		}

		//----------------------------------------------------------------------------------------
		// Abstract state
		//----------------------------------------------------------------------------------------

		/// <summary>
		/// Optional state change handling in derives client (e.g. create control or monitor). Default implementation performs required base actions.
		/// </summary>
		protected virtual void HandleStateChanged(ClientState oldState)
		{
			// The body size limits are read again on each move into Connected, because they may
			// differ between server connections.
			if (m_connectionState == ClientState.Connected)
			{
				s_controlMessageMaxBodySize = (uint)NativeMethods.conmon_client_control_message_max_body_size((conmon_client*)m_dapiResourceId.ToPointer());
				s_monitoringMessageMaxBodySize = (uint)NativeMethods.conmon_client_monitoring_message_max_body_size((conmon_client*)m_dapiResourceId.ToPointer());
			}

			// If disconnection occurred then also cleanup requests.
			if (oldState == ClientState.Connected)
			{
				System.Collections.Generic.List<Request> requests;
				using (new Lock(m_requestLock))
				{
					// The requests are taken and the collection cleared under the lock, and they
					// are cancelled outside it, because CancelRequest takes the same lock.
					requests = m_requests.All;
					m_requests.Clear();
				}

				if (requests.Count > 0)
				{
					m_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "HandleStateChanged: cancelling {0} requests because client is in state {1}.", requests.Count, m_connectionState);
					foreach (var request in requests)
					{
						CancelRequest(request, false);
					}

					// After every request is cancelled, a non-zero native pending count means the
					// native client and the managed collection no longer agree.
					if (PendingRequestCount > 0)
					{
						m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "HandleStateChanged: client still has {0} pending requests", PendingRequestCount);
					}
				}
			}
		}

		/// <summary>
		/// Optional domain changing event handling in derived client (e.g. create control or monitor). Default implementation performs no actions and is suitable when no special event handling is required.
		/// </summary>
		protected virtual void HandleDomainChangingEvent()
		{
		}

		/// <summary>
		/// Optional domain changed event handling in derived client (e.g. create control or monitor). Default implementation performs no actions and is suitable when no special event handling is required.
		/// </summary>
		protected virtual void HandleDomainChangedEvent()
		{
		}

		/// <summary>
		/// Optional ddm connection changed event handling in derived client (e.g. create control or monitor). Default implementation performs no actions and is suitable when no special event handling is required.
		/// </summary>
		protected virtual void HandleDdmConnectionChangedEvent(bool ddmIsConnected)
		{
		}

		/// <summary>
		/// Write diagnostic summary to trace.
		/// </summary>
		protected void DiagnosticSummary()
		{
			// This blocks the calling thread, looping until StopDiagnosticSummary clears the flag,
			// and it only starts if no summary loop is already running.
			if (!m_runDiagnosticSummary)
			{
				// The first report is due at once; each later one is due 15000 ms after the
				// previous due time, not after the previous report.
				var nextRunTime = NativeMethods.GetTickCount64();

				m_runDiagnosticSummary = true;
				do
				{
					// 64-bit timer support.
					var currentTime = NativeMethods.GetTickCount64();
					// GetTickCount64 gives a 64-bit tick count, so this comparison does not fail
					// when a 32-bit tick count would wrap after about 49.7 days.
					if (currentTime >= nextRunTime)
					{
						// Every counter is read, reported, added into its total and reset under
						// one lock, so no increment can fall between the report and the reset.
						using (new Lock(m_diagnosticSummaryLock))
						{
							// Build message.
							var sb = new System.Text.StringBuilder();
							sb.AppendLine();
							sb.Append("Type \t\tSent\t\tRecv").AppendLine();
							sb.AppendLine();

							// Count
							sb.Append("Ctrl \t\t").AppendFormat("{0,4}", m_diagnosticSummaryControlSentDelta);
							// Each figure in parentheses is the running total so far plus the
							// current delta, because the totals are updated only after the message
							// is written. For example, a total of 100 and a delta of 5 print as 5
							// (105).
							sb.Append(" (").AppendFormat("{0,6}", (m_diagnosticSummaryControlSentTotal + m_diagnosticSummaryControlSentDelta)).Append(")");
							sb.Append("\t").AppendFormat("{0,4}", m_diagnosticSummaryControlRecvDelta);
							sb.Append(" (").AppendFormat("{0,6}", (m_diagnosticSummaryControlRecvTotal + m_diagnosticSummaryControlRecvDelta)).Append(")");

							sb.AppendLine();
							sb.Append("Mon  \t\t").AppendFormat("{0,4}", m_diagnosticSummaryMonitorSentDelta);
							sb.Append(" (").AppendFormat("{0,6}", (m_diagnosticSummaryMonitorSentTotal + m_diagnosticSummaryMonitorSentDelta)).Append(")");
							sb.Append("\t").AppendFormat("{0,4}", m_diagnosticSummaryMonitorRecvDelta);
							sb.Append(" (").AppendFormat("{0,6}", (m_diagnosticSummaryMonitorRecvTotal + m_diagnosticSummaryMonitorRecvDelta)).Append(")");

							// Response
							var responseCountTotal = m_diagnosticSummaryResponseCountDelta;
							uint responseTimeMeanDelta;
							if (responseCountTotal > 0)
							{
								// This is integer division, so the mean rounds down; for example,
								// 250 ms across 3 responses prints as 83. A period with no
								// responses prints 0.
								responseTimeMeanDelta = m_diagnosticSummaryResponseTimeDelta / responseCountTotal;
							}
							else
							{
								responseTimeMeanDelta = 0;
							}

							var responseCountMeanTotal = m_diagnosticSummaryResponseCountTotal + responseCountTotal;
							var responseTimeMeanSumTotal = m_diagnosticSummaryResponseTimeTotal + m_diagnosticSummaryResponseTimeDelta;
							// The response time total is stored here, in the middle of building
							// the report, unlike the other totals, which are updated after the
							// message is written.
							m_diagnosticSummaryResponseTimeTotal = responseTimeMeanSumTotal;
							var responseTimeTotalMeanTotal = responseCountMeanTotal > 0 ? responseTimeMeanSumTotal / responseCountMeanTotal : 0;
							var responseTimeMaxDelta = m_diagnosticSummaryResponseTimeDeltaMax;
							var responseTimeMaxTotal = m_diagnosticSummaryResponseTimeMax;
							// The overall maximum takes the larger of this period's maximum and
							// the maximum so far.
							var responseTimeMax = responseTimeMaxDelta > responseTimeMaxTotal ? responseTimeMaxDelta : responseTimeMaxTotal;
							m_diagnosticSummaryResponseTimeMax = responseTimeMax;

							sb.AppendLine();
							sb.Append("Response\t").AppendFormat("{0,4}", responseCountTotal);
							sb.Append(" (").AppendFormat("{0,6}", responseCountMeanTotal).Append(")");
							sb.AppendLine();

							// Latency
							var controlLatencyMeanDelta = m_diagnosticSummaryControlSentDelta;
							uint controlLatencyDeltaMean;
							if (controlLatencyMeanDelta > 0)
							{
								controlLatencyDeltaMean = m_diagnosticSummaryControlLatencyDeltaTotal / controlLatencyMeanDelta;
							}
							else
							{
								controlLatencyDeltaMean = 0;
							}

							var controlLatencyMeanTotal = m_diagnosticSummaryControlSentTotal + controlLatencyMeanDelta;
							var controlLatencySumTotal = m_diagnosticSummaryControlLatencyTotal + m_diagnosticSummaryControlLatencyDeltaTotal;
							// The latency total is stored here and then added to again in the
							// running totals update below.
							m_diagnosticSummaryControlLatencyTotal = controlLatencySumTotal;
							var controlLatencyTotalMean = controlLatencyMeanTotal > 0 ? controlLatencySumTotal / controlLatencyMeanTotal : 0;
							var controlLatencyMax = m_diagnosticSummaryControlLatencyDeltaMax;
							var controlLatencyMaxTotal = m_diagnosticSummaryControlLatencyMax;
							var controlLatencyMaxGlobal = controlLatencyMax > controlLatencyMaxTotal ? controlLatencyMax : controlLatencyMaxTotal;
							m_diagnosticSummaryControlLatencyMax = controlLatencyMaxGlobal;

							sb.AppendLine();
							sb.Append("Latency/ms\tMean\t\tMax").AppendLine();
							sb.Append("Ctrl\t\t").AppendFormat("{0,4}", controlLatencyDeltaMean);
							sb.Append(" (").AppendFormat("{0,6}", controlLatencyTotalMean).Append(")");
							sb.Append("\t").AppendFormat("{0,4}", m_diagnosticSummaryControlLatencyDeltaMax);
							sb.Append(" (").AppendFormat("{0,6}", m_diagnosticSummaryControlLatencyMax).Append(")");
							sb.AppendLine();

							sb.Append("Response\t").AppendFormat("{0,4}", responseTimeMeanDelta);
							sb.Append(" (").AppendFormat("{0,6}", responseTimeTotalMeanTotal).Append(")");
							sb.Append("\t").AppendFormat("{0,4}", m_diagnosticSummaryResponseTimeDeltaMax);
							sb.Append(" (").AppendFormat("{0,6}", m_diagnosticSummaryResponseTimeMax).Append(")");
							sb.AppendLine();

							// Write message.
							m_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, sb.ToString());

							// Update running totals.
							m_diagnosticSummaryControlSentTotal += m_diagnosticSummaryControlSentDelta;
							m_diagnosticSummaryControlRecvTotal += m_diagnosticSummaryControlRecvDelta;
							m_diagnosticSummaryMonitorSentTotal += m_diagnosticSummaryMonitorSentDelta;
							m_diagnosticSummaryMonitorRecvTotal += m_diagnosticSummaryMonitorRecvDelta;
							m_diagnosticSummaryControlLatencyTotal += m_diagnosticSummaryControlLatencyDeltaTotal;
							m_diagnosticSummaryResponseCountTotal += m_diagnosticSummaryResponseCountDelta;

							// Clear delta totals.
							m_diagnosticSummaryControlSentDelta = 0;
							m_diagnosticSummaryControlRecvDelta = 0;
							m_diagnosticSummaryMonitorSentDelta = 0;
							m_diagnosticSummaryMonitorRecvDelta = 0;
							m_diagnosticSummaryControlLatencyDeltaTotal = 0;
							m_diagnosticSummaryControlLatencyDeltaMax = 0;
							m_diagnosticSummaryResponseCountDelta = 0;
							m_diagnosticSummaryResponseTimeDelta = 0;
							m_diagnosticSummaryResponseTimeDeltaMax = 0;
						}

						// Advancing from the due time keeps a steady 15 s schedule; if the loop
						// falls behind, reports run back to back until the schedule catches up.
						nextRunTime += 15000;
					}
				}
				// Loops until StopDiagnosticSummary clears the flag.
				while (m_runDiagnosticSummary);
				// The flag is cleared once more on exit so that DiagnosticSummary can be started
				// again.
				m_runDiagnosticSummary = false;
			}
		}

		/// <summary>
		/// Cancel diagnostic summary.
		/// </summary>
		protected void StopDiagnosticSummary()
		{
			m_runDiagnosticSummary = false;
		}

		//--------------------------------------------------------------------------------------------
		// Private implementation
		//--------------------------------------------------------------------------------------------

		/// <summary>
		/// Configures the internal request limit for the client.
		/// </summary>
		private void ConfigureRequestLimit(ClientConfig config)
		{
			if (config == null)
			{
				m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Null config.");
				return;
			}

			// The request limit can only be changed while the client is disconnected; in any other
			// state the call is logged and ignored.
			if (m_connectionState != ClientState.Disconnected)
			{
				m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Request limit can not be reconfigured once client is connected or connecting.");
				return;
			}

			var ev = (conmon_client*)m_dapiResourceId.ToPointer();
			unsafe
			{
				if (config.RequestLimit == null)
				{
					var requestLimit = NativeMethods.conmon_client_request_limit(ev);
					m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Using default request limit of {0}.", requestLimit);
				}
				else
				{
					var desiredLimit = config.RequestLimit.Value;
					// The native call returns the limit that was actually applied, which can
					// differ from the one asked for, so the two are compared and a mismatch is
					// logged as a warning.
					var actualLimit = NativeMethods.conmon_client_set_request_limit(ev, desiredLimit);
					if (actualLimit == desiredLimit)
					{
						m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Request limit of {0} was successfully configured.", desiredLimit);
					}
					else
					{
						m_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Request limit of {0} required but achieved {1}.", desiredLimit, actualLimit);
					}
				}
			}
		}

		/// <summary>
		/// Handle max body size event.
		/// </summary>
		private void HandleMaxBodySizeChangedEvent()
		{
			s_controlMessageMaxBodySize = (uint)NativeMethods.conmon_client_control_message_max_body_size((conmon_client*)m_dapiResourceId.ToPointer());
			s_monitoringMessageMaxBodySize = (uint)NativeMethods.conmon_client_monitoring_message_max_body_size((conmon_client*)m_dapiResourceId.ToPointer());
		}

		//--------------------------------------------------------------------------------------------
		// Dispose pattern
		//--------------------------------------------------------------------------------------------

		/// <summary>
		/// Explicit dispose function.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Suppresses finalization once disposed; the class defines no finalizer, so native
			// cleanup happens only through Dispose.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose function.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// If we have a resource to dispose then dispose.
			if (disposing)
			{
				conmon_client_free();
			}
		}

		/// <summary>
		/// GC instance manager.
		/// </summary>
		internal static InstanceRegistry Instances = new InstanceRegistry();

		/// <summary>
		/// Maximum control message body size.
		/// </summary>
		private static uint s_controlMessageMaxBodySize = 1448u;

		/// <summary>
		/// Maximum monitoring message body size.
		/// </summary>
		private static uint s_monitoringMessageMaxBodySize = 1448u;

		/// <summary>
		/// ConMon client resource id for use by DAPI functions.
		/// </summary>
		private IntPtr m_dapiResourceId;

		/// <summary>
		/// Holds current connection state for ConMon client.
		/// </summary>
		private ClientState m_connectionState = ClientState.Disconnected;

		/// <summary>
		/// Indicates network sockets changed.
		/// </summary>
		private bool m_socketsChanged;

		/// <summary>
		/// Lock request collection.
		/// </summary>
		private object m_requestLock = new object();
		private readonly object m_connectionStateLock = new object();

		/// <summary>
		/// Active request collection.
		/// </summary>
		private RequestCollection<Request> m_requests = new RequestCollection<Request>();

		/// <summary>
		/// Client trace.
		/// </summary>
		System.Diagnostics.TraceSource m_trace = Trace2.CreateDefaultTrace(Trace2.ID.Client);

		/// <summary>
		/// Active requests limit.
		/// </summary>
		private uint m_activeRequestsLimit;

		/// <summary>
		/// Control send/recv task period.
		/// </summary>
		internal int ConnectionCheckWaitTimeMs = 50;

		/// <summary>
		/// Connection wait print period.
		/// </summary>
		internal int ConnectionWaitDiagnosticPeriodMs = 60000;

		//----------------------------------------------------------------------------------------
		// Diagnostic summary
		//----------------------------------------------------------------------------------------
		
		/// <summary>
		/// Control summary timer.
		/// </summary>
		private bool m_runDiagnosticSummary;

		/// <summary>
		/// Diagnostic summary lock.
		/// </summary>
		private object m_diagnosticSummaryLock  = new object();

		/// <summary>
		/// Diagnostic summary, control, sent, delta.
		/// </summary>
		private uint m_diagnosticSummaryControlSentDelta;

		/// <summary>
		/// Diagnostic summary, control, sent, total.
		/// </summary>
		private uint m_diagnosticSummaryControlSentTotal;

		/// <summary>
		/// Diagnostic summary, control, recv, delta.
		/// </summary>
		private uint m_diagnosticSummaryControlRecvDelta;

		/// <summary>
		/// Diagnostic summary, control, recv, total.
		/// </summary>
		private uint m_diagnosticSummaryControlRecvTotal;

		/// <summary>
		/// Diagnostic summary, monitor, sent, delta.
		/// </summary>
		private uint m_diagnosticSummaryMonitorSentDelta;

		/// <summary>
		/// Diagnostic summary, monitor, sent, total.
		/// </summary>
		private uint m_diagnosticSummaryMonitorSentTotal;

		/// <summary>
		/// Diagnostic summary, monitor, recv, delta.
		/// </summary>
		private uint m_diagnosticSummaryMonitorRecvDelta;

		/// <summary>
		/// Diagnostic summary, monitor, recv, total.
		/// </summary>
		private uint m_diagnosticSummaryMonitorRecvTotal;

		/// <summary>
		/// Diagnostic summary, control, latency, deltaTotal.
		/// </summary>
		private uint m_diagnosticSummaryControlLatencyDeltaTotal;

		/// <summary>
		/// Diagnostic summary, control, latency, deltaMax.
		/// </summary>
		private uint m_diagnosticSummaryControlLatencyDeltaMax;

		/// <summary>
		/// Diagnostic summary, control, latency, sum.
		/// </summary>
		private uint m_diagnosticSummaryControlLatencyTotal;

		/// <summary>
		/// Diagnostic summary, control, latency, max.
		/// </summary>
		private uint m_diagnosticSummaryControlLatencyMax;

		/// <summary>
		/// Diagnostic summary, control, response, sent, delta.
		/// </summary>
		private uint m_diagnosticSummaryResponseCountDelta;

		/// <summary>
		/// Diagnostic summary, control, response, sent, total.
		/// </summary>
		private uint m_diagnosticSummaryResponseCountTotal;

		/// <summary>
		/// Diagnostic summary, control, response, time, deltaTotal.
		/// </summary>
		private uint m_diagnosticSummaryResponseTimeDelta;

		/// <summary>
		/// Diagnostic summary, control, response, time, delta, max.
		/// </summary>
		private uint m_diagnosticSummaryResponseTimeDeltaMax;

		/// <summary>
		/// Diagnostic summary, control, response, time, total.
		/// </summary>
		private uint m_diagnosticSummaryResponseTimeTotal;

		/// <summary>
		/// Diagnostic summary, control, response, time, max.
		/// </summary>
		private uint m_diagnosticSummaryResponseTimeMax;

		//----------------------------------------------------------------------------------------
		// Fenrovo vendor messages handling
		//----------------------------------------------------------------------------------------

		/// <summary>
		/// Handler informed about Fenrovo vendor messages.
		/// </summary>
		FenrovoVendorMessagesHandler m_fenrovoVendorMessagesHandler;
	}
}
