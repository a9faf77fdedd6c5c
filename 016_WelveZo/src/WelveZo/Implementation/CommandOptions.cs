/*
 * Collects the body fragments of one multi-part message: the constructor sizes one slot per
 * expected part, AddBody fills a slot only when the index is in range and the slot is still empty,
 * and IsComplete becomes true once no slot is null, after which DomainDictionary decodes Bodies in
 * slot order.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal class CommandOptions
    {
        private readonly uint multiPartId;
        private readonly IEnumerable<byte>[] bodies;

        internal CommandOptions(uint multiPartId, uint multiPartTotal)
        {
            this.multiPartId = multiPartId;
            bodies = new IEnumerable<byte>[multiPartTotal];
        }

        internal uint MultiPartId
        {
            get { return multiPartId; }
        }

        internal IEnumerable<byte>[] Bodies
        {
            get { return bodies; }
        }

        internal bool IsComplete
        {
            // ReSharper disable once SimplifyLinqExpression
            get { return !Bodies.Any(b => b == null); }
        }

        internal void AddBody(uint multiPartIndex, IEnumerable<byte> body)
        {
            // Out-of-range indexes and repeated parts are dropped without error, so the first copy
            // of a part wins; with a total of 3, AddBody(3, ...) does nothing.
            if (multiPartIndex < (uint)Bodies.Length && Bodies[multiPartIndex] == null)
            {
                Bodies[multiPartIndex] = body;
            }
        }
    }
}
