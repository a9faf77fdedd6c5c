using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.DirectData;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using JetBrains.Annotations;

namespace PRIRORA.AssignerService
{
	/// <summary>
	/// Calls are delivered one at a time on the captured synchronization context, so each handler
	/// here runs on that thread and must not block for long.
	/// </summary>
	[CallbackBehavior(UseSynchronizationContext = true, ConcurrencyMode = ConcurrencyMode.Single)]
	public class AssignerServiceCallbackHandler : KeepAliveService, IAssignerServiceCallback
		{
         

			/// <summary>
			/// Returned by AssignerServiceCallbackVersion so the service can check which callback
			/// contract this client implements.
			/// </summary>
			private const int callbackVersion = 4;
			private readonly IAssignerLibSpecific assignerSpecific;

			private readonly AssignerLib.AssignerClient client;
		    private readonly Dictionary<DirectDataType, Action<DirectDataEventArgs>> directDataHandlers = new Dictionary<DirectDataType, Action<DirectDataEventArgs>>();

			public AssignerServiceCallbackHandler(IAssignerLibSpecific assigner, AssignerLib.AssignerClient client) {
                this.assignerSpecific = assigner;
				this.client = client;
			}
		    private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(AssignerServiceCallbackHandler));

			public int AssignerServiceCallbackVersion() {
				return callbackVersion;
			}

			public void ReturnMessage(string mess) {
				trace.TraceEvent(TraceEventType.Information, 0, "got message \"{0}\"", mess);
			}

			public void ReturnProxyDisplayMessage(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, int functionHandle, MsgEventArgs e)
			{
				try {
					if (assignerSpecific != null) {
						// The injection runs on a worker task so the single-threaded callback
						// returns at once; failures inside the task are only traced, never
						// reported back to the caller.
						Task.Run(
							() => {
								try { ThreadManager.AddAndSetDebugName("ReturnProxyDisplayMessage");
									assignerSpecific.InjectProxyDisplayMessage(clientsIdeaOfServerLocation, functionHandle, e);
								} catch ( Exception exception ) {
									trace.TraceEvent(TraceEventType.Error, 0, "ReturnProxyDisplayMessage: {0}", exception);
								} finally {
									ThreadManager.ClearDebugName();
								}
							}
						);
					}
				}catch(Exception exception) {
					trace.TraceEvent(TraceEventType.Error, 0, "ReturnProxyDisplayMessage failed with {0}", exception);
				}
			}

			/// <summary>
			/// Called by router when it wishes to direct display a message of some kind. Can be called by three kernels:
			/// 1) program controlled display of modals
			/// 2) intervening in a modal query so the driver can display something
			/// 3) translating a status query into a ProxyDisplayMessage, if the other driver wouldn't otherwise display something
			/// for all kernels, the function handle can be used to tell us what function the message came from
			/// In the final case it will return ReadThisStatus this function directly afterwards
			/// </summary>
			/// <param name="serverInstanceId">the id the server reported for itself at connect</param>
			/// <param name="clientsIdeaOfServerLocation">the clients notion of its own location. NOT the same as server location</param>
			/// <param name="functionHandle">the function that originated this object, or a special value for the three kernels</param>
			/// <param name="e">the message. WinUsaManager.MessageFromDevice should be acceptable for now</param>
			public void ReturnProxyAllDisplayMessage(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, int functionHandle, MsgEventArgs e) {
				try {
					if (assignerSpecific != null) {
						// Same pattern as ReturnProxyDisplayMessage: hand off to a task so the
						// callback thread is released before the display work runs.
						Task.Run(
							() => {
								try { ThreadManager.AddAndSetDebugName("ReturnProxyAllDisplayMessage");
									assignerSpecific.InjectProxyAllDisplayMessage(clientsIdeaOfServerLocation, functionHandle, e);
								} catch (Exception exception) {
									trace.TraceEvent(TraceEventType.Error, 0, "ReturnProxyAllDisplayMessage: {0}", exception);
								} finally {
									ThreadManager.ClearDebugName();
								}
							}
						);
					}
				} catch (Exception exception) {
					trace.TraceEvent(TraceEventType.Error, 0, "ReturnProxyAllDisplayMessage failed with {0}", exception);
				}
			}

			public void ReturnBatch(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch) {
				// Unlike the display messages this runs inline on the callback thread, so a slow
				// or throwing HandleBatchDisplay holds up or faults this callback.
				assignerSpecific?.HandleBatchDisplay(serverInstanceId, clientsIdeaOfServerLocation, batch);
			}

		    public void ReturnDirectData(DirectDataType type, DirectDataEventArgs e) {
		        try {
		            trace.TraceEvent(TraceEventType.Information, 0, "ReturnDirectData (client {0}) called with data type {1}", client.Name, type);
                    // The handler runs while the lock is held, so a handler that calls
                    // RegisterDirectDataHandler re-enters the same lock on the same thread; data
                    // types with no registered handler are dropped silently.
                    lock (directDataHandlers) {
                        Action<DirectDataEventArgs> action;
                        if (directDataHandlers.TryGetValue(type, out action)) {
                            action(e);
                        }
                    }
		        } catch (Exception exception) {
		            trace.TraceEvent(TraceEventType.Error, 0, "ReturnDirectData failed with {0}", exception);
		        }
			}

		    public void RegisterDirectDataHandler([NotNull] DirectDataType type, [NotNull] Action<DirectDataEventArgs> handler) {
		        lock (directDataHandlers) {
		            // Only one handler per data type; a second registration throws rather than
		            // replacing the first, and there is no way to remove one.
		            if (directDataHandlers.ContainsKey(type)) {
		                throw new InvalidOperationException("An action for this type is already reigstered.");
		            }
		            directDataHandlers[type] = handler;
		        }
		    }


		    public void PleaseResynchronise(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation) {
				// serverInstanceId and location are ignored; any server asking triggers a full
				// resync of this client.
				client.RequestResynchronise();
			}
		} //class
} //ns
