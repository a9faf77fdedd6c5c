using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.WelveZo.Streaming
{
    /// <summary>
    ///     Handles decoding requests--both set and get requests, but not
    ///     "update" or "encommand" messages.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         Use the <see cref="ParameterDecoder.FailedChecksum"/> property to see whether the checksum failed.
    ///         Unfortunately, we cannot both throw in the constructor and have useful data in the instance.
    ///         It's not exactly "RAII compliant", but it does have its own method of checking validation...
    ///     </para>
    /// </remarks>
    public class ParameterRequestDecoder : ParameterDecoder
    {
        #region Member Variables

        private readonly uint payloadLength;

        #endregion

        #region Constructors

        /// <summary>
        /// Header order is parameter id, payload length, checksum, then payload; each read advances
        /// the same byte enumerator.
        /// </summary>
        public ParameterRequestDecoder(IEnumerator<byte> bytes) : base(VersionedParameterId.ProcessDevice(bytes))
        {
            payloadLength = global::WelveZo.ConfigEventArgs.FormatMenuItem(bytes);
            var checksum = global::WelveZo.ConfigEventArgs.FormatMenuItem(bytes);
            var payload = global::WelveZo.ConfigEventArgs.AddComponent(bytes, payloadLength);
            var calculatedChecksum = ChecksumCalculator.CalculateChecksum(payload);
            // On a mismatch the constructor returns early, leaving ParameterChannelDatas null, and
            // FailedChecksum is the only sign.
            if (calculatedChecksum != checksum)
            {
                FailedChecksum = true;
                return;
            }

            var enumerator = payload.AsEnumerable().GetEnumerator();
            // The sequence is materialized here, so any decoding exception surfaces from the
            // constructor.
            ParameterChannelDatas = DecodeChannelDatas(enumerator).ToArray();
        }

        #endregion

        #region Private members

        private IEnumerable<ParameterChannelData> DecodeChannelDatas(IEnumerator<uint> words)
        {
            // The counter only grows when a channel number is read, so for a parameter that is not
            // per-channel a single entry is produced and the loop stops.
            for (uint wordCounter = 0; wordCounter < payloadLength; )
            {
                uint previousCounter = wordCounter;
                uint? channel = TryDecodeOneChannelNumber(words, ref wordCounter);
                // Requests carry no state, so each entry has a null state and ResultCode.Ok.
                yield return new ParameterChannelData(channel, null, ResultCode.Ok);
                if (wordCounter == previousCounter)
                {
                    yield break;
                }
            }
        }

        #endregion
    }
}
