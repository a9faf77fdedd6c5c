/*
 * Encodes an Owner as a fixed block of words in a set order: the id through CommandTable, then the
 * name through DomainTable, then the level through MenuToken. Decode reads the same helpers in the
 * same order from one shared enumerator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [TypeAttribute(typeof(Owner))]
    internal sealed class CommandSet : TypeCodec
    {
        private static readonly TraceSource Trace = new SeverityTraceSource("WelveZo.Implementation.Streaming.Ownership.OwnerTypeCodec");

        /// <summary>
        /// The block is 2 + 8 + 1 = 11 words; changing any helper's WORDS changes this size.
        /// </summary>
        private const ushort WORDS = 
            CommandTable.WORDS +
            DomainTable.WORDS +
            MenuToken.WORDS;

        public override IEnumerable<uint> Encode(object obj)
        {
            var idNameLevel = obj as Owner;
            if (idNameLevel == null)
            {
                throw new InvalidOperationException();
            }
            // ToArray makes the helpers run when Encode is called, not later when the caller
            // enumerates the result.
            return Enumerables.Flatten(
                CommandTable.JoinPlugin(idNameLevel.Id),
                DomainTable.JoinPlugin(idNameLevel.Name),
                MenuToken.JoinPlugin(idNameLevel.Level)
                ).ToArray();
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // The size check comes before any read, so a block that is too short throws without
            // consuming words.
            if (maxWords < WORDS)
            {
                throw new InvalidOperationException("Insufficient words to decode a " + typeof(Owner));
            }
            byte[] nameBytes;
            var ownerId = CommandTable.PrintEditor(words);
            var name = DomainTable.AddWindow(words, out nameBytes);
            var level = MenuToken.AddWindow(words);
            // An invalid name gives null output, but Decode still returns the full 11, so the
            // caller stays aligned on the next block.
            if (name == null)
            {
                output = null;
                // Only the bytes before the first zero are logged.
                Trace.TraceEvent(TraceEventType.Warning, 0, "Failed to decode valid owner name from {0}.", nameBytes.TakeWhile(b => b != 0).AsString(false, false, " "));
            }
            else
            {
                output = new Owner(ownerId, name, level);
            }
            return WORDS;
        }
    }
}
