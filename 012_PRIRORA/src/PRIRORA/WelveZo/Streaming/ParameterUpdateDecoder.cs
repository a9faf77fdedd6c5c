/*
 * Decodes one parameter update from a byte stream. It reads the versioned id, then a header whose
 * result code and checksum appear only when the update does not follow a bulk status, then the
 * payload. After checking the checksum, the payload is split into per-channel entries with the
 * parameter's type codec, except that a bulk-status update gets one fixed Ok entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveZo;

namespace PRIRORA.WelveZo.Streaming
{
    public sealed class ParameterUpdateDecoder : ParameterDecoder
    {
        public readonly ResultCode ParameterResultCode;

        private readonly uint payloadLength;

        public bool MarksStartOfBulkStatus => VersionedParameterId.ParameterId == ParameterId.BulkStatus;

        private static readonly ParameterChannelData[] bulkStatusChannelData = new[]
        {
            new ParameterChannelData(null, null, ResultCode.Ok),
        };

        public ParameterUpdateDecoder(ByteStream bytes, ILooksUpTypeCodecs typeCodecs, bool followsBulkStatus)
            : base(VersionedParameterId.ProcessDevice(bytes))
        {
            // A bulk-status update always carries its own full header, so the caller's flag is
            // ignored for it.
            var followsBulkStatus_ = MarksStartOfBulkStatus ? false : followsBulkStatus;
            ParameterResultCode = (ResultCode)(int)(followsBulkStatus_ ? 0U : bytes.FormatMenuItem());
            payloadLength = bytes.FormatMenuItem();
            var expectedChecksum = followsBulkStatus_ ? 0U : bytes.FormatMenuItem();
            var payloadStream = ((MarksStartOfBulkStatus) ? new ByteStream(bytes) : bytes);
            var payload = payloadStream.AddComponent(payloadLength);
            if (!followsBulkStatus_)
            {
                var calculatedChecksum = ChecksumCalculator.CalculateChecksum(payload);
                if (calculatedChecksum != expectedChecksum)
                {
                    // ParameterChannelDatas is not assigned by this constructor on this path, so
                    // FailedChecksum must be checked before reading it.
                    FailedChecksum = true;
                    return;
                }
            }
            ParameterChannelDatas = (MarksStartOfBulkStatus) ? bulkStatusChannelData : DecodeChannelData(payload.AsEnumerable().GetEnumerator(), typeCodecs).ToArray();
        }

        private IEnumerable<ParameterChannelData> DecodeChannelData(IEnumerator<uint> payloadWords, ILooksUpTypeCodecs typeCodecs)
        {
            var expectedBytes = 0u;
            var typeCodec = GetTypeCodec(typeCodecs);
            // With no codec for the parameter the sequence is empty, so ParameterChannelDatas
            // becomes an empty array.
            if (typeCodec == null)
            {
                yield break;
            }
            while (expectedBytes < payloadLength)
            {
                var channelNumber = TryDecodeOneChannelNumber(payloadWords, ref expectedBytes);
                // One word is held back for the trailing result code. Example: payloadLength 5 and
                // a one-word channel number give 5-1-1=3 words for the value; if the codec
                // consumes 3, the result code brings expectedBytes to 5 and the loop ends.
                var parameterBytes = payloadLength - expectedBytes - 1;
                expectedBytes += (uint)typeCodec.Decode(payloadWords, parameterBytes, out object obj);

                if (!payloadWords.MoveNext()) { throw new InvalidOperationException(); }
                expectedBytes++;
                var resultCode = (ResultCode)(int)payloadWords.Current;
                yield return new ParameterChannelData(channelNumber, obj, resultCode);
            }
        }
    }
}
