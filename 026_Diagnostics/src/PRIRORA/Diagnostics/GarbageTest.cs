// File GarbageTest.cs begins.

#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Text;
using System.Threading;

using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Strings;

#endregion

namespace PRIRORA.Diagnostics
{
    /// <summary>
    ///   Garbage collector commands.
    /// </summary>
    public class GarbageTest
    {
        /// <summary>One gigabyte.</summary>
        public const long OneGigabyte = 1024L * 1024L * 1024L;

        /// <summary>One megabyte.</summary>
        public const long OneMegabyte = 1024L * 1024L;

        /// <summary>One kilobyte.</summary>
        public const long OneKilobyte = 1024L;

        /// <summary>
        ///   Grace period in milliseconds the memory use may stay above the maximum before it is reported.
        /// </summary>
        private const long maximumMemoryUseGracePeriod = 30000;

        /// <summary>Message if memory usage is different this much from last logged.</summary>
        public const long DefaultGcMemoryTraceDelta = 1024L * 1024L * 100;

        /// <summary>Message if memory usage is different this much from last logged.</summary>
        public const long DefaultPhysicalMemoryTraceDelta = 1024L * 1024L * 25;

        /// <summary>List of all chunks grabbed.</summary>
        private readonly List<byte[]> allocatedChunks = new List<byte[]>();

        /// <summary>
        ///   Timer maintained by GarbageTest to get periodic information.
        /// </summary>
        private readonly Timer garbageTimer = new Timer(GarbageCheckerCallback);

        /// <summary>
        ///   The amount of GC memory we log if difference from last one.
        /// </summary>
        private readonly long gcMemoryTraceDelta;

        /// <summary>
        ///   Upper limit of normal memory use.
        /// </summary>
        private readonly long normalMemoryUse;

        /// <summary>The amount of physical memory we log if difference from last one.</summary>
        private readonly long physicalMemoryTraceDelta;

        /// <summary>The maximum memory to use.</summary>
        private readonly long upperMemoryUse1;

        /// <summary>Memory use above this is high.</summary>
        private readonly long upperMemoryUse2;

        /// <summary>The GC memory the last time it was logged.</summary>
        private long gcMemoryLastLogged;

        /// <summary>
        ///   True if we're currently above the high level.
        /// </summary>
        private bool lastCheckWasHigh;

        /// <summary>
        ///   Time when high level was reached first this time.
        /// </summary>
        private long memoryUsageHighLimitCounter;

        /// <summary>True if we have already issued the fault reaching max memory usage grace time.</summary>
        private bool memoryUsageTooBigFaultEventIssued;

        /// <summary>
        ///   The physical memory the last time it was logged.
        /// </summary>
        private long physicalMemoryLastLogged;

        /// <summary>Trace source for garbage collector messages.</summary>
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("GarbageTest", SourceLevels.Information);

        /// <summary>
        ///   Collection count per generation the last time we checked.
        /// </summary>
        private static readonly int[] collectionCountLastChecked = new int[GC.MaxGeneration + 1];

        /// <summary>
        ///   True if trace whenever GC uses more or less then the delta since last time.
        /// </summary>
        private static bool traceMemoryUsage;

