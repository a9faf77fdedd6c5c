/*
 * Adds a periodic one-way keep-alive to every stored callback channel. A one-shot timer first
 * fires ten seconds after construction. Each pass walks a snapshot of the stored contexts, sends
 * OneWayKeepAlive with an optional per-call operation timeout, and aborts channels whose send
 * throws. The timer is then re-armed for two seconds later. Because re-arming happens only after a
 * pass finishes, passes never overlap, and once application shutdown begins no pass sends or
 * re-arms.
 */
using System;
using PRIRORA.NetworkUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkServiceManagerLib
{
    public class OperationContextManagerWithKeepAlive<TKey, TInterface> : OperationContextManager<TKey, TInterface> where TInterface: IKeepAlive
    {
        public OperationContextManagerWithKeepAlive(TimeSpan? callbackOperationTimeout = null)
        {
            m_callbackOperationTimeout = callbackOperationTimeout;

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"OperationContextManagerWithKeepAlive: Starting keep alive timer for {typeof(TInterface)}.");

            lock (m_keepAliveTimerLock)
            {
                // A period of Infinite makes the timer fire once; SendKeepAliveMessage re-arms it
                // after each pass.
                m_keepAliveTimer = new System.Threading.Timer(SendKeepAliveMessage, null, m_keepAliveTimeSpan, System.Threading.Timeout.InfiniteTimeSpan);
            }
        }

        void SendKeepAliveMessage(object state)
        {
            if (LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                return;
            }

            try
            {
                ThreadManager.AddAndSetDebugName($"OperationContextManager[{typeof(TInterface)}].SendKeepAlive");

                // Iterates a copy, so the network calls run without the dictionary lock.
                foreach (var kvp in GetOperationContexts())
                {
                    TimeSpan? oldTimeout =  null;   

                    try
                    {
                        // The channel's own timeout is saved and replaced by the configured one
                        // only around this send, then restored in the finally block. With no
                        // configured timeout, the channel is left untouched.
                        if (m_callbackOperationTimeout != null)
                        {
                            oldTimeout = kvp.Value.Channel.OperationTimeout;
                            kvp.Value.Channel.OperationTimeout = m_callbackOperationTimeout.Value;
                        }

                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"[{typeof(TInterface)}]: SendKeepAlive: Sending keep alive.");

                        kvp.Value.GetCallbackChannel<TInterface>().OneWayKeepAlive($"Keep alive from {typeof(TInterface)} (on {Singleton<HostNetworkInfo>.Instance.GetMainIpAddress()})");
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"[{typeof(TInterface)}]: SendKeepAlive: Sending keep alive failed with: {ex.Message} : {ex.GetType()}");

                        // An aborted channel ends in the Closed state, which the base class's
                        // obsolete-context scan treats as removable.
                        kvp.Value.Channel?.Abort();
                    }
                    finally
                    {
                        if (oldTimeout != null && kvp.Value.Channel != null)
                        {
                            kvp.Value.Channel.OperationTimeout = oldTimeout.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"[{typeof(TInterface)}]: SendKeepAlive: Unexpected exception: {ex}");
            }

            finally
            {
                try
                {
                    if (!LifetimeManagement.ApplicationHasBegunShuttingDown)
                    {
                        lock (m_keepAliveTimerLock)
                        {
                            // Re-arming in finally keeps the cycle going even after an unexpected
                            // exception in the pass.
                            m_keepAliveTimer?.Change(m_keepAliveInterval, System.Threading.Timeout.InfiniteTimeSpan);
                        }
                    }
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"[{typeof(TInterface)}]: SendKeepAlive: Exception resetting timer {ex}");
                }

                ThreadManager.ClearDebugName();
            }
        }

        readonly System.Threading.Timer m_keepAliveTimer;
        readonly TimeSpan? m_callbackOperationTimeout;
        readonly object m_keepAliveTimerLock = new object();
        /// <summary>
        /// Delay before the first pass after construction.
        /// </summary>
        readonly TimeSpan m_keepAliveTimeSpan = TimeSpan.FromSeconds(10.0);
        /// <summary>
        /// Pause between the end of one pass and the start of the next.
        /// </summary>
        readonly TimeSpan m_keepAliveInterval = TimeSpan.FromSeconds(2.0);
    }
}
