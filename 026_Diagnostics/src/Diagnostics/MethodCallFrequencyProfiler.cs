using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;
using Timer = System.Timers.Timer;

namespace Diagnostics
{
    /// <summary>
    /// Contains the method call data associated with a particular assembly.
    /// </summary>
    internal class AssemblyMethodCalls : IMemoryPoolable
    {
        #region Constants

        /// <summary>
        /// The pool hands out and takes back instances, so an instance may be reused after Free and
        /// must be emptied by Reset before it carries new counts.
        /// </summary>
        private static readonly MemoryPool<AssemblyMethodCalls> pool = new MemoryPool<AssemblyMethodCalls>(true);

        #endregion

        #region Variables

        /// <summary>
        /// Maps each module name to the number of calls recorded for it. Every read and write locks
        /// on this dictionary except Reset.
        /// </summary>
        private readonly Dictionary<string, uint> callCounts = new Dictionary<string, uint>();

        #endregion

        #region Constructors

        #endregion

        #region Properties

        public static AssemblyMethodCalls Allocate()
        {
            return pool.Get();
        }

        public string[] ModuleNames
        {
            get
            {
                lock (callCounts)
                {
                    // Dictionary keys are already unique, so Distinct changes nothing here. The
                    // array is a snapshot taken under the lock.
                    return callCounts.Keys.Distinct().ToArray();
                }
            }
        }

        #endregion

        #region Methods/Functions

        /// <summary>
        /// Call when the application calls (or potentially calls) a method in an assembly.
        /// </summary>
        public void AddCall(string moduleName)
        {
            lock (callCounts)
            {
                // The first call for a module stores 1. Later calls store the incremented count,
                // which wraps to 0 after uint.MaxValue.
                if (!callCounts.TryGetValue(moduleName, out var callCount))
                {
                    callCounts[moduleName] = 1;
                }
                else
                {
                    callCounts[moduleName] = ++callCount;
                }
            }
        }

        public uint GetCallCount(string moduleName)
        {
            lock (this.callCounts)
            {
                // Unknown modules read as 0, so a sample with no calls for a module still gets an
                // entry.
                return this.callCounts.TryGetValue(moduleName, out uint callCount) ? callCount : 0;
            }
        }

        public void Reset()
        {
            // Clears without taking the lock that AddCall and GetCallCount use.
            callCounts.Clear();
        }

        #endregion

        #region IMemoryPoolable

        public void Free()
        {
            // The instance goes back to the pool and must not be used through any other reference
            // afterwards.
            pool.Free(this);
        }

        #endregion
    }

    /// <summary>
    /// A timed record of method calls.
    /// </summary>
    internal sealed class MethodCallFrequencyProfiler
    {
        /// <summary>
        /// How long to accumulate method calls for each sample.
        /// </summary>
        private uint sampleInterval;

        private readonly Timer samplingTimer;

        private readonly object samplesLock = new object();

        /// <summary>
        /// The accumulated samples.
        /// </summary>
        private readonly List<Sample> samples = new List<Sample>();

        /// <summary>
        /// The method calls accumulated for the current sample.
        /// </summary>
        private AssemblyMethodCalls currentCalls = AssemblyMethodCalls.Allocate();

        /// <summary>
        /// The accumulated set of module names that calls were recorded for.
        /// </summary>
        private readonly HashSet<string> moduleNames = new HashSet<string>();

        public MethodCallFrequencyProfiler(uint sampleInterval)
        {
            this.sampleInterval = sampleInterval;
            // The interval is in milliseconds, and AutoReset makes the timer close a sample on
            // every period until it is stopped.
            samplingTimer = new Timer(this.sampleInterval) { AutoReset = true };
            samplingTimer.Elapsed += SamplingTimer_Elapsed;
        }

        /// <summary>
        /// The trace source.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("MethodCallFrequencyProfiler");

