/*
 * Declares a contract for reading a software version number from a received message, and three
 * memory block identifiers.
 */
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.SerialUpdate
{
    public interface IExtractsSoftwareVersion
    {
        uint ExtractSoftwareVersion(RxMessage rxMessage);
    }

    public enum MemoryBlockId
    {
        Fpga,
        Nios,
        LookupTable
    }
}
