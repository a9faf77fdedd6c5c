/*
 * Runs one serial update session at a time and lets callers abort it or watch it change. RunUpdate
 * turns request parameters into a DanteProgrammingSpecification with the imported builder.
 * RunNewSession then replaces a finished session with a new one and starts it, all under
 * privateSessionLock, which AbortUpdate and the Session getter also take. SessionChanged
 * subscribers are kept in a delegate field that is updated without a lock, and they are raised
 * whenever the stored session is cleared or replaced.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteUpdateServer
{
    /// <summary>
    /// Managers serial update processes.
    /// </summary>
    [Export]
    public sealed class Updater
    {
        private static readonly TraceSource TRACE = new SeverityTraceSource("DanteUpdateServer.Updater", SourceLevels.Information);

        [Import]
        private global::DanteUpdateServer.SerialProgrammingSpecificationBuilder serialProgrammingSpecificationBuilder;

        /// <summary>Gets the current session (if any).</summary>
        public Session Session
        {
            get
            {
                lock (privateSessionLock)
                {
                    return privateSession;
                }
            }
        }

        /// <summary>Builds a programming specification from params, runs a new session with it, and raises the SessionChanged event.</summary>
        public bool RunUpdate(RunUpdateParams @params)
        {
            PriroraAssert.Assert(@params != null);

            DanteProgrammingSpecification programmingSpecification = @params.CreateSpecification(serialProgrammingSpecificationBuilder);
            // A null specification returns false without a trace entry, unlike a failed session
            // run.
            if (programmingSpecification == null)
                return false;
            if (!RunNewSession(programmingSpecification))
            {
                TRACE.TraceEvent(TraceEventType.Error, 0, "Failed to run update of {0}.", programmingSpecification.Target);
                return false;
            }
            return true;
        }

        /// <summary>Aborts the current session (if any).</summary>
        public bool AbortUpdate()
        {
            TRACE.TraceEvent(TraceEventType.Start, 0, "Updater.AbortUpdate.");
            try
            {
                // Holding the lock keeps the session from being cleared or replaced between the
                // null check and Abort.
                lock (privateSessionLock)
                {
                    if (privateSession == null)
                    {
                        TRACE.TraceEvent(TraceEventType.Warning, 0, "Updater.AbortUpdate failed: no session in progress, so can not abort.");
                        return false;
                    }
                    return privateSession.Abort();
                }
            }
            finally
            {
                // Stop is traced in finally so that it pairs with Start even if Abort throws.
                TRACE.TraceEvent(TraceEventType.Stop, 0, "Updater.AbortUpdate.");
            }
        }

        /// <summary>
        /// Runs a new update session for the specification.
        /// </summary>
        private bool RunNewSession(DanteProgrammingSpecification spec)
        {
            PriroraAssert.Assert(spec != null);
            TRACE.TraceEvent(TraceEventType.Start, 0, "Updater.RunNewSession({0}, {1}).", spec.Target, spec);
            try
            {
                lock (privateSessionLock)
                {
                    // Fail if a current session can still abort (it is still underway).
                    if (privateSession != null)
                    {
                        // A session that can no longer abort is treated as finished and is
                        // disposed to make room for the new one.
                        if (privateSession.CanAbort)
                        {
                            TRACE.TraceEvent(TraceEventType.Error, 0, "Failed to run new session because an existing session is still underway ({0}).", privateSession);
                            return false;
                        }
                        ClearSession();
                    }

                    privateSession = new Session(spec);
                    TRACE.TraceEvent(TraceEventType.Information, 0, "Built new session: {0}.", privateSession);
                    // The event is raised before Run, so listeners see the new session even when
                    // Run fails, and that session stays stored. Handlers run while the lock is
                    // held; because the lock is reentrant, a handler reading Session on this
                    // thread does not block.
                    OnSessionChanged();
                    if (!privateSession.Run())
                    {
                        TRACE.TraceEvent(TraceEventType.Error, 0, "Failed to run new session {0}.", privateSession);
                        return false;
                    }
                    TRACE.TraceEvent(TraceEventType.Information, 0, "Successfully started running new session {0}.", privateSession);
                    return true;
                }
            }
            finally
            {
                TRACE.TraceEvent(TraceEventType.Stop, 0, "RunNewSession({0}, {1}).", spec.Target, spec);
            }
        }

        /// <summary>
        /// Detaches the session from the updater and disposes it.
        /// </summary>
        private void ClearSession()
        {
            TRACE.TraceEvent(TraceEventType.Verbose, 0, "ClearSession.");
            // The field is nulled before Dispose and before the event, so handlers reading Session
            // see null. When a new session follows, SessionChanged fires twice.
            Session privateSessionCopy = privateSession;
            privateSession = null;
            privateSessionCopy.Dispose();
            OnSessionChanged();
        }

        /// <summary>
        /// Event Raised when session changes.
        /// </summary>
        public event EventHandler SessionChanged
        {
            add
            {
                EventHandler initial, computed;
                // Compare-and-swap loop: a combined delegate is built from the value read, and the
                // exchange succeeds only if no other thread replaced the field meanwhile;
                // otherwise it retries with the fresh value.
                do
                {
                    initial = privateSessionChanged;
                    computed = (EventHandler) Delegate.Combine(initial, value);
                } while (Interlocked.CompareExchange(ref privateSessionChanged, computed, initial) != initial);
            }
            remove
            {
                EventHandler initial, computed;
                do
                {
                    initial = privateSessionChanged;
                    // Removing a handler that was never added yields the same delegate, so the
                    // exchange still succeeds and the field is unchanged.
                    computed = (EventHandler) Delegate.Remove(initial, value);
                } while (Interlocked.CompareExchange(ref privateSessionChanged, computed, initial) != initial);
            }
        }

        /// <summary>
        /// Raises the SessionChanged event.
        /// </summary>
        private void OnSessionChanged()
        {
            // The null-conditional reads the field once, so a concurrent removal of the last
            // handler cannot lead to invoking null.
            privateSessionChanged?.Invoke(this, EventArgs.Empty);
        }
        
        private Session privateSession;
        private readonly object privateSessionLock = new object();
        private EventHandler privateSessionChanged;
    }
}
