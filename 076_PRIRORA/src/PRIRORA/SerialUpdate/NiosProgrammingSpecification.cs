/*
 * Builds a memory block specification whose block type combines base id 0x02 with the caller's
 * index.
 */
namespace PRIRORA.SerialUpdate
{
    public sealed class NiosProgrammingSpecification : MemoryBlockProgrammingSpecification
    {
        const byte BaseNiosLocationId = 0x02;
        /// <summary>
        /// The index is shifted four bits above the base id, so index 1 gives block type 0x12.
        /// </summary>
        public NiosProgrammingSpecification(SerialPort serialPort, string filePath, ushort index) : base(serialPort,
            filePath, ConvertIndexToBlockId(BaseNiosLocationId, index))
        {
        }
    }
}
