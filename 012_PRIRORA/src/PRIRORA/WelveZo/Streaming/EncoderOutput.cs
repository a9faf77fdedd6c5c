using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.WelveZo.Streaming
{
    /// <summary>
    ///     Composition of messages, useful because messages need to have their in-data length calculated before
    ///     the main body is output, since it is in the header.
    /// </summary>
    public class EncoderOutput
    {
        #region Constructors

        /// <summary>
        /// The data length is counted once here, so it can go into the header before the blocks are
        /// written.
        /// </summary>
        public EncoderOutput(uint[] header, uint[][] dataBlocks)
        {
            Header = header;
            DataBlocks = dataBlocks;
            // Counts words across all blocks, e.g. blocks of 2 and 3 words give 5; a null block
            // throws.
            TotalDataLength = (uint) dataBlocks.SelectMany(GetBlockWords).Count();
        }

        #endregion

        #region Properties

        public uint[] Header { get; }

        public uint[][] DataBlocks { get; }

        public uint TotalDataLength { get; }

        #endregion

        #region Private members

        private static IEnumerable<uint> GetBlockWords(uint[] block)
        {
            return block;
        }

        #endregion
    }
}
