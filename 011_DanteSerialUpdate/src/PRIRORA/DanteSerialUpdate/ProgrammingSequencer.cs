/*
 * Drives the programming of a Dante device's memory blocks over one serial port. For each target
 * index, in the specification's order, it tries the Nios, FPGA and lookup-table blocks and skips
 * any that have no file path. Each block goes through the shared Programmer: a built specification
 * is stored, the programmer is started, and the method polls until it stops. Progress events from
 * the Programmer are forwarded. A run that is not aborted ends with a 100 percent report and, when
 * requested, an FPGA restart through the devices manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DanteSerialUpdate;
using PRIRORA.Severity;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// This class is responsible for sequencing the programming according to the
    /// specification's ordered target indices and <see cref="MemoryBlockId"/> members.
    /// It provides progress reports when programming each file.
    /// </summary>
    public sealed class ProgrammingSequencer : DisposableObject
    {
        /// <summary>
        /// Sets the order in which block types are tried at each index. A block is programmed only
        /// when the specification defines a file path for it.
        /// </summary>
        private static readonly MemoryBlockId[] programmableDataTypes = { MemoryBlockId.Nios, MemoryBlockId.Fpga, MemoryBlockId.LookupTable };

        private static readonly TraceSource traceSource = new SeverityTraceSource(nameof(ProgrammingSequencer), SourceLevels.Information);

        private RemoteSerialDevicesManager devicesManager;

        private Programmer programmer;

        private DanteProgrammingSpecification specification;

        private SerialPort serialPort;

        internal ProgrammingSequencer(DanteProgrammingSpecification specification,SerialPort serialPort, RemoteSerialDevicesManager devicesManager, Programmer programmer)
        {
            PriroraAssert.Assert(specification != null, "specification != null");
            PriroraAssert.Assert(serialPort != null, "serialPort != null");
            PriroraAssert.Assert(devicesManager != null, "devicesManager != null");
            PriroraAssert.Assert(programmer != null, "programmer != null");
            this.devicesManager = devicesManager;
            this.programmer = programmer;
            this.specification = specification;
            this.serialPort = serialPort;
            // Subscribed here and removed in Dispose, so the programmer's progress reaches this
            // object's listeners until disposal.
            programmer.ProgressChanged += OnNestedProgrammerOnProgressChanged;
            traceSource.TraceEvent(TraceEventType.Information, 0, "Init new instance targeting {0}.", this.serialPort);
        }

        /// <summary>
        /// TargetCount comes from the specification. CurrentTargetNumber rises once for each block
        /// attempted, including blocks that fail to build or start. It is never reset, so a second
        /// run keeps counting from where the first stopped.
        /// </summary>
        public uint TargetCount => specification.NumberOfTargets;

        public uint CurrentTargetNumber { get; private set; }

        #region Helpers

        public Task<bool> PerformProgrammingStepsAsync(bool abortOnAnyFailure = false, bool restartOnCompletion = false)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "PerformProgrammingStepsAsync {0}.", this.serialPort);
            // Runs the whole blocking sequence on a task started by Task.Factory.StartNew. The
            // task's result is the return value of PerformProgrammingSteps.
            return Task.Factory.StartNew(() => PerformProgrammingSteps(abortOnAnyFailure, restartOnCompletion));
        }

        public bool PerformProgrammingSteps(bool abortOnAnyFailure = false, bool restartOnCompletion = false)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "PerformProgrammingSteps {0}.", this.serialPort);
            // Without abortOnAnyFailure the method returns true even if every block failed.
            // Failures are only traced, and anySucceeded decides only whether the FPGA restart
            // happens.
            var anySucceeded = false;
            // SelectMany is lazy, so each block is programmed only when the loop reaches it, and
            // an early return leaves later blocks untouched. Example: indices 0 and 1, with Nios
            // and FPGA files at 0 and only an FPGA file at 1, program Nios@0, FPGA@0 and FPGA@1 in
            // that order.
            foreach (var memoryBlockIdWithResult in specification.OrderedIndices.SelectMany(ProgramBlocksAtIndex))
            {
                if (memoryBlockIdWithResult.result)
                {
                    anySucceeded = true;
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "PerformProgrammingSteps {0} failed programming {1}.", this.serialPort, memoryBlockIdWithResult.id);
                    if (abortOnAnyFailure)
                    {
                        return false;
                    }
                }
            }

            // A restart needs at least one programmed block. With abortOnAnyFailure, the first
            // failure has already returned, so no restart or final progress report follows it.
            if (anySucceeded && restartOnCompletion)
            {
                RestartFpga();
            }

            RaiseProgressChanged(new ProgressChangedEventArgs(100, null));

            return true;
        }

        private bool ProgramTarget(IndexedMemoryBlockId blockId)
        {
            PriroraAssert.Assert(blockId != null);
            ++CurrentTargetNumber;
            // A null result means no specification could be built for this block and port. The
            // block counts as failed.
            var mbps = specification.BuildMemoryBlockProgrammingSpecification(blockId, serialPort);
            if (mbps == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "ProgramTarget {0} failed to build specification for programming of {1}.", serialPort, blockId);
                return false;
            }

            traceSource.TraceEvent(TraceEventType.Information, 0, "ProgramTarget programming {0} at {1} with {2}", blockId, serialPort, mbps.FilePath);
            // The programmer is shared, so it is configured for one block at a time, and this
            // method waits for it to finish before the next block starts.
            if (!programmer.StoreSpecification(mbps))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ProgramTarget {0} failed to configure programmer to target {1}.", serialPort, blockId);
                return false;
            }

            if (!programmer.Start())
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ProgramTarget {0} failed to start programming target {1}.", serialPort, blockId);
                return false;
            }

            // Busy-waits in 10 ms steps on the calling thread with no timeout, returning only once
            // the programmer stops.
            while (programmer.IsProgramming)
            {
                Thread.Sleep(10);
            }

            // Success is judged from LastRunFailed after the run, not from the return value of
            // Start.
            if (programmer.LastRunFailed)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "ProgramTarget {0} failed programming {1}.", serialPort, blockId);
                return false;
            }

            traceSource.TraceEvent(TraceEventType.Information, 0, "ProgramTarget {0} successfully programmed {1}.", serialPort, blockId);
            return true;
        }

        private void RestartFpga()
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "RestartFpga {0}.", serialPort);
            // A failed restart is only logged and does not change the result of
            // PerformProgrammingSteps.
            if (!devicesManager.RestartFpgaAtPort(serialPort, out var errorMessage))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "RestartFpgaAtTarget failed: {0}", errorMessage);
            }
        }

        #endregion

        #region Progress Notification

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        #endregion

        #region Event Handlers

        private void OnNestedProgrammerOnProgressChanged(object sender, ProgressChangedEventArgs eventArgs)
        {
            RaiseProgressChanged(eventArgs);
        }

        private void RaiseProgressChanged(ProgressChangedEventArgs eventArgs)
        {
            // Copies the delegate first, so an unsubscribe between the null check and the call
            // cannot cause a NullReferenceException.
            var messageHandler = ProgressChanged;
            messageHandler?.Invoke(this, eventArgs);
        }

        #endregion

        #region Overrides of DisposableObject

        /// <summary>
        /// Releases all resources owned by this object.
        /// This method may called multiple times.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // On a repeated Dispose the field is already null, so the unsubscribe is
                    // skipped.
                    var managedProgrammer = programmer;
                    if (managedProgrammer != null)
                    {
                        managedProgrammer.ProgressChanged -= OnNestedProgrammerOnProgressChanged;
                    }

                    // Once these are null, the sequencer cannot be used to program again.
                    devicesManager = null;
                    programmer = null;
                    specification = null;
                    serialPort = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

        private IEnumerable<IdResultPair<IndexedMemoryBlockId, bool>> ProgramBlocksAtIndex(ushort index)
        {
            // Builds one IndexedMemoryBlockId for each block type at this index, keeps those with
            // a defined file path and maps each to its programming result. None of this runs until
            // enumeration.
            return programmableDataTypes.Select(blockId => new IndexedMemoryBlockId(blockId, index)).Where(specification.ProgramDataFilePathIsDefined).Select(ProgramBlock);
        }

        private IdResultPair<IndexedMemoryBlockId, bool> ProgramBlock(IndexedMemoryBlockId indexedMemoryBlockId)
        {
            return new IdResultPair<IndexedMemoryBlockId, bool>(indexedMemoryBlockId, ProgramTarget(indexedMemoryBlockId));
        }
    }
}