        public uint SampleInterval
        {
            get
            {
                return sampleInterval;
            }

            set
            {
                // An unchanged value returns early, so a running timer keeps its current period.
                if (this.sampleInterval != value)
                {
                    sampleInterval = value;
                    bool enabled = IsEnabled;
                    if (enabled)
                    {
                        // disabling the timer and re-enabling it will ensure the interval only starts
                        // after this call.
                        Stop();
                    }

                    // System.Timers.Timer rejects an Interval of zero.
                    samplingTimer.Interval = this.sampleInterval;

                    if (enabled)
                    {
                        Start();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether sampling is running.
        /// </summary>
        public bool IsEnabled => samplingTimer.Enabled;

        /// <summary>
        /// Start sampling method calls.
        /// </summary>
        public bool Start()
        {
            if (IsEnabled)
            {
                return false;
            }

            samplingTimer.Start();
            return true;
        }

        /// <summary>
        /// Stop sampling method calls.
        /// 
        /// Existing samples are preserved.
        /// </summary>
        public bool Stop()
        {
            if (!IsEnabled)
            {
                return false;
            }

            samplingTimer.Stop();
            return true;
        }

        #region Method call sampling

        /// <summary>
        /// Clear all samples.
        /// </summary>
        public void Clear()
        {
            lock (samplesLock)
            {
                // Every finished sample owns a pooled instance, so each one is freed before the
                // list drops its reference.
                foreach (AssemblyMethodCalls methodCalls in samples.Select(s => s.MethodCalls))
                {
                    methodCalls.Free();
                }

                samples.Clear();
                // The in-progress sample is emptied but kept, so calls recorded after Clear still
                // land in it.
                currentCalls.Reset();
            }

            // Module names are locked separately from samples, so a concurrent RecordCall can add
            // a name between the two locks.
            lock (moduleNames)
            {
                moduleNames.Clear();
            }
        }

        /// <summary>
        /// Record a method call into the given module, if sampling is running.
        /// </summary>
        public void RecordCall(string moduleName)
        {
            PriroraAssert.Assert(moduleName != null);

            // Calls are dropped while the timer is stopped. A Stop that races with this check can
            // still let one call in.
            if (!IsEnabled)
            {
                return;
            }

            // Adding under samplesLock keeps the count from landing in an instance that
            // StartNewSample has just moved into a sample.
            lock (samplesLock)
            {
                currentCalls.AddCall(moduleName);
            }

            lock (moduleNames)
            {
                if (!moduleNames.Contains(moduleName))
                {
                    moduleNames.Add(moduleName);
                }
            }
        }

        /// <summary>
        /// Copy of the module names accumulated so far.
        /// </summary>
        public string[] ModuleNames
        {
            get
            {
                lock (moduleNames)
                {
                    return moduleNames.ToArray();
                }
            }
        }

        /// <summary>
        /// Get the call count of each sample for a particular module.
        /// </summary>
        /// <param name="moduleName">The partial or full module name.</param>
        /// <param name="matchedModuleName">This is set to the matched module name, for error reporting.</param>
        public Dictionary<DateTime, uint> GetCallCounts(string moduleName, out string matchedModuleName)
        {
            PriroraAssert.Assert(moduleName != null);

            string[] allAssembly = ModuleNames;

            // This is a case-sensitive substring match, and the first name in set order wins. For
            // example, "Core" matches both "App.Core" and "CoreUI", and either one may be picked.
            string matchedModule = allAssembly.FirstOrDefault(tk => tk.Contains(moduleName));
            if (matchedModule == null)
            {
                // no matching module.
                matchedModuleName = string.Empty;
                // A name that does not match gives an empty result and an empty matched name. It
                // does not throw.
                return new Dictionary<DateTime, uint>();
            }
            else
            {
                matchedModuleName = matchedModule;
            }

            Dictionary<DateTime, uint> result;
            lock (this.samplesLock)
            {
                // ToDictionary throws if two samples have the same DateTime.Now timestamp.
                result = samples.ToDictionary(t => t.Timestamp,
                    t => t.MethodCalls.GetCallCount(matchedModule));
            }

            return result;
        }

        #endregion

        #region Sampling timer

        /// <summary>
        /// Start a new sample.
        /// </summary>
        private void StartNewSample()
        {
            lock (samplesLock)
            {
                // switch the sample object's
                AssemblyMethodCalls newCalls = currentCalls;
                currentCalls = AssemblyMethodCalls.Allocate();

                // The timestamp marks when the sample closed, not when it opened.
                Sample sample = new Sample(DateTime.Now, newCalls);
                samples.Add(sample);
            }
        }

        /// <summary>
        /// Gets called after the sample interval timer is expired, and starts a new sampling interval.
        /// </summary>
        private void SamplingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("MethodCallFreq.SamplingTimerElapsed");

                StartNewSample();
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "SamplingTimer_Elapsed: Got exception {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// The method calls recorded during one sampling interval.
        /// </summary>
        private class Sample
        {
            private readonly DateTime timestamp;

            private readonly AssemblyMethodCalls methodCalls;

            public Sample(DateTime timestamp, AssemblyMethodCalls methodCalls)
            {
                this.timestamp = timestamp;
                this.methodCalls = methodCalls;
            }

            public DateTime Timestamp => timestamp;

            /// <summary>
            /// method calls accumulated during the sample.
            /// </summary>
            public AssemblyMethodCalls MethodCalls => methodCalls;
        }

        #endregion
    }
}
