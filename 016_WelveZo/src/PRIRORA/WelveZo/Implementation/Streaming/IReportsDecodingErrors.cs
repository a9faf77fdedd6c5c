/*
 * Exposes two read-only flags: failed checksum and data assumed corrupt.
 */
namespace PRIRORA.WelveZo.Implementation.Streaming
{
    public interface IReportsDecodingErrors
    {
        bool DataFailedChecksum { get; }

        bool DataAssumedCorrupt { get; }
    }
}
