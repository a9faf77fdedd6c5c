/*
 * The two memento encodings: DataContract with LZ4, or Protocol Buffers.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum MementoSerializationScheme
    {
        DataContractLz4,
        ProtocolBuffers
    }
}
