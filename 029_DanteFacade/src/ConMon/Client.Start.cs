using System;
using System.Diagnostics;

namespace DanteFacade.ConMon
{
	public abstract unsafe partial class Client
	{
		/// <summary>
		/// Makes the native ConMon client from the configuration, registers it for the native
		/// callbacks and sets it connecting to the local ConMon server.
		/// </summary>
		protected Client(ClientConfig config, DapiEnvironment dapiEnvironment, TraceSource trace)
		{
			if (config == null) throw new ArgumentNullException("config");
			if (dapiEnvironment == null) throw new ArgumentNullException("dapiEnvironment");
			if (trace != null) m_trace = trace;

			conmon_client* client = null;
			var result = NativeMethods.conmon_client_new_dapi((dapi*)dapiEnvironment.Id.ToPointer(), config.Config, &client);
			if (result != (uint)Result.Success)
			{
				throw new InvalidOperationException("conmon_client_new_dapi failed: " + new string(NativeMethods.aud_error_message(result, null)));
			}
			m_dapiResourceId = new IntPtr(client);
			Instances.Register(m_dapiResourceId, this);
			NativeMethods.conmon_client_set_connection_state_changed_callback(client, &Module1.OnConnectionStateChanged);
			NativeMethods.conmon_client_set_response_callback(client, &Module1.OnClientRequestResponse);
			NativeMethods.conmon_client_set_monitoring_message_callback(client, &Module1.OnMonitoringMessage);
			NativeMethods.conmon_client_set_control_message_callback(client, &Module1.OnControlMessage);

			ConfigureRequestLimit(config);
			m_activeRequestsLimit = NativeMethods.conmon_client_request_limit(client);

			result = NativeMethods.conmon_client_auto_connect(client);
			if (result != (uint)Result.Success)
			{
				m_trace.TraceEvent(TraceEventType.Error, 0, "conmon_client_auto_connect failed: {0}", new string(NativeMethods.aud_error_message(result, null)));
			}
			ProcessConnectionStateChanged();
		}

		/// <summary>
		/// Hands a submitted request to the pending collection, so that its response finds it.
		/// </summary>
		protected void AddPendingRequest(Request request)
		{
			using (new Lock(m_requestLock))
			{
				m_requests.Add(request);
			}
		}

		/// <summary>
		/// Must be called from ConMon when the response to a request arrives.
		/// </summary>
		internal void ProcessRequestResponse(void* requestId, uint error)
		{
			Request request;
			using (new Lock(m_requestLock))
			{
				request = m_requests.Take(requestId);
			}
			if (request == null)
			{
				m_trace.TraceEvent(TraceEventType.Warning, 0, "RECV: response {0} to an unknown request.", (long)requestId);
				return;
			}
			using (new Lock(m_diagnosticSummaryLock))
			{
				var age = (uint)request.Age;
				m_diagnosticSummaryResponseCountDelta++;
				m_diagnosticSummaryResponseTimeDelta += age;
				if (age > m_diagnosticSummaryResponseTimeDeltaMax) m_diagnosticSummaryResponseTimeDeltaMax = age;
			}
			request.FreeResources();
			request.ProcessResponse(error);
		}

		/// <summary>
		/// Must be called from ConMon when subscriptions have changed.
		/// </summary>
		internal void ProcessSubscriptionsChanged(uint numChanges, conmon_client_subscription** changes)
		{
			var changed = new ClientSubscription[numChanges];
			for (uint i = 0; i < numChanges; i++)
			{
				changed[i] = new ClientSubscription(new IntPtr(changes[i]));
			}
			ProcessSubscriptionChanges(changed);
		}
	}
}
