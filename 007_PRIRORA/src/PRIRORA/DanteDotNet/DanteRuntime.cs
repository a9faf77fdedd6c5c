using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet
{
    /// <summary>
    /// The Dante runtime the managed layer shares: one event-loop thread runs the native runtime
    /// and, between its steps, the work the browser, domain handler, devices and ConMon clients
    /// have queued. Objects tied to the runtime are disposed on that thread.
    /// </summary>
    public class DanteRuntime : DanteFacade.Runtime.DanteRuntime
    {
        /// <summary>
        /// Identifies each registered work callback, one per kind of user of the runtime.
        /// </summary>
        public enum WorkCallbackId
        {
            BrowserTearDownTimeoutMilliseconds,
            reasonID,
            Client,
            namesToken,
            containerHeader,
        }

        private readonly ConcurrentDictionary<WorkCallbackId, Func<uint, bool>> workCallbacks = new ConcurrentDictionary<WorkCallbackId, Func<uint, bool>>();
        private readonly List<Func<bool>> hasWorkCallbacks = new List<Func<bool>>();
        private readonly ConcurrentQueue<IDisposable> pendingDisposals = new ConcurrentQueue<IDisposable>();
        private Thread eventLoopThread;

        public DanteRuntime(DanteFacade.DapiEnvironment dapiEnvironment, TraceSource traceSource)
            : base(dapiEnvironment, traceSource)
        {
        }

        /// <summary>
        /// Starts the event loop on its own background thread; a second call does nothing.
        /// </summary>
        public void Start()
        {
            lock (hasWorkCallbacks)
            {
                if (eventLoopThread != null)
                {
                    return;
                }

                eventLoopThread = new Thread(() => DanteEventLoop(() => true))
                {
                    IsBackground = true,
                    Name = "Dante Runtime",
                };
            }

            ThreadManager.Add(eventLoopThread);
            eventLoopThread.Start();
        }

        /// <summary>
        /// Registers the callback that does a user's queued work within the given milliseconds.
        /// </summary>
        public void RegisterWorkCallback(WorkCallbackId id, Func<uint, bool> work)
        {
            workCallbacks[id] = work;
        }

        /// <summary>
        /// Removes the work callback registered under <paramref name="id"/>.
        /// </summary>
        public void UnregisterWorkCallback(WorkCallbackId id)
        {
            workCallbacks.TryRemove(id, out _);
        }

        /// <summary>
        /// Registers a callback that tells whether a user has queued work.
        /// </summary>
        public void RegisterHasWorkCallback(Func<bool> hasWork)
        {
            lock (hasWorkCallbacks)
            {
                hasWorkCallbacks.Add(hasWork);
            }
        }

        /// <summary>
        /// Removes a callback registered by <see cref="RegisterHasWorkCallback"/>.
        /// </summary>
        public void UnregisterHasWorkCallback(Func<bool> hasWork)
        {
            lock (hasWorkCallbacks)
            {
                hasWorkCallbacks.Remove(hasWork);
            }
        }

        /// <summary>
        /// True when called on the event-loop thread, where runtime objects may be used directly.
        /// </summary>
        public bool IsOnEventLoopThread()
        {
            return eventLoopThread != null && Thread.CurrentThread == eventLoopThread;
        }

        /// <summary>
        /// Queues a domain handler to be disposed on the event-loop thread.
        /// </summary>
        public void QueueDisposal(IDisposable domainHandler)
        {
            pendingDisposals.Enqueue(domainHandler);
        }

        protected override bool RuntimeWorkIsAvailable()
        {
            Func<bool>[] callbacks;
            lock (hasWorkCallbacks)
            {
                callbacks = hasWorkCallbacks.ToArray();
            }

            return !pendingDisposals.IsEmpty || callbacks.Any(hasWork => hasWork());
        }

        protected override void RuntimeSubmitExternalRequests(uint remainingMs)
        {
            while (pendingDisposals.TryDequeue(out var disposable))
            {
                disposable.Dispose();
            }

            foreach (var work in workCallbacks.Values)
            {
                work(remainingMs);
            }
        }
    }
}
