/*
 * Maps each indexed memory block to its program-data file path and carries options shared by all
 * blocks. BuildMemoryBlockProgrammingSpecification looks up one block's path, creates the
 * MemoryBlockProgrammingSpecification subclass that matches its MemoryBlockId for a given serial
 * port, and copies the shared options onto it. Disposing clears the dictionary. That dictionary is
 * the caller's own instance, not a copy, so the caller sees it emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.SerialUpdate
{
    public class ProgrammingSpecification : DisposableObject
    {
        /// <summary>
        /// Holds the reference passed to the constructor, so changes made through it elsewhere show
        /// up here.
        /// </summary>
        private readonly Dictionary<IndexedMemoryBlockId, string> filePathsByMemoryBlock;
        private uint bytesPerProgramDataPage;
        private bool reloadTargetOnSuccess;
        private bool runInteractively;

        public ProgrammingSpecification(Dictionary<IndexedMemoryBlockId, string> filePathsByMemoryBlock)
        {
            this.filePathsByMemoryBlock = filePathsByMemoryBlock;
        }

        /// <summary>
        /// Zero, the default, leaves each block specification's own BytesPerPage unchanged.
        /// </summary>
        public uint BytesPerProgramDataPage
        {
            get { return bytesPerProgramDataPage; }
            set { bytesPerProgramDataPage = value; }
        }

        public bool ReloadTargetOnSuccess
        {
            get { return reloadTargetOnSuccess; }
            set { reloadTargetOnSuccess = value; }
        }

        public bool RunInteractively
        {
            get { return runInteractively; }
            set { runInteractively = value; }
        }

        /// <summary>
        /// Counts dictionary entries, so two block kinds that share an index count as two targets,
        /// unlike OrderedIndices.
        /// </summary>
        public uint NumberOfTargets
        {
            get { return (uint)filePathsByMemoryBlock.Count; }
        }

        public IEnumerable<ushort> OrderedIndices
        {
            // Grouping by Index and taking each group's key removes duplicates. For example, the
            // keys (Fpga,1), (Nios,0) and (Nios,1) give 0 then 1.
            get { return from o in filePathsByMemoryBlock.Keys select o.Index into indices group indices by indices into g orderby g.Key select g.Key; }
        }

        /// <summary>
        /// Returns null when the block has no entry or its path is null or empty. Otherwise it
        /// always sets no inter-page delay and page confirmation on, so SendData waits for a
        /// confirmation after every page.
        /// </summary>
        public MemoryBlockProgrammingSpecification BuildMemoryBlockProgrammingSpecification(IndexedMemoryBlockId memoryBlockId, SerialPort serialPort)
        {
            string filePath;
            if (!GetProgramDataFilePath(memoryBlockId, out filePath))
                return null;

            if (string.IsNullOrEmpty(filePath))
                return null;

            var memoryBlockProgrammingSpecification = CreateMemoryBlockProgrammingSpecification(memoryBlockId, serialPort, filePath);
            memoryBlockProgrammingSpecification.InterPageDelayMilliseconds = 0;
            memoryBlockProgrammingSpecification.ConfirmPages = true;
            memoryBlockProgrammingSpecification.RunInteractively = RunInteractively;
            if (BytesPerProgramDataPage > 0)
                memoryBlockProgrammingSpecification.BytesPerPage = BytesPerProgramDataPage;

            return memoryBlockProgrammingSpecification;
        }

        /// <summary>
        /// Any MemoryBlockId other than Fpga, Nios or LookupTable throws
        /// ArgumentOutOfRangeException, so a new block kind needs a case here.
        /// </summary>
        private static MemoryBlockProgrammingSpecification CreateMemoryBlockProgrammingSpecification(IndexedMemoryBlockId indexedMemoryBlockId, SerialPort serialPort, string filePath)
        {
            switch (indexedMemoryBlockId.MemoryBlockId)
            {
                case MemoryBlockId.Fpga:
                    return new FpgaProgrammingSpecification(serialPort, filePath, indexedMemoryBlockId.Index);
                case MemoryBlockId.Nios:
                    return new NiosProgrammingSpecification(serialPort, filePath, indexedMemoryBlockId.Index);
                case MemoryBlockId.LookupTable:
                    return new LookupTableProgrammingSpecification(serialPort, filePath, indexedMemoryBlockId.Index);
                default:
                    throw new ArgumentOutOfRangeException("indexedMemoryBlockId");
            }
        }

        public bool ProgramDataFilePathIsDefined(IndexedMemoryBlockId target)
        {
            return filePathsByMemoryBlock.ContainsKey(target);
        }

        public bool GetProgramDataFilePath(IndexedMemoryBlockId target, out string filePath)
        {
            return filePathsByMemoryBlock.TryGetValue(target, out filePath);
        }

        /// <summary>
        /// base.Dispose is in finally so it still runs if Clear throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    filePathsByMemoryBlock.Clear();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
