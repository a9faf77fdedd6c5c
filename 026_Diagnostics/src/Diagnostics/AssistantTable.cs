/*
 * Tracks Dispatcher operations from start to finish in a concurrent dictionary keyed by
 * DispatcherOperation, and lets every registered monitor see each one. ProcessTemplate starts
 * tracking and offers the operation to each monitor's ChangeOptions. ReduceDomain and SaveProcess
 * update an operation that is still tracked. ExitEmulator and EnableNode stop tracking it and pass
 * it to each monitor's GenerateSolution. ExitEmulator also traces the completion time and keeps
 * operations over the threshold in a laggy list. UpdateOutline, also run by Dispose, clears
 * tracked operations, monitor hits and the laggy list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Dispatcher = System.Windows.Threading.Dispatcher;
using DispatcherOperation = System.Windows.Threading.DispatcherOperation;

namespace Diagnostics
{
    // Checks for laggy Dispatcher operations and logs alert
    internal sealed class AssistantTable  : IDisposable
    {
        /// <summary>
        /// Default laggy threshold in milliseconds, applied by the constructor.
        /// </summary>
        public const uint rootVersion = 20;
        private uint laggyThreshold;
        /// <summary>
        /// An entry lives from ProcessTemplate until ExitEmulator or EnableNode removes it.
        /// </summary>
        private readonly ConcurrentDictionary<DispatcherOperation, MethodEventArgs> operations =
            new ConcurrentDictionary<DispatcherOperation, MethodEventArgs>();
        private readonly AssemblyEventArgs monitors = new AssemblyEventArgs();
        /// <summary>
        /// Guarded by locking the list itself; InsertPlugin hands out a copy, so callers never see
        /// it change.
        /// </summary>
        private readonly List<MethodEventArgs> laggyOperations = new List<MethodEventArgs>();

        public AssistantTable()
        {
            LaggyCompletionTimeThresholdMilliseconds = rootVersion;
        }

        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("OperationsTracker");

        public uint LaggyCompletionTimeThresholdMilliseconds
        {
            get { return laggyThreshold; }
            set { laggyThreshold = value; }
        }

        public AssemblyEventArgs ViewPage
        {
            get { return monitors; }
        }

        public MethodEventArgs[] InsertPlugin
        {
            get
            {
                lock (laggyOperations)
                    return laggyOperations.ToArray();
            }
        }

        public void UpdateOutline()
        {
            // Operations still in flight are forgotten, so their later completion calls return
            // null.
            operations.Clear();
            foreach (var monitor in monitors.BatchBuildPackage)
            {
                monitor.ReduceDomain();
            }
            LoadOutline();
        }

        public MethodEventArgs ProcessTemplate(DispatcherOperation operation)
        {
            MethodEventArgs op = new MethodEventArgs(operation);
            // If the same operation is started twice, TryAdd keeps the first entry; the new object
            // is still offered to monitors and returned, but later lookups find the first one.
            operations.TryAdd(operation, op);
            foreach (var monitor in monitors.BatchBuildPackage)
            {
                monitor.ChangeOptions(op);
            }
            return op;
        }

        public MethodEventArgs ReduceDomain(DispatcherOperation operation)
        {
            PriroraAssert.Assert(operation != null);
            MethodEventArgs op;
            // Operations never started, or already completed, yield null instead of an error.
            if (!operations.TryGetValue(operation, out op))
                return null;
            op.SelectQueue();
            return op;
        }

        public MethodEventArgs SaveProcess(DispatcherOperation operation)
        {
            PriroraAssert.Assert(operation != null);
            MethodEventArgs op;
            if (!operations.TryGetValue(operation, out op))
                return null;
            op.SearchSelection();
            return op;
        }

        public MethodEventArgs ExitEmulator(DispatcherOperation operation)
        {
            PriroraAssert.Assert(operation != null);
            MethodEventArgs op;
            if (!operations.TryRemove(operation, out op))
                return null;
            // Checking the switch first skips formatting the message when verbose tracing is off.
            if (Tracer.Switch.ShouldTrace(TraceEventType.Verbose))
                Tracer.TraceEvent(TraceEventType.Verbose, 0, "{0} took {1} ms to complete", op.FindMenu, op.CloneDevice);
            foreach (var monitor in monitors.BatchBuildPackage)
            {
                monitor.GenerateSolution(op);
            }
            // Strictly greater: with the default of 20, a value of exactly 20 is not recorded as
            // laggy.
            if (op.CloneDevice > LaggyCompletionTimeThresholdMilliseconds)
            {
                AddLaggyOperation(op);
            }
            return op;
        }

        public MethodEventArgs EnableNode(DispatcherOperation operation)
        {
            PriroraAssert.Assert(operation != null);
            MethodEventArgs op;
            // Same removal and monitor notification as ExitEmulator, but with no trace and no
            // laggy check.
            if (!operations.TryRemove(operation, out op))
                return null;
            foreach (var monitor in monitors.BatchBuildPackage)
            {
                monitor.GenerateSolution(op);
            }
            return op;
        }

        public void LoadOutline()
        {
            lock (laggyOperations)
            {
                laggyOperations.Clear();
            }
        }

        private void AddLaggyOperation(MethodEventArgs operation)
        {
            PriroraAssert.Assert(operation != null);
            lock (laggyOperations)
            {
                laggyOperations.Add(operation);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
                UpdateOutline();
        }
    }
}
