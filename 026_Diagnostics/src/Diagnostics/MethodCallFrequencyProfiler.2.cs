using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace Diagnostics
{
    /// <summary>
    ///     Abstraction of a collection of data composing a sample of all methods performed in all threads during a timer
    ///     interval
    /// </summary>
    internal class MethodCallSample : IMemoryPoolable
    {
        /// <summary>
        /// Samples are pooled; Free returns one to this pool, and Get may hand back an instance
        /// that was reset earlier.
        /// </summary>
        private static readonly MemoryPool<MethodCallSample> Pool = new MemoryPool<MethodCallSample>(true);

        private readonly Dictionary<string, uint> callCounts = new Dictionary<string, uint>();

        public MethodCallSample()
        {
        }

        public static MethodCallSample Get()
        {
            return Pool.Get();
        }

        /// <summary>
        ///     Methods in this sample
        /// </summary>
        public string[] Methods
        {
            get
            {
                lock (callCounts)
                {
                    // Dictionary keys are already unique, so Distinct does not change the result;
                    // the copy is taken under the lock so callers get a stable array.
                    return callCounts.Keys.Distinct().ToArray();
                }
            }
        }

        /// <summary>
        ///     Counts one call of the given method.
        /// </summary>
        /// <param name="methodName">The method that was called</param>
        public void AddMethodCall(string methodName)
        {
            lock (callCounts)
            {
                uint tmp;
                if (callCounts.TryGetValue(methodName, out tmp))
                {
                    // A uint counter wraps to zero after 4,294,967,295 calls of one method in one
                    // sample.
                    callCounts[methodName] = ++tmp;
                }
                else
                {
                    callCounts[methodName] = 1;
                }
            }
        }

        public uint GetCallCount(string methodSignature)
        {
            lock (callCounts)
            {
                uint tmp;
                // A method that was never called in this sample counts as 0, not as an error.
                return callCounts.TryGetValue(methodSignature, out tmp) ? tmp : 0;
            }
        }

        /// <summary>
        ///     For IMemoryPoolable
        /// </summary>
        public void Reset()
        {
            // Runs without the lock, so it must only be called when no other thread is adding
            // calls to this sample.
            callCounts.Clear();
        }

        /// <summary>
        ///     For IMemoryPoolable
        /// </summary>
        public void Free()
        {
            Pool.Free(this);
        }
    }

    /// <summary>
    ///     This class helps monitor the frequency of specific method calls in specfic thread(s)
    /// </summary>
    internal sealed class MethodCallFrequencyProfiler
    {
        private static readonly SeverityTraceSource LogSource =
            new SeverityTraceSource("MethodCallFrequencyProfiler");

        private readonly object sampleLock = new object();

        /// <summary>
        /// Completed samples in the order they were taken, one per timer tick. The list grows until
        /// Clear is called.
        /// </summary>
        private readonly List<Sample> samples = new List<Sample>();
        private readonly Timer samplingTimer;

        private readonly HashSet<string> methodSignatures = new HashSet<string>();
        private uint samplingIntervalInMs;
        private MethodCallSample currentSample;

        public MethodCallFrequencyProfiler(uint samplingIntervalInMs)
        {
            this.samplingIntervalInMs = samplingIntervalInMs;
            currentSample = MethodCallSample.Get();
            // The interval is set at construction, but counting does not begin until
            // StartSampling.
            samplingTimer = new Timer(this.samplingIntervalInMs) {AutoReset = true};
            samplingTimer.Elapsed += SamplingTimer_Elapsed;
        }

        public uint SamplingIntervalInMs
        {
            get { return samplingIntervalInMs; }
            set
            {
                if (samplingIntervalInMs == value) return;
                samplingIntervalInMs = value;
                // The timer is stopped before the interval changes and then restarted, so the new
                // interval applies from a fresh start.
                var wasSampling = IsSampling;
                if (wasSampling) StopSampling();
                samplingTimer.Interval = samplingIntervalInMs;
                if (wasSampling) StartSampling();
            }
        }

        /// <summary>
        ///     Sampling means capturing a MethodCallSample once ever N milliseconds using a Timer and determining the frequency of each
        ///     method in that sample
        /// </summary>
        public bool IsSampling
        {
            get { return samplingTimer.Enabled; }
        }

        public bool StartSampling()
        {
            if (IsSampling) return false;
            samplingTimer.Start();
            return true;
        }

        public bool StopSampling()
        {
            if (!IsSampling) return false;
            samplingTimer.Stop();
            return true;
        }

        public void Clear()
        {
            lock (sampleLock)
            {
                // Each sample goes back to the pool before the list is emptied; otherwise the
                // pooled instances would never be reused.
                foreach (var node in samples.Select(ss => ss.MethodCalls))
                    node.Free();

                samples.Clear();
                // The current sample is reused rather than swapped, so calls counted before Clear
                // are dropped.
                currentSample.Reset();
            }

            lock (methodSignatures) //sync
            {
                methodSignatures.Clear();
            }
        }

        public void AddMethodCall(string methodName)
        {
            PriroraAssert.Assert(methodName != null);
            // Calls made while not sampling are ignored entirely, including for the signature
            // list.
            if (!IsSampling) return; // If we as a collection are no longer sampling, its misleading to add the method
            lock (sampleLock)
            {
                currentSample.AddMethodCall(methodName);
            }
            // Signatures use their own lock, so reading them never waits on sampleLock.
            lock (methodSignatures)
            {
                if (!methodSignatures.Contains(methodName)) // HashSet.Contains() is O(1)
                    methodSignatures.Add(methodName); // This collection is not sorted but a small price to pay
            }
        }

        public string[] MethodSignatures
        {
            get
            {
                lock (methodSignatures) //sync
                {
                    return methodSignatures.ToArray();
                }
            }
        }

        public Dictionary<DateTime, uint> GetMethodCallFrequency(string methodNameOrSubOrSuperType, out string methodSignature)
        {
            PriroraAssert.Assert(methodNameOrSubOrSuperType != null);
            methodSignature =
                MethodSignatures.FirstOrDefault(ss => ss.Contains(methodNameOrSubOrSuperType)); // Look for a partial match
            if (methodSignature == null)
            {
                methodSignature = string.Empty; // Instead of null, return empty string for invalid input
                return new Dictionary<DateTime, uint>(); // 0 method calls in all samples
            }

            var signature = methodSignature;
            lock (sampleLock)
            {
                // One entry per sample. A sample with no matching call maps to 0. Timestamps come
                // from DateTime.Now, so two samples with the same timestamp would make
                // ToDictionary throw.
                return samples.ToDictionary(ss => ss.Timestamp,
                                            ss => ss.MethodCalls.GetCallCount(signature));
            }
        }

// ReSharper disable RedundantAssignment
        // We have 2 local variables pointing to the same sample data. tmp is only so we can initialize
        // a new instance for the class member. After this method returns, tmp will become invalid
        // but it will continue to point to our class newData.
        private void TakeSample()
        {
            lock (sampleLock)
            {
                // The swap is done under sampleLock so AddMethodCall never writes into a sample
                // that has already been filed.
                var tmp = currentSample; // Move the old Data to tmp for calling later
                currentSample = MethodCallSample.Get();
                // The timestamp marks the end of the interval the sample covers.
                var s = new Sample(DateTime.Now, tmp); // Pack tmp in a structure so it can be added to the list
                samples.Add(s);
            }
        }
// ReSharper restore RedundantAssignment

        private void SamplingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("MethodCallFreq.SamplingTimerElapsed");
                TakeSample();
            }
            catch (Exception ex)
            {
                // Errors are only logged and never rethrown, so sampling keeps going after a
                // failure.
                LogSource.TraceEvent(TraceEventType.Error, 0, "SamplingTimer_Elapsed: Got exception {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        #region Nested type: Sample

        private class Sample
        {
            private readonly DateTime timestamp;
            private readonly MethodCallSample methodCalls;

            public Sample(DateTime timestamp, MethodCallSample methodCalls)
            {
                this.timestamp = timestamp;
                this.methodCalls = methodCalls;
            }

            public DateTime Timestamp
            {
                get { return timestamp; }
            }

            public MethodCallSample MethodCalls
            {
                get { return methodCalls; }
            }
        }

        #endregion
    }
}
