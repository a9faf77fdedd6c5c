/*
 * Builds a memory block specification whose block type combines base id 0x04 with the caller's
 * index.
 */
namespace PRIRORA.SerialUpdate
{
    public sealed class LookupTableProgrammingSpecification : MemoryBlockProgrammingSpecification
    {
        const byte BaseLookUpTableLocationId = 0x04;
        /// <summary>
        /// The base id stays in the low four bits and the index shifts above it, so index 3 gives
        /// block type 0x34.
        /// </summary>
        public LookupTableProgrammingSpecification(SerialPort serialPort, string filePath, ushort index) : base(
            serialPort, filePath, ConvertIndexToBlockId(BaseLookUpTableLocationId, index))
        {
        }
    }
}
