using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Registry of the process's own threads, with a ThreadInfo each, for diagnostics. Dedicated
    /// threads register once (Add); pool threads name themselves for the length of one job
    /// (AddAndSetDebugName ... ClearDebugName). Threads that have ended are dropped on the next
    /// registration.
    /// </summary>
    public static class ThreadManager
    {
        private static readonly Dictionary<Thread, ThreadInfo> sm_Threads = new Dictionary<Thread, ThreadInfo>();

        /// <summary>
        /// Registers the calling thread.
        /// </summary>
        public static void Add()
        {
            Add(Thread.CurrentThread.Name);
        }

        /// <summary>
        /// Registers the calling thread under <paramref name="debugName"/> (null keeps the thread
        /// name).
        /// </summary>
        public static void Add(string debugName)
        {
            ThreadInfo info = GetOrAdd(Thread.CurrentThread);
            info.DebugName = debugName ?? Thread.CurrentThread.Name;
            info.LastDebugName = info.DebugName;
            info.NativeId = AppDomain.GetCurrentThreadId();
            info.GotNative = true;
        }

        /// <summary>
        /// Registers a thread, usually one just created and not yet started.
        /// </summary>
        public static void Add(Thread thread)
        {
            if (thread == null) throw new ArgumentNullException(nameof(thread));
            ThreadInfo info = GetOrAdd(thread);
            info.DebugName = thread.Name;
            info.LastDebugName = thread.Name;
        }

        /// <summary>
        /// Registers the calling (usually pool) thread and names it for the job it now runs.
        /// </summary>
        public static void AddAndSetDebugName(string debugName)
        {
            Add(debugName);
        }

        /// <summary>
        /// Ends the calling thread's named job; the last name is kept in LastDebugName.
        /// </summary>
        public static void ClearDebugName()
        {
            lock (sm_Threads)
            {
                if (sm_Threads.TryGetValue(Thread.CurrentThread, out ThreadInfo info))
                {
                    info.LastDebugName = info.DebugName ?? info.LastDebugName;
                    info.DebugName = null;
                }
            }
        }

        /// <summary>
        /// A snapshot of the registered threads that are still alive.
        /// </summary>
        public static ThreadInfo[] Threads
        {
            get
            {
                lock (sm_Threads)
                {
                    return sm_Threads.Values.Where(i => i.ManagedThread.IsAlive).ToArray();
                }
            }
        }

        private static ThreadInfo GetOrAdd(Thread thread)
        {
            lock (sm_Threads)
            {
                if (!sm_Threads.TryGetValue(thread, out ThreadInfo info))
                {
                    foreach (var ended in sm_Threads.Keys.Where(t => (t.ThreadState & (ThreadState.Stopped | ThreadState.Aborted)) != 0).ToArray())
                        sm_Threads.Remove(ended);

                    info = new ThreadInfo { ManagedThread = thread };
                    sm_Threads.Add(thread, info);
                }
                return info;
            }
        }
    }
}
