using WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;

using System;
using System.Linq;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Wraps the <see cref="ImageLoader"/> output appropriately for conversion either to a
    /// blockless header or to a <see cref="StreamDesigner"/> as required.
    /// </summary>
    public sealed class EncoderOutput
    {
        internal EncoderOutput(ImageLoader encoder, uint[][] dataBlocks)
        {
            this.encoder = encoder;
            this.dataBlocks = dataBlocks;
        }

        /// <summary>
        /// Converts the encoder output, without data blocks appended, to a byte array.
        /// </summary>
        /// <returns>A byte array representation of the header words.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown if this instance has <see cref="ExtractAssembly"/> <c>==</c> <c>true</c>.</exception>
        /// <remarks>Solution only</remarks>
        internal byte[] ReplaceMemory()
        {
            // A blockless header would drop the data blocks, so any output carrying blocks must go
            // through FreeAssembly instead.
            if (this.ExtractAssembly)
            {
                throw new InvalidOperationException(
                    $"{nameof(EncoderOutput)} with data blocks can not return a blockless header");
            }

            // An empty data sequence is passed so the encoder emits only its header words, which
            // are then turned into bytes.
            return ByteEnumeratorExtensions.ToBigEndianBytes(
                encoder.BatchBuildPciture(Enumerable.Empty<uint>())).ToArray();
        }

        /// <summary>
        /// Determines whether data blocks should be transmitted along with the header.
        /// </summary>
        /// <value><c>true</c> if data blocks should be sent, <c>false</c> otherwise.</value>
        /// <remarks>Solution only</remarks>
        internal bool ExtractAssembly
        {
            // An empty array counts as blockless; a null array would throw here rather than read
            // as false.
            get { return dataBlocks.Length > 0; }
        }

        /// <summary>
        /// Converts the encoder output to a <see cref="StreamDesigner"/> for serialization.
        /// </summary>
        /// <returns>A <see cref="StreamDesigner"/> representing the same output.</returns>
        /// <remarks>Solution only</remarks>
        internal StreamDesigner FreeAssembly()
        {
            // The encoder and the block array are handed over as they are, so later changes to the
            // array show in the designer too.
            return new StreamDesigner(encoder, dataBlocks);
        }

        private readonly ImageLoader encoder;
        private readonly uint[][] dataBlocks;
    }
}
