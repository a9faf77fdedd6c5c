/*
 * Builds a memory block specification whose block type combines base id 0x01 with the caller's
 * index.
 */
namespace PRIRORA.SerialUpdate
{
    public sealed class FpgaProgrammingSpecification : MemoryBlockProgrammingSpecification
    {
        const byte BaseFpgaLocationId = 0x01;
        /// <summary>
        /// The index is shifted four bits above the base id, so index 2 gives block type 0x21.
        /// </summary>
        public FpgaProgrammingSpecification(SerialPort serialPort, string filePath, ushort index) : base(serialPort,
            filePath, ConvertIndexToBlockId(BaseFpgaLocationId, index))
        {
        }
    }
}
