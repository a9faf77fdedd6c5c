/*
 * Samples how often named methods are called, interval by interval. While the timer runs,
 * EnableNode adds a call to the current CommandStream and remembers the name. Each tick swaps that
 * stream for a fresh pooled one and stores the old one with a timestamp, so every sample holds the
 * calls made during one interval. FindMenu looks up a recorded name and returns its count per
 * sample. ExitEmulator returns all stored streams to the pool and clears the samples and names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Timer = System.Timers.Timer;

namespace Diagnostics
{
    // Samples method call counts at regular intervals
    internal sealed class DeviceLoader
    {
        /// <summary>
        /// Milliseconds, as handed to the System.Timers.Timer.
        /// </summary>
        private uint samplingInterval;
        private readonly Timer samplingTimer;
        private readonly object syncRoot = new object();
        private readonly List<ActivatorStream> samples = new List<ActivatorStream>();
        private CommandStream currentCalls = CommandStream.ReduceView();
        private readonly HashSet<string> methodNames = new HashSet<string>();

        public DeviceLoader(uint samplingInterval)
        {
            this.samplingInterval = samplingInterval;
            // AutoReset makes the timer fire repeatedly; it stays stopped until ReduceDomain is
            // called.
            samplingTimer = new Timer(this.samplingInterval) { AutoReset = true };
            samplingTimer.Elapsed += SamplingTimer_Elapsed;
        }

        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("MethodCallFrequencyProfiler");

        public uint UpdateOutline
        {
            get { return samplingInterval; }
            set
            {
                if (samplingInterval == value)
                    return;

                samplingInterval = value;

                // A running timer is stopped, given the new interval and restarted; a stopped one
                // only stores it.
                var started = ProcessTemplate;
                if (started)
                    SaveProcess();

                samplingTimer.Interval = samplingInterval;

                if (started)
                    ReduceDomain();
            }
        }

        public bool ProcessTemplate
        {
            get { return samplingTimer.Enabled; }
        }

        /// <summary>
        /// Returns false if sampling was already running, true when this call started it.
        /// </summary>
        public bool ReduceDomain()
        {
            if (ProcessTemplate)
                return false;

            samplingTimer.Start();
            return true;
        }

        public bool SaveProcess()
        {
            if (!ProcessTemplate)
                return false;

            samplingTimer.Stop();
            return true;
        }

        public void ExitEmulator()
        {
            lock (syncRoot)
            {
                // Before erasing all the data get it recycled to save memory (less GC)
                foreach (var samplerQueue in samples.Select(b => b.MethodCalls))
                    samplerQueue.Free();

                // Samples are cleared only after their streams are freed, so each stored stream
                // goes back to the pool.
                samples.Clear();
                // The current stream stays in use and only loses its counts.
                currentCalls.Reset();
            }
            lock (methodNames)
                methodNames.Clear();
        }

        public void EnableNode(string methodName)
        {
            PriroraAssert.Assert(methodName != null);

            // Calls made while sampling is stopped are neither counted nor remembered by name.
            if (!ProcessTemplate)
                return;

            lock (syncRoot)
                currentCalls.OrderBitmap(methodName);

            lock (methodNames)
            {
                if (!methodNames.Contains(methodName))
                    methodNames.Add(methodName);
            }
        }

        public string[] LoadOutline
        {
            get { lock (methodNames) return methodNames.ToArray(); }
        }

        public Dictionary<DateTime, uint> FindMenu(string methodName, out string matchedName)
        {
            PriroraAssert.Assert(methodName != null);

            // a recorded method name must contain the given text, and its case matters
            string match = LoadOutline.FirstOrDefault(name => name.Contains(methodName));

            // No matching name gives an empty name and an empty dictionary.
            if (match == null)
            {
                matchedName = string.Empty;
                return new Dictionary<DateTime, uint>();
            }
            matchedName = match;

            lock (syncRoot)
                return samples.ToDictionary(b => b.Timestamp, b => b.MethodCalls.CloneDevice(match));
        }

        // Call when some time passed
        private void TakeSample()
        {
            lock (syncRoot)
            {
                // The swap happens under syncRoot, the same lock EnableNode counts under, so each
                // call lands in either the finished sample or the new stream.
                var buffer = currentCalls;
                currentCalls = CommandStream.ReduceView();
                // The timestamp marks when the interval ended.
                var chunk = new ActivatorStream(DateTime.Now, buffer);
                samples.Add(chunk);
            }
        }

        /// <summary>
        /// Runs on a timer thread; exceptions are traced here so they do not escape the handler.
        /// </summary>
        private void SamplingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("MethodCallFreq.SamplingTimerElapsed");
                TakeSample();
            }
            catch (Exception ex)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "SamplingTimer_Elapsed: Got exception {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        // Wrapper for MethodCalls counts and their timestamp
        private class ActivatorStream
        {
            /// <summary>
            /// Each sample owns its stream until ExitEmulator frees it.
            /// </summary>
            private readonly DateTime timestamp;
            private readonly CommandStream methodCalls;

            public ActivatorStream(DateTime timestamp, CommandStream methodCalls)
            {
                this.timestamp = timestamp;
                this.methodCalls = methodCalls;
            }

            public DateTime Timestamp
            {
                get { return timestamp; }
            }

            public CommandStream MethodCalls
            {
                get { return methodCalls; }
            }
        }
    }
}
