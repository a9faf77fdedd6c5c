using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Platform
{
    /// <summary>
    ///   Lists the threads registered with the ThreadManager and dumps their stacks.
    /// </summary>
    public static class ListThreads
    {
        /// <summary>
        ///   Registers the calling (start-up) thread, so that lists and stack dumps include it from the start.
        /// </summary>
        public static void Init()
        {
            ThreadManager.Add();
        }

        /// <summary>
        ///   Adds the "THReads" level with commands to list the threads and dump their stacks.
        /// </summary>
        public static void AddCommands()
        {
            Singleton<Interp>.Instance.FindOrAddLevel("THReads", "Thread lister.")
                             .AddCmd(new Cmd("List", "List the registered threads.", ShowThreads))
                             .AddCmd(new Cmd("STack", "Show the stack of each registered thread.", ShowStackdump));
        }

        /// <summary>
        ///   Writes one line for each registered thread that is still alive.
        /// </summary>
        public static void ShowThreads()
        {
            Console.WriteLine("Managed: Native: State:           Name:");
            foreach (ThreadInfo info in ThreadManager.Threads)
                Console.WriteLine("{0,8} {1,7} {2,-16} {3}", info.ManagedThread.ManagedThreadId,
                                  info.GotNative ? info.NativeId.ToString() : "?",
                                  info.ManagedThread.ThreadState, info.DebugName ?? info.LastDebugName);
        }

        /// <summary>
        ///   Writes the stack of each registered thread that is still alive; other threads are
        ///   suspended while their stack is read.
        /// </summary>
        public static void ShowStackdump()
        {
            foreach (ThreadInfo info in ThreadManager.Threads)
            {
                Thread thread = info.ManagedThread;
                Console.WriteLine("--- Thread {0} \"{1}\" ({2}) ---", thread.ManagedThreadId,
                                  info.DebugName ?? info.LastDebugName, thread.ThreadState);
                try
                {
                    Console.WriteLine(GetStackTrace(thread));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Stack not available: {0}", ex.Message);
                }
            }
        }

#pragma warning disable 612, 618
        private static StackTrace GetStackTrace(Thread thread)
        {
            if (thread == Thread.CurrentThread)
                return new StackTrace(true);

            thread.Suspend();
            try
            {
                return new StackTrace(thread, true);
            }
            finally
            {
                thread.Resume();
            }
        }
#pragma warning restore 612, 618
    }
}
