using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PRIRORA.DanteDotNet.Profiling
{
    public class Profiler : IDisposable
    {

        public Profiler(object profilingContext)
        {
            m_profilingContext = profilingContext;
        }

        // Work from the associated DoWork(Action) call whose duration exceeds this threshhold value
        // is recorded as tardy work.  This property is writable in release builds.  Intended for
        // debugging convenience.  DO NOT REFERENCE THIS in production code without prior discussion
        // and deliberation.
        public uint PunctualityThresholdInTicks { get; set; }


        public TimedWorkRecord[] TardyWork
        {
            get
            {
                m_workLock.EnterReadLock();
                try
                {
                    return m_taskList.ToArray();
                }
                finally
                {
                    m_workLock.ExitReadLock();
                }
            }
        }

        internal void DoWork(Action action, object context)
        {
            // Environment.TickCount is in milliseconds and wraps; subtracting the two ints still
            // gives the right duration across one wrap.
            var startTimeTicks = System.Environment.TickCount;
            action();
            // Although this technically represents only the interval that it took to do the work as 
            // opposed to the time interval elapsed between the start and the end of a requested activity, 
            // on a real-time operating system that isn't much time.
            int durationTicks = System.Environment.TickCount - startTimeTicks;
            
            // Compares int with uint, which promotes both to long, so a negative duration is never
            // recorded as tardy.
            if (durationTicks > PunctualityThresholdInTicks)
            {                
                m_workLock.EnterWriteLock();
                try
                {
                    // context.ToString() throws if context is null; the EventHandler overloads
                    // always pass a string.
                    m_taskList.Add(new TimedWorkRecord(startTimeTicks, durationTicks, context.ToString()));
                }
                finally
                {
                    m_workLock.ExitWriteLock();
                }
            }
        }

        internal void DoWork(EventHandler eventHandler, [CallerMemberName] string context = "")
        {
            // A null handler means no subscribers, so nothing runs and nothing is recorded.
            if (eventHandler != null)
                DoWork(() => eventHandler(m_profilingContext, EventArgs.Empty), context);
        }

        internal void DoWork<T>(EventHandler<T> eventHandler, T e, [CallerMemberName] string context = "") where T : EventArgs
        {
            if (eventHandler != null)
                DoWork(() => eventHandler(m_profilingContext, e), context);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool safeToDisposeManagedObjects)
        {
            // Release unmanaged resources first -- no unmanaged resources to release. 

            if (safeToDisposeManagedObjects)
            {
                // Release managed resources.
                m_taskList.Clear();
                m_profilingContext = null;
            }
        }

        private object m_profilingContext;
        private readonly System.Threading.ReaderWriterLockSlim m_workLock = new System.Threading.ReaderWriterLockSlim();
        private readonly List<TimedWorkRecord> m_taskList = new List<TimedWorkRecord>();



    }
}