        /// <summary>
        ///   A simple GC test with default limits needed for this test.
        /// </summary>
        /// <param name="maximumMemoryUse">In bytes. When the managed memory used is above this a callback is issued. The function calling this should terminate the process.</param>
        /// <param name="highMemoryUse">
        ///   In bytes. When the managed memory used is above this a warning is logged. If the memory use goes below this value again
        ///   a message is logged.
        /// </param>
        /// <param name="normalMemoryUse">
        ///   In bytes. When the managed memory used is above this, we're under high loss.
        ///   Below this, a message is logged that we're back to normal.
        /// </param>
        /// <param name="physicalMemoryTraceDelta"> In bytes. Default is 25MB. Trace every time the physical memory differs from last time this much. </param>
        /// <param name="gcMemoryTraceDelta"> In bytes. Default is 100MB. Trace every time the GC memory differs from last time this much. </param>
        public GarbageTest(long maximumMemoryUse = Int64.MaxValue,
                           long highMemoryUse = Int64.MaxValue,
                           long normalMemoryUse = 0L,
                           long physicalMemoryTraceDelta = DefaultPhysicalMemoryTraceDelta,
                           long gcMemoryTraceDelta = DefaultGcMemoryTraceDelta)
        {
            // Default limits of Int64.MaxValue for maximum and high use mean neither check can
            // ever trigger unless a caller passes a real value.
            upperMemoryUse1 = maximumMemoryUse;
            upperMemoryUse2 = highMemoryUse;
            // With the default of zero nothing is ever below the normal level, so the
            // return-to-normal event never fires unless a positive value is given.
            this.normalMemoryUse = normalMemoryUse;

            // Zero is treated as "use the default" rather than "log every change", which would
            // flood the trace every ten seconds.
            this.gcMemoryTraceDelta = gcMemoryTraceDelta == 0 ? DefaultGcMemoryTraceDelta : gcMemoryTraceDelta;
            this.physicalMemoryTraceDelta =
                physicalMemoryTraceDelta == 0 ? DefaultPhysicalMemoryTraceDelta : physicalMemoryTraceDelta;

            // Every instance registers the same command names on the shared "Garbage" level, and
            // each starts its own reporter thread, so normally only one instance should exist.
            CmdLevel commands = Singleton<Interp>.Instance.FindOrAddLevel("Garbage", "Garbage collection tests");
            commands.AddCmd(new Cmd("Show", "Show garbage collector settings", ShowGarbage));
            commands.AddCmd(new Cmd("SETLatency", "Sets latency mode", SetLatency,
                                    new MandatoryArgument("mode",
                                                          "Latency mode to use (" +
                                                          GetNamesForTypeAsBarSeparatedString(
                                                              typeof(GCLatencyMode)) + ")")));
            commands.AddCmd(new Cmd("COllect", "Force garbage collector to run, with arguments.", CollectGarbage,
                                    new MandatoryArgument("generation", "Generation to collect"),
                                    new MandatoryArgument("mode",
                                                          "Mode for garbage collection (" +
                                                          GetNamesForTypeAsBarSeparatedString(
                                                              typeof(GCCollectionMode)) + ")")));
            commands.AddCmd(new Cmd("Force", "Force a full GC in the same way the app does.", CollectGarbage2,
                                    new OptionalArgument("loh", "Compact Large Object Heap")));
            commands.AddCmd(new Cmd("GRAB", "Grab some memory", GrabMemory,
                                    new MandatoryArgument("bytes", "Size in bytes of chunk to grab"),
                                    new OptionalArgument("num", "Number of chunks to grab")));
            commands.AddCmd(new Cmd("FREE", "Free some memory", FreeMemory,
                                    new OptionalArgument("num", "Number of chunks to remove")));
            commands.AddCmd(new Cmd("MONitor", "Monitor memory usage: Monitor (start/stop) [milliseconds between checks]",
                                    MonitorMemory,
                                    new MandatoryArgument("state", "start/stop"),
                                    new OptionalArgument("time",
                                                         "Time in milliseconds between messages. 0 to disable")));
            commands.AddCmd(new Cmd("Message", "Toggles showing of GC messages on the status bar", ToggleMessages));

            // Creates a finalizable object that re-creates itself from its finalizer, so something
            // runs after every collection that finalizes it and can report which generation was
            // collected.
            CollectionWatcher.Start();

            // Seeds the baselines so the first trace happens only once use has moved by a full
            // delta from startup.
            gcMemoryLastLogged = GC.GetTotalMemory(false);
            physicalMemoryLastLogged = Process.GetCurrentProcess().WorkingSet64;

            // Background so it never keeps the process alive; highest priority so the checks still
            // run when the process is busy under memory pressure.
            var garbageCheckThread = new Thread(WatchAndReportMemorySize)
            {
                IsBackground = true,
                Name = "Memory Size Reporter",
                Priority = ThreadPriority.Highest
            };
            garbageCheckThread.Start();
            ThreadManager.Add(garbageCheckThread);
        }

