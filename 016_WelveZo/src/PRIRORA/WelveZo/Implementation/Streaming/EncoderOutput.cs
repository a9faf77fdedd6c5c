using WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;

using System;
using System.Linq;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Wraps the <see cref="IHeaderEncoder"/> output appropriately for conversion either to a
    /// blockless header or to a <see cref="PacketEnumerator"/> as required.
    /// </summary>
    public sealed class EncoderOutput
    {
        internal EncoderOutput(IHeaderEncoder encoder, uint[][] dataBlocks)
        {
            this.encoder = encoder;
            this.dataBlocks = dataBlocks;
        }

        /// <summary>
        /// Converts the encoder output, without data blocks appended, to a byte array.
        /// </summary>
        /// <returns>A byte array representation of the header words.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown if this instance has <see cref="HasDataBlocks"/> <c>==</c> <c>true</c>.</exception>
        /// <remarks>Solution only</remarks>
        internal byte[] ToBlocklessHeader()
        {
            // A blockless header would drop the data blocks, so any output carrying blocks must go
            // through ToPacketEnumerator instead.
            if (this.HasDataBlocks)
            {
                throw new InvalidOperationException(
                    $"{nameof(EncoderOutput)} with data blocks can not return a blockless header");
            }

            // An empty data sequence is passed so the encoder emits only its header words, which
            // are then turned into bytes.
            return ByteEnumeratorExtensions.ToBigEndianBytes(
                encoder.EncodeHeader(Enumerable.Empty<uint>())).ToArray();
        }

        /// <summary>
        /// Determines whether data blocks should be transmitted along with the header.
        /// </summary>
        /// <value><c>true</c> if data blocks should be sent, <c>false</c> otherwise.</value>
        /// <remarks>Solution only</remarks>
        internal bool HasDataBlocks
        {
            // An empty array counts as blockless; a null array would throw here rather than read
            // as false.
            get { return dataBlocks.Length > 0; }
        }

        /// <summary>
        /// Converts the encoder output to a <see cref="PacketEnumerator"/> for serialization.
        /// </summary>
        /// <returns>A <see cref="PacketEnumerator"/> representing the same output.</returns>
        /// <remarks>Solution only</remarks>
        internal PacketEnumerator ToPacketEnumerator()
        {
            // The encoder and the block array are handed over as they are, so later changes to the
            // array show in the designer too.
            return new PacketEnumerator(encoder, dataBlocks);
        }

        private readonly IHeaderEncoder encoder;
        private readonly uint[][] dataBlocks;
    }
}
