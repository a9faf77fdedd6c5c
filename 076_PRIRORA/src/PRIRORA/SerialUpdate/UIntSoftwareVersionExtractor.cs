using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// Software version in this target represents itself as a 32-bit LE unsigned integer.
    /// </summary>
    public sealed class UIntSoftwareVersionExtractor : IExtractsSoftwareVersion
    {
        public uint ExtractSoftwareVersion(RxMessage rxMessage)
        {
            // The value is taken exactly as the message's integer reader gives it.
            return rxMessage.GetUInt();
        }
    }
}