        /// <summary>
        ///   Available for clients to get a message when the GC collects.
        /// </summary>
        public static event EventHandler<GarbageTestEventArgs> GarbageTestMessageCallback;

        /// <summary>
        ///   The maximum specified memory use is exceeded for longer than grace period.
        /// </summary>
        public static event EventHandler MaximumMemoryUseExceeded;

        /// <summary>
        ///   Memory use went above the high level.
        /// </summary>
        public static event EventHandler HighMemoryUse;

        /// <summary>
        ///   Return to normal memory use after having been high.
        /// </summary>
        public static event EventHandler ReturnedToNormalMemoryUse;

        /// <summary>Force a full garbage collection.</summary>
        public static void ForceGc2(string forcedBy, bool compactLargeObjectHeap = true)
        {
            trace.TraceEvent(TraceEventType.Information,
                             0,
                             "Collecting garbage on behalf of \"{0}\"{1}.",
                             forcedBy,
                             compactLargeObjectHeap ? " (including LOH)" : "");

            // Environment.TickCount wraps roughly every 24.9 days, but the subtraction still gives
            // the right duration for spans under that.
            int startticks = Environment.TickCount;

            // CompactOnce is reset by the runtime after the next blocking full collection, so the
            // LOH is compacted only by the first Collect below.
            if(compactLargeObjectHeap)
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;

            // Collect, wait for finalizers, then collect again: objects freed by finalizers in the
            // first pass are only reclaimed by the second.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The one-second pause makes every forced collection take at least a second, which
            // shows in the logged duration.
            Thread.Sleep(1000);
            GC.Collect();

            int duration = Environment.TickCount - startticks;

            trace.TraceEvent(TraceEventType.Information,
                             0,
                             "Collecting garbage took {0}ms",
                             duration);
        }

        /// <summary>
        ///   Format and dispatch string to everybody.
        /// </summary>
        /// <param name="str"> String to send. </param>
        private static void DispatchGarbageTestString(string str)
        {
            // Messages are only sent after the Message command has toggled tracing on; the flag is
            // static, so it is shared by all instances.
            if(!traceMemoryUsage)
                return;
            GarbageTestMessageCallback?.Invoke(null, new GarbageTestEventArgs(str));
        }

        /// <summary>
        ///   Generate a string of a enum so we can print it out in the help.
        /// </summary>
        /// <param name="enumType"> Type to get names for. </param>
        /// <returns> String with names for enum type. </returns>
        private string GetNamesForTypeAsBarSeparatedString(Type enumType)
        {
            // Each name is followed by a bar, so the text ends with a trailing "|", e.g.
            // "Batch|Interactive|...|".
            var enumNames = Enum.GetNames(enumType);

            var str = new StringBuilder();
            foreach(string s in enumNames)
            {
                str.Append(s);
                str.Append("|");
            }
            return str.ToString();
        }

        /// <summary>
        ///   Force a full garbage collection.
        /// </summary>
        /// <param name="args"> loh (optional) </param>
        private void CollectGarbage2(UserArgumentValues args)
        {
            if(args.ArgumentIsPresent("loh"))
            {
                // The parse result is ignored; an unparsable value leaves should_compact false, so
                // no LOH compaction.
                args.GetBoolValueForArgument("loh", out var should_compact);
                // The "loh" argument defaults to compacting the LOH when absent, matching
                // ForceGc2's default of true.
                ForceGc2("YOU", should_compact);
            }
            else
                ForceGc2("YOU");
        }

