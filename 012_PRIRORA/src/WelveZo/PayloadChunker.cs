/*
 * Packs byte blocks into payloads of at most MaxPayloadBytes without splitting a block, opening a
 * new payload whenever the next block would overflow the current one. Until the first split, only
 * currentPayload exists, and enumeration yields it alone, possibly empty.
 */
using DanteFacade.ConMon;
using PRIRORA.UtilsLib.Composition;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelveZo
{
    internal class PayloadChunker : EphemeralObject, IEnumerable<IEnumerable<byte>>
    {
        private List<List<byte>> payloads;
        private List<byte> currentPayload = new List<byte>();

        public static readonly uint MaxPayloadBytes = MessagePayload.MaxSizeBytes - 5u;

        public ushort PayloadCount
        {
            // With payloads still null there is exactly one payload, so the count is 1 even before
            // any block is added.
            get { return (ushort)(payloads != null ? payloads.Count : 1); }
        }

        private void StartNewPayload()
        {
            if (payloads == null)
            {
                // The first payload joins the list only at the first split, so bytes written
                // earlier are kept.
                payloads = new List<List<byte>>
                {
                    currentPayload
                };
            }

            currentPayload = new List<byte>();
            payloads.Add(currentPayload);
        }

        public void AddBlock(ICollection<byte> block)
        {
            var length = block.Count;
            if (length > MaxPayloadBytes)
            {
                throw new System.ArgumentException("Block is too large to be written to a single payload.");
            }

            // If the limit were 100 with 70 bytes used, a 40-byte block would open a new payload,
            // while an empty block never does.
            if (currentPayload.Count + length > MaxPayloadBytes)
            {
                StartNewPayload();
            }

            currentPayload.AddRange(block);
        }

        public IEnumerator<IEnumerable<byte>> GetEnumerator()
        {
            if (payloads == null) return Enumerable.Repeat<IEnumerable<byte>>(currentPayload, 1).GetEnumerator();
            return ((IEnumerable<IEnumerable<byte>>)payloads).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                currentPayload = null;
                payloads = null;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
