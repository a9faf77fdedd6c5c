/*
 * Wraps a connected simplex or duplex client behind IAccessesService, so callers run a delegate
 * against the live service proxy without handling locking or failures. Each call first locks the
 * ConnectedManagedClient object, which is the same monitor its connect and fault code uses, so the
 * client cannot be swapped or dropped mid-call. It then checks Connected() and holds the proxy's
 * ClientLock while the delegate runs. Exceptions are logged by the base class and turned into
 * false or default(TResult).
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using PRIRORA.NetworkClientManagerLib;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>
    /// Access the service.
    /// </summary>
    public abstract class ManagedClientServiceAccessor
    {
        protected ManagedClientServiceAccessor()
        {
        }

        #region Implementation

        public static readonly TraceSource TraceSource = new SeverityTraceSource("NetworkConnectedClientManagerLib.ManagedClientServiceAccessor");

        /// <summary>
        /// The delegate is passed as context, so its ToString() appears in the log. A null context
        /// prints "[no context]". Timeouts are logged as warnings with just the message, and
        /// anything else as an error with the full exception.
        /// </summary>
        protected void HandleExceptionAccessingService(Exception exception, object context)
        {
            if (exception is TimeoutException)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Timed out on {0}: {1}.", context ?? "[no context]", exception.Message);
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Exception on {0}: {1}", context ?? "[no context]", exception);
            }
        }
        #endregion
    }

    public sealed class ManagedClientServiceAccessor<TService> : ManagedClientServiceAccessor, IAccessesService<TService>
        where TService : class, IKeepAlive
    {
        private readonly ConnectedSimplexManagedClient<TService> managedClient;

        public ManagedClientServiceAccessor(ConnectedSimplexManagedClient<TService> managedClient)
        {
            this.managedClient = managedClient;
        }

        bool IAccessesService<TService>.AccessService(Action<TService> action)
        {
            // Holding this lock also blocks the watch timer's connect, close and fault handling
            // for as long as the action runs.
            lock (this.managedClient)
            {
                // A disconnected service and a throwing action both return false, so callers
                // cannot tell them apart.
                if (!this.managedClient.Connected()) return false;
                // Locks are always taken in the same order: the managed client first, then
                // ClientLock. The ClientLock getter re-enters the first lock and counts the
                // request.
                lock (this.managedClient.ClientLock)
                {
                    try
                    {
                        action(this.managedClient.Client);
                    }
                    catch (Exception ex)
                    {
                        this.HandleExceptionAccessingService(ex, action);
                        return false;
                    }
                    return true;
                }
            }
        }

        TResult IAccessesService<TService>.AccessService<TResult>(Func<TService, TResult> func)
        {
            lock (this.managedClient)
            {
                // For value types the default is indistinguishable from a real result. For
                // example, an int function returns 0 both when disconnected and when it fails.
                if (!this.managedClient.Connected()) return default(TResult);
                lock (this.managedClient.ClientLock)
                {
                    try
                    {
                        // Reading Client increments the client's request counter that Show prints.
                        return func(this.managedClient.Client);
                    }
                    catch (Exception ex)
                    {
                        this.HandleExceptionAccessingService(ex, func);
                    }
                    return default(TResult);
                }
            }
        }
    }

    public sealed class ManagedClientServiceAccessor<TService, TServiceCallback> : ManagedClientServiceAccessor, IAccessesService<TService>
        where TService : class, IKeepAlive
        where TServiceCallback : class
    {
        private readonly ConnectedDuplexManagedClient<TService, TServiceCallback> managedClient;

        public ManagedClientServiceAccessor(ConnectedDuplexManagedClient<TService, TServiceCallback> managedClient)
        {
            this.managedClient = managedClient;
        }

        bool IAccessesService<TService>.AccessService(Action<TService> action)
        {
            // Same sequence as the simplex accessor: lock the connected client, check the
            // connection, then lock ClientLock and run the action.
            lock (this.managedClient)
            {
                if (!this.managedClient.Connected()) return false;
                lock (this.managedClient.ClientLock)
                {
                    try
                    {
                        action(this.managedClient.Client);
                    }
                    catch (Exception ex)
                    {
                        this.HandleExceptionAccessingService(ex, action);
                        return false;
                    }
                    return true;
                }
            }
        }

        TResult IAccessesService<TService>.AccessService<TResult>(Func<TService, TResult> func)
        {
            lock (this.managedClient)
            {
                // As in the simplex version, a disconnected service or an exception yields
                // default(TResult).
                if (!this.managedClient.Connected()) return default(TResult);
                lock (this.managedClient.ClientLock)
                {
                    try
                    {
                        return func(this.managedClient.Client);
                    }
                    catch (Exception ex)
                    {
                        this.HandleExceptionAccessingService(ex, func);
                    }
                    return default(TResult);
                }
            }
        }
    }
}