        /// <summary>
        ///   Enables and disables messages of GC on the status bar (if there is one and it is used, that is).
        /// </summary>
        private void ToggleMessages()
        {
            traceMemoryUsage = !traceMemoryUsage;
            Console.WriteLine("{0} GC messages on status bar.", traceMemoryUsage ? "Show" : "Don't show");
        }

        /// <summary>
        ///   Monitor the memory usage based on state.
        /// </summary>
        /// <param name="args"> </param>
        private void MonitorMemory(UserArgumentValues args)
        {
            if(!args.ArgumentIsPresent("state"))
            {
                Console.WriteLine("You must specify 'start' or 'stop', e.g. \"Monitor start\"");
                return;
            }

            args.GetValueForArgument("state", out var state);
            bool start = state.Equals("start", StringComparison.OrdinalIgnoreCase);
            bool stop = state.Equals("stop", StringComparison.OrdinalIgnoreCase);

            if(!start && !stop)
            {
                Console.WriteLine("You must specify 'start' or 'stop', e.g. \"Monitor start\"");
                return;
            }

            if(stop)
            {
                Console.WriteLine("Monitor stopped");
                // A period of zero with due time zero fires the callback once more immediately
                // before stopping, so one last reading is printed.
                garbageTimer.Change(0, 0);
                return;
            }

            // Default of one second; a "time" of 0 runs the callback once only, because a zero
            // period disables repetition.
            int interval = 1000;
            if(args.ArgumentIsPresent("time"))
                args.GetInt32ValueForArgument("time", out interval);

            garbageTimer.Change(0, interval);

            Console.WriteLine("Monitor started. Checking every {0} milliseconds", interval);
        }

