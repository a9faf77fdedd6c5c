using System;

namespace DanteFacade.ConMon
{
	public abstract unsafe partial class Client
	{
		//--------------------------------------------------------------------------------------------
		// Requests to the ConMon server: each is submitted natively and answered through
		// ProcessRequestResponse; one the API refuses outright is answered at once with its error.
		//--------------------------------------------------------------------------------------------

		/// <summary>Subscribes to the request's channel of the named device.</summary>
		protected void Subscribe(SubscriptionRequest request)
		{
			using (var context = new msclr.interop.marshal_context())
			{
				Submit(request, NativeMethods.conmon_client_subscribe(ClientHandle, request.Id, (ushort)request.Channel, context.marshal_as(request.DeviceName)));
			}
		}

		/// <summary>Unsubscribes from the request's channel of the named device.</summary>
		protected void Unsubscribe(SubscriptionRequest request)
		{
			using (var context = new msclr.interop.marshal_context())
			{
				Submit(request, NativeMethods.conmon_client_unsubscribe(ClientHandle, request.Id, (ushort)request.Channel, context.marshal_as(request.DeviceName)));
			}
		}

		/// <summary>Subscribes to the request's channel of every device.</summary>
		protected void GlobalSubscribe(GlobalSubscriptionRequest request)
		{
			Submit(request, NativeMethods.conmon_client_subscribe_global(ClientHandle, request.Id, (ushort)request.Channel));
		}

		protected void GlobalUnsubscribe(GlobalSubscriptionRequest request)
		{
			Submit(request, NativeMethods.conmon_client_unsubscribe_global(ClientHandle, request.Id, (ushort)request.Channel));
		}

		/// <summary>Sends the request's message on the control channel (to its device, or to all).</summary>
		protected void SendControlMessage(TxMessageRequest request)
		{
			using (var context = new msclr.interop.marshal_context())
			fixed (byte* vendorId = request.Message.VendorId.Bytes)
			fixed (byte* body = request.Message.Payload.Data)
			{
				var device = request.Message.DestinationDeviceName != null ? context.marshal_as(request.Message.DestinationDeviceName) : null;
				Submit(request, NativeMethods.conmon_client_send_control_message(ClientHandle, request.Id, device, (conmon_vendor_id_t*)vendorId, body, (ushort)request.Message.Payload.Length));
			}
		}

		/// <summary>Sends the request's message on the given monitoring channel.</summary>
		protected void SendMonitoringMessage(TxMessageRequest request, ChannelType channelType)
		{
			fixed (byte* vendorId = request.Message.VendorId.Bytes)
			fixed (byte* body = request.Message.Payload.Data)
			{
				Submit(request, NativeMethods.conmon_client_send_monitoring_message(ClientHandle, request.Id, (ushort)channelType, (conmon_vendor_id_t*)vendorId, body, (ushort)request.Message.Payload.Length));
			}
		}

		/// <summary>Starts (value true) or stops receiving control messages.</summary>
		protected void RegisterForControlMessages(ValueRequest<bool> request)
		{
			Submit(request, NativeMethods.conmon_client_register_control_messages(ClientHandle, request.Id, request.Value ? 1u : 0u));
		}

		/// <summary>Starts or stops receiving the monitoring messages of the request's channel and direction.</summary>
		protected void RegisterForMonitoringMessages(MonitoringMessageRequest request)
		{
			Submit(request, NativeMethods.conmon_client_register_monitoring_messages(ClientHandle, request.Id, (ushort)request.Channel, (ushort)request.Direction, request.Status ? 1u : 0u));
		}

		/// <summary>Sets the client connecting (again) to the ConMon server; answered at once.</summary>
		protected void EnableClientAutoConnect(BlankRequest request)
		{
			request.ProcessResponse(NativeMethods.conmon_client_auto_connect(ClientHandle));
		}

		conmon_client* ClientHandle
		{
			get { return (conmon_client*)m_dapiResourceId.ToPointer(); }
		}

		void Submit(Request request, uint result)
		{
			if (result == (uint)Result.Success)
			{
				AddPendingRequest(request);
			}
			else
			{
				request.ProcessResponse(result);
			}
		}
	}
}
