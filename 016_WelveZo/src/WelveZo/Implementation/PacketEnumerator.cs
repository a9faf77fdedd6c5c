using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Splits blocks of words into byte packets that each start with the encoder's header.
    /// </summary>
    internal sealed class PacketEnumerator : DisposableObject
    {
        private const int BytesPerWord = 4;
        private IHeaderEncoder encoder;
        private uint[][] blocks;
        private readonly int blockCount;
        private int nextBlock;

        public PacketEnumerator(IHeaderEncoder encoder, uint[][] blocks)
        {
            this.encoder = encoder;
            this.blocks = blocks;
            blockCount = this.blocks.Length;
        }

        public bool HasMore
        {
            get { return nextBlock != blockCount; }
        }

        /// <summary>
        /// Returns one packet per call, taking whole blocks in order from where the previous call
        /// stopped; throws once every block has been taken.
        /// </summary>
        public byte[] NextPacket(uint maxBytes)
        {
            if (!HasMore)
            {
                throw new InvalidOperationException("Enumerator has reached the end");
            }

            // The header takes HeaderWordCount words, so a limit of 40 bytes with a 6-word header leaves
            // 16 bytes for blocks.
            uint size = encoder.HeaderWordCount * BytesPerWord;

            // Null when even the header alone does not fit strictly below the limit.
            if (size >= maxBytes)
            {
                return null;
            }

            var selected = new List<uint[]>();

            while (HasMore)
            {
                uint[] block = blocks[nextBlock];

                int blockBytes = block.Length * BytesPerWord;
                uint newSize = (uint)(size + blockBytes);

                // The limit is inclusive: a packet may fill maxBytes exactly but never exceed it. A
                // block is never split, so it waits for the next call.
                if (newSize > maxBytes)
                {
                    break;
                }

                size = newSize;
                selected.Add(block);
                nextBlock++;
            }

            // Null when the first remaining block cannot fit; the position is left unchanged, so a
            // caller retrying with the same limit gets null again.
            if (selected.Count == 0)
            {
                return null;
            }

            uint[] words = selected.SelectMany(block => block).ToArray();

            // The header is built from the packet's own words and placed ahead of them before the
            // words are turned into bytes.
            return ByteEnumeratorExtensions.ToBigEndianBytes(encoder.EncodeHeader(words).Concat(words)).ToArray();
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    encoder = null;
                    blocks = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
