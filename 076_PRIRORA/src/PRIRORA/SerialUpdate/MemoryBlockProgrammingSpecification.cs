using System;

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// Specifies a specific device to attempt to program with a given .flash file.
    /// </summary>
    public class MemoryBlockProgrammingSpecification : IDisposable
    {
        public SerialPort SerialPort { get; private set; }
        public string FilePath => filePath;
        readonly string filePath;
        public byte BlockType => blockType;
        readonly byte blockType;
        /// <summary>
        /// Zero means the page size is left as the page programmer sets it.
        /// </summary>
        public uint BytesPerPage { get; set; } = 0;
        public int InterPageDelayMilliseconds
        {
            get { return interPageDelayMilliseconds; }
            set { interPageDelayMilliseconds = value; }
        }
        const int DefaultInterPageDelayMilliseconds = 0;
        int interPageDelayMilliseconds;
        public bool ConfirmPages { get; set; } = false;
        public bool RunInteractively
        {
            get => runInteractively;
            set => runInteractively = value;
        }
        bool runInteractively = false;

        /// <summary>
        /// Provides the block type based on the base identifier (0-15) and the index (0-15).
        /// </summary>
        protected static byte ConvertIndexToBlockId(byte baseId, ushort index) { return (byte) (baseId | index << 4); }

        /// <summary>
        /// Initializes the <see cref="SerialPort"/>, <see cref="filePath"/>, <see cref="blockType"/>.
        /// </summary>
        public MemoryBlockProgrammingSpecification(SerialPort serialPort, string filePath, byte blockType)
        {
            SerialPort = serialPort;
            this.filePath = filePath;
            this.blockType = blockType;
        }
        /// <summary>
        /// Builds the page programmer for the .flash or .bin file at <see cref="MemoryBlockProgrammingSpecification.FilePath"/>.
        /// Returns null if the file can not be used.
        /// </summary>
        /// <returns></returns>
        internal global::SerialUpdate.ProgramDataBlock CreateProgramData()
        {
            string binFilePath;
            uint startAddress;
            if (ProgFileParser.IsFlashFile(filePath))
            {
                // Overwrite is always allowed here, so an existing .bin beside the .flash file is
                // replaced.
                if (!ProgFileParser.ConvertFlashFileToBinFile(filePath, out binFilePath, out startAddress, _ => true))
                    return null;
            }
            else if (ProgFileParser.IsBinFile(filePath))
            {
                binFilePath = filePath;
                // A raw .bin file carries no address, so its data starts at 0.
                startAddress = 0;
            }
            else
                return null;

            var progBytes = ProgFileParser.ReadFile(binFilePath);
            if (progBytes == null)
                return null;

            var programmer = new global::SerialUpdate.ProgramDataBlock(progBytes, startAddress)
            {
                InterPageDelayMilliseconds = InterPageDelayMilliseconds, ConfirmPages = this.ConfirmPages
            };
                
            // Only a positive value replaces the programmer's own page size.
            if(BytesPerPage > 0)
                programmer.MaxPayloadSize = BytesPerPage;
                
            return programmer;
        }

        /// <summary>
        /// Cleans up.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the reference is dropped; the port itself is not closed here.
                SerialPort = null;
            }
        }
    }
}
