/*
 * Hands out one shared WS-Discovery client built on the standard UDP discovery endpoint. It
 * creates the client on first request and discards it on demand, so the next request builds a
 * fresh one. Creation raises the multicast time-to-live when the endpoint's binding exposes a UDP
 * transport element. It also attaches an endpoint behaviour whose nested invoker answers any
 * callback operation the client has no handler for. The getter and the teardown run under the same
 * lock. A creation failure is logged and yields null, and the following call tries again.
 */
namespace NetworkDatabase
{
    using System;
    using System.Diagnostics;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.ServiceModel.Discovery;

    //
    // A manager class that is used to obtain Discovery Proxy that can be used to announce itself or
    //      to listen for discovery announcements. 
    // 
    //  
    class DiscoveryClientManager
    {
        /// <summary>
        /// Every read or write of discoveryClient happens while holding this lock, in both
        /// GetDiscoveryClient and KillDiscoveryClient.
        /// </summary>
        private readonly object padlockRemoveMeThreadSafety = new object();

        // the actual discovery instance that is exposed by this manager class
        private DiscoveryClient discoveryClient;


        public DiscoveryClientManager()
        {
        }


        static readonly PRIRORA.Severity.SeverityTraceSource SeverityTraceSource =
                new PRIRORA.Severity.SeverityTraceSource("DiscoveryClientManager", SourceLevels.Information);

        /// <summary>
        /// Returns the cached client when one exists; otherwise it builds and adjusts the endpoint,
        /// then caches the new client. All callers share that instance, so a KillDiscoveryClient
        /// from one caller affects all of them.
        /// </summary>
        public DiscoveryClient GetDiscoveryClient()
        {
            lock (padlockRemoveMeThreadSafety)
            {
                if (discoveryClient == null)
                {
                    try
                    {
                        var discoveryEndpoint = new UdpDiscoveryEndpoint();
                        // Both type checks only log when they fail, and the client is still
                        // created with whatever time-to-live the binding already carries.
                        if (discoveryEndpoint.Binding is CustomBinding binding)
                        {
                            if (binding.Elements.Find<TransportBindingElement>() is UdpTransportBindingElement udpTransportBindingElement)
                            {
                                udpTransportBindingElement.TimeToLive =
                                    31; // this should allow announcements to traverse the network with maximum number of hops. 
                            }
                            else
                            {
                                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                    $"GetDiscoveryClient: Could not set TTL: Failed to find UDP transport binding element.");
                            }
                        }
                        else
                        {
                            SeverityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                $"GetDiscoveryClient: Could not set TTL: Failed to get custom binding.");
                        }

                        // Answer unhandled callback operations with an empty message
                        discoveryEndpoint.Behaviors.Add(new UnhandledCallbackBehavior());

                        // create the discovery client
                        discoveryClient = new DiscoveryClient(discoveryEndpoint);

                        SeverityTraceSource.TraceEvent(TraceEventType.Information, 0,
                            $"GetDiscoveryClient: New Discovery Client created.");
                    }
                    catch (Exception e)
                    {
                        // Any exception, including one from the DiscoveryClient constructor,
                        // leaves the field null. This call then returns null, and the next call
                        // repeats the whole construction.
                        SeverityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"GetDiscoveryClient: Error creating client {e}");
                        discoveryClient = null;
                    }
                }

                return discoveryClient;
            }
        }


        /// <summary>
        /// Does nothing when no client exists. A failing Close is only logged and the field is
        /// cleared regardless, so the next GetDiscoveryClient always builds a new client.
        /// </summary>
        public void KillDiscoveryClient()
        {
            lock (padlockRemoveMeThreadSafety)
            {
                if (discoveryClient != null)
                {
                    try
                    {
                        this.discoveryClient.Close();
                    }
                    catch (Exception e)
                    {
                        SeverityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"KillDiscoveryClient: Error closing: {e}");
                    }

                    this.discoveryClient = null;
                }
            }
        }

        /// <summary>
        /// Client-side only: the binding, dispatch and validation hooks are empty.
        /// ApplyClientBehavior replaces the invoker of the callback runtime's unhandled-operation
        /// slot.
        /// </summary>
        private class UnhandledCallbackBehavior : IEndpointBehavior
        {
            public UnhandledCallbackBehavior()
            {
            }


            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
            {
            }


            /// <summary>
            /// Callback messages whose action matches no callback operation go to the unhandled
            /// dispatch operation. Giving it EmptyReplyInvoker makes each such message get an empty
            /// reply instead of the runtime's default handling.
            /// </summary>
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                if (clientRuntime == null)
                {
                    throw new ArgumentNullException("clientRuntime");
                }

                clientRuntime.CallbackDispatchRuntime.UnhandledDispatchOperation.Invoker =
                    new EmptyReplyInvoker();
            }


            public void ApplyDispatchBehavior(
                ServiceEndpoint endpoint,
                EndpointDispatcher endpointDispatcher)
            {
            }


            public void Validate(ServiceEndpoint endpoint)
            {
            }


            /// <summary>
            /// Ignores its inputs and returns a message with MessageVersion.None and an empty
            /// action, with no output parameters.
            /// </summary>
            private class EmptyReplyInvoker : IOperationInvoker
            {
                public EmptyReplyInvoker()
                {
                }


                /// <summary>
                /// Because this reports true, the dispatcher uses Invoke, and the Begin/End pair
                /// below only throws NotSupportedException.
                /// </summary>
                public bool IsSynchronous => true;


                public object[] AllocateInputs()
                {
                    return new object[1];
                }


                public object Invoke(
                    object instance,
                    object[] inputs,
                    out object[] outputs)
                {
                    outputs = new object[0];
                    return Message.CreateMessage(MessageVersion.None, string.Empty);
                }


                public System.IAsyncResult InvokeBegin(
                    object instance,
                    object[] inputs,
                    AsyncCallback callback,
                    object state)
                {
                    throw new NotSupportedException();
                }


                public object InvokeEnd(object instance, out object[] outputs, System.IAsyncResult result)
                {
                    throw new NotSupportedException();
                }
            }
        }
    }
}