        /// <summary>
        ///   Timer callback to check memory usage.
        /// </summary>
        private static void GarbageCheckerCallback(object callbackState)
        {
            try
            {
                // Runs on a thread-pool thread, so the debug name is set per call and cleared in
                // finally to avoid leaving it on a pooled thread.
                ThreadManager.AddAndSetDebugName("ShowMonitorInformation");
                Console.WriteLine("Memory used {0}", GC.GetTotalMemory(false).GetSizeReadable());
            }
            catch(Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ShowMonitorInformation failed with {0}", e);
                // Rethrowing from a timer callback is unhandled and ends the process, so it is
                // only done where that is the configured policy.
                if(ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        ///   Issue warning that we've exceeded the grace time for the maximum amount of memory we've
        ///   accepted.
        /// </summary>
        /// <remarks>
        ///   The limit can be one of two things. Either we're running out of memory and
        ///   will get an out of memory exception, or we have hit a value that makes us
        ///   ungreacully terminate.
        /// </remarks>
        private void FireMaximumMemoryUseExceededGracePeriod()
        {
            MaximumMemoryUseExceeded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///   Called when memory use is above the high limit.
        /// </summary>
        private void FireMemoryHigh()
        {
            HighMemoryUse?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///   Called when memory is back to normal use.
        /// </summary>
        private void FireMemoryNormalUse()
        {
            ReturnedToNormalMemoryUse?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///   Allocate memory.
        /// </summary>
        /// <param name="args"> bytes=3000, optional num=3 </param>
        private void GrabMemory(UserArgumentValues args)
        {
            if(!args.ArgumentIsPresent("bytes"))
            {
                Console.WriteLine("You must specify the number of bytes to grab");
                return;
            }

            // Bytes is read as Int32, so one chunk is at most about 2 GB; the total is computed in
            // long to avoid overflow when printing, e.g. 1,000,000,000 × 3.
            args.GetInt32ValueForArgument("bytes", out var bytes);
            var count = 1;

            if(args.ArgumentIsPresent("num"))
                args.GetInt32ValueForArgument("num", out count);

            Console.WriteLine("Grabbing {0} chunks of {1}, total {2}",
                              count,
                              ((long)bytes).GetSizeReadable(),
                              ((long)bytes * count).GetSizeReadable());
            for(int i = 0; i < count; i++)
            {
                // Chunks stay referenced by allocatedChunks so the collector cannot reclaim them
                // until FreeMemory removes them.
                var buf = new byte[bytes];
                allocatedChunks.Add(buf);
            }
        }

        /// <summary>
        ///   Free memory.
        /// </summary>
        /// <param name="args"> num=3 optional </param>
        private void FreeMemory(UserArgumentValues args)
        {
            // With no "num", every chunk is freed; a larger "num" is capped at the current count.
            var count = allocatedChunks.Count;

            if(args.ArgumentIsPresent("num"))
            {
                args.GetInt32ValueForArgument("num", out count);
                if(count > allocatedChunks.Count)
                    count = allocatedChunks.Count;
            }

            Console.WriteLine("Freeing {0} chunks...", count);

            long bytes = 0;
            // Removes from the given index down, so with count less than total the chunks at the
            // front of the list are freed and the most recent ones stay; a negative count frees
            // nothing.
            for(int i = count - 1; i >= 0; i--)
            {
                bytes += allocatedChunks[i].Length;
                allocatedChunks.RemoveAt(i);
            }

            Console.WriteLine("Freed {0} in total. Now {1} chunks left.", (bytes).GetSizeReadable(), allocatedChunks.Count);
        }

        /// <summary>
        ///   Manual collect garbage.
        /// </summary>
        /// <param name="args"> generation=2 (mandatory), mode=forced (mandatory) </param>
        private void CollectGarbage(UserArgumentValues args)
        {
            args.GetInt32ValueForArgument("generation", out var generation);
            args.GetEnumValueForArgument<GCCollectionMode>("mode", out var collectMode);

            // A generation above GC.MaxGeneration or below zero, or an unparsed mode, is passed
            // straight to GC.Collect.
            GC.Collect(generation, collectMode);
        }

        /// <summary>
        ///   Routine measuring how much memory we're using.
        /// </summary>
        private void WatchAndReportMemorySize()
        {
            ThreadManager.Add();
            try
            {
                long gcMemoryLastChecked = GC.GetTotalMemory(false);

                while(!LifetimeManagement.ApplicationIsShuttingDown)
                {
                    // Checks every ten seconds, so the thirty-second grace period spans about
                    // three checks.
                    Thread.Sleep(10000);

                    //check memory gc
                    long gcMemoryUsed = GC.GetTotalMemory(false);
                    var gcGenerationsCollected = string.Empty;
                    for(var gen = 0; gen <= GC.MaxGeneration; gen++)
                    {
                        var collectionCount = GC.CollectionCount(gen);
                        // The counts are static, so any previous instance's reporter thread shares
                        // and overwrites them.
                        if(collectionCount > collectionCountLastChecked[gen])
                            gcGenerationsCollected += "[" + gen + ":" + (collectionCount - collectionCountLastChecked[gen]) + "]";
                        collectionCountLastChecked[gen] = collectionCount;
                    }

                    if(gcMemoryUsed < gcMemoryLastChecked)
                    {
                        if(trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            trace.TraceEvent(TraceEventType.Verbose,
                                             0,
                                             "Freed up {0} {1}",
                                             (gcMemoryLastChecked - gcMemoryUsed).GetSizeReadable(),
                                             gcGenerationsCollected);
                        }
                    }

                    // Used if we need this information.
                    gcMemoryLastChecked = gcMemoryUsed;

                    //check physical memory
                    var physicalMemoryUsed = Process.GetCurrentProcess().WorkingSet64;

                    var gcMemoryDifference = gcMemoryUsed - gcMemoryLastLogged;
                    var physicalMemoryDifference = physicalMemoryUsed - physicalMemoryLastLogged;

                    // Either measure moving by more than its delta in either direction logs both
                    // values and resets both baselines together, e.g. a 30 MB rise in working set
                    // with the default 25 MB delta.
                    if(gcMemoryDifference > gcMemoryTraceDelta ||
                        gcMemoryDifference < -gcMemoryTraceDelta ||
                        physicalMemoryDifference > physicalMemoryTraceDelta ||
                        physicalMemoryDifference < -physicalMemoryTraceDelta)
                    {
                        trace.TraceEvent(TraceEventType.Information,
                                         0,
                                         "GC memory used {0} total physical memory used {1}",
                                         GC.GetTotalMemory(false).GetSizeReadable(),
                                         physicalMemoryUsed.GetSizeReadable());
                        gcMemoryLastLogged = gcMemoryUsed;
                        physicalMemoryLastLogged = physicalMemoryUsed;
                    }

                    // The high warning and event fire once per excursion; they re-arm only after
                    // use drops below normalMemoryUse.
                    if(gcMemoryUsed > upperMemoryUse2 || physicalMemoryUsed > upperMemoryUse2)
                    {
                        if(!lastCheckWasHigh)
                        {
                            trace.TraceEvent(TraceEventType.Warning,
                                             0,
                                             "Memory use is high. GC memory used is {0}, physical memory used is {1}. Anything above {2} is high.",
                                             gcMemoryUsed.GetSizeReadable(),
                                             physicalMemoryUsed.GetSizeReadable(),
                                             upperMemoryUse2.GetSizeReadable());
                            lastCheckWasHigh = true;
                            memoryUsageHighLimitCounter = Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
                            FireMemoryHigh();
                        }
                    }

                    if(gcMemoryUsed > upperMemoryUse1 || physicalMemoryUsed > upperMemoryUse1)
                    {
                        // The grace period counts from when the high limit was first crossed, so
                        // the maximum limit should sit above the high limit; if high was never
                        // crossed the counter is zero and the check passes at once. The fault
                        // fires at most once for the lifetime of the instance.
                        if(!memoryUsageTooBigFaultEventIssued && Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000) > memoryUsageHighLimitCounter + maximumMemoryUseGracePeriod)
                        {
                            // Use a very high level. Ignore this first part, we're
                            // off like a rocket and this means that we'll run out of
                            // memory soon!
                            trace.TraceEvent(TraceEventType.Error,
                                             0,
                                             "Maximum memory use exceeded for longer than the grace period. GC memory used {0}, physical memory used {1}. Maximum is {2}.",
                                             gcMemoryUsed.GetSizeReadable(),
                                             physicalMemoryUsed.GetSizeReadable(),
                                             upperMemoryUse1.GetSizeReadable());
                            memoryUsageTooBigFaultEventIssued = true;
                            FireMaximumMemoryUseExceededGracePeriod();
                        }
                    }

                    // If below the normal boundaries, log that comment.
                    if(gcMemoryUsed < normalMemoryUse && physicalMemoryUsed < normalMemoryUse)
                    {
                        if(lastCheckWasHigh)
                        {
                            trace.TraceEvent(TraceEventType.Information,
                                             0,
                                             "GC memory use back to {0}, physical memory use is {1}. Below the normal upper level of {2}",
                                             gcMemoryUsed.GetSizeReadable(),
                                             physicalMemoryUsed.GetSizeReadable(),
                                             normalMemoryUse.GetSizeReadable());
                            lastCheckWasHigh = false;
                            memoryUsageHighLimitCounter = 0;
                            FireMemoryNormalUse();
                        }
                    }
                }
            }
            catch(Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                 0,
                                 "Memory size reporter thread exits due to {0}",
                                 e);
            }
        }

        /// <summary>
        ///   Show garbage collector settings and information.
        /// </summary>
        private void ShowGarbage()
        {
            Console.WriteLine("Max allowed memory use: {0} High memory use: {1} Normal memory use: {2}",
                              upperMemoryUse1.GetSizeReadable(),
                              upperMemoryUse2.GetSizeReadable(),
                              normalMemoryUse.GetSizeReadable());
            Console.WriteLine("Garbage collection in server mode: {0}", GCSettings.IsServerGC);
            Console.WriteLine("Garbage collection latency mode: {0}", GCSettings.LatencyMode);
            Console.Write("Garbage collections runs: ");
            for(var gen = 0; gen <= GC.MaxGeneration; gen++)
                Console.Write("{0}:{1} ", gen, GC.CollectionCount(gen));
            Console.WriteLine();
            Console.WriteLine("Memory used according to garbage collector: {0}", GC.GetTotalMemory(false).GetSizeReadable());
            Console.WriteLine("Total physical memory used: {0}",
                              Process.GetCurrentProcess().WorkingSet64.GetSizeReadable());
            Console.WriteLine("Maximum physical memory used: {0}",
                              Process.GetCurrentProcess().PeakWorkingSet64.GetSizeReadable());
            Console.WriteLine("Runtime environment Version: {0}", Environment.Version);
        }

        /// <summary>
        ///   Set a latency mode for GC.
        /// </summary>
        /// <param name="args"> mode=.. </param>
        private void SetLatency(UserArgumentValues args)
        {
            args.GetEnumValueForArgument<GCLatencyMode>("mode", out var mode);
            GCSettings.LatencyMode = mode;
            Console.WriteLine("Latency mode set to {0} NOTE THAT ASSIGNER MIGHT CHANGE THIS!",
                              GCSettings.LatencyMode);
        }

        private class CollectionWatcher
        {
            /// <summary>True once the finalizer thread has been given its debug name.</summary>
            private static bool debugNameSet;

            /// <summary>Collection count per generation the last time we were finalized.</summary>
            private static readonly int[] lastCollectionCount = new int[GC.MaxGeneration + 1];

            /// <summary>
            /// The object allocates a replacement of itself in its finalizer, so one instance is
            /// always pending finalization and this runs after each collection that finalizes it.
            /// </summary>
            ~CollectionWatcher()
            {
                // Can't start a new thread while AppDomain is shutting down.
                if(Environment.HasShutdownStarted)
                    return;

                // No replacement is created while shutting down or unloading, which ends the
                // chain.
                if(AppDomain.CurrentDomain.IsFinalizingForUnload())
                    return;

                if(!debugNameSet)
                {
                    ThreadManager.AddAndSetDebugName("Finalizer");
                    debugNameSet = true;
                }

                // ReSharper disable once UnusedLocal.Local
#pragma warning disable 169,168, 219
                var site = new CollectionWatcher();
#pragma warning restore 169,168, 219
                // Records the highest generation whose count rose since the last run; -1 means no
                // new collections.
                var newer = -1;
                for(var gen = 0; gen <= GC.MaxGeneration; gen++)
                {
                    var latestCollectionCount = GC.CollectionCount(gen);
                    if(latestCollectionCount > lastCollectionCount[gen])
                        newer = gen;
                    lastCollectionCount[gen] = latestCollectionCount;
                }

                // Only gen 2 or higher collections are sent to the message subscribers, gen 0 and
                // 1 are only traced.
                if(newer == 0 || newer == 1)
                {
                    trace.TraceEvent(TraceEventType.Verbose,
                                     0,
                                     "COLLECTED generation {0}",
                                     newer);
                }
                else if(newer == -1)
                {
                    trace.TraceEvent(TraceEventType.Verbose,
                                     0,
                                     "COLLECTED nothing, just finalizing?");
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Verbose,
                                     0,
                                     "COLLECTED generation {0}",
                                     newer);
                    DispatchGarbageTestString(string.Format("{0} collected generation {1}", ProcessUtil.ExecutableName,
                                                            newer));
                }
            }

            // ReSharper disable once EmptyConstructor
            public CollectionWatcher()
            {
            }

            public static void Start()
            {
                // ReSharper disable once UnusedVariable
                var site = new CollectionWatcher();
            }
        }
    }
}
// File GarbageTest.cs ends.
