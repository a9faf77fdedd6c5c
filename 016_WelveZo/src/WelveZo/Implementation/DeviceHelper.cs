/*
 * Encodes an Owner as its id words, eight name words and one level word, and decodes the same
 * sequence back into an Owner.
 */
namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using PRIRORA.WelveZo.Ownership;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    [TypeAttribute(typeof(Owner))]
    internal sealed class DeviceHelper : TypeCodec
    {
        private const ushort BitLength = 11;

        public DeviceHelper()
        {
        }

        private static readonly TraceSource TraceSource =
            new SeverityTraceSource("WelveZo.Implementation.Streaming.Ownership.OwnerTypeCodec");

        public override IEnumerable<uint> Encode(object obj)
        {
            // A null or a non-Owner argument both fail the cast and lead to the exception below.
            var input = obj as Owner;

            if (input == null)
            {
                throw new InvalidOperationException();
            }

            // The words go out in the order id, name, level, and Decode reads them back in that
            // order.
            return Enumerables.Flatten(
                SelectionSet.ProcessContext(input.Id),
                TextFileTable.ProcessContext(input.Name),
                ImageDictionary.ProcessContext(input.Level)).ToArray();
        }

        /// <summary>
        /// Always reports BitLength (11) words consumed, even when the name is invalid and output
        /// is null.
        /// </summary>
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            if (maxWords < BitLength)
            {
                throw new InvalidOperationException("Insufficient words to decode a " + typeof(Owner));
            }

            byte[] nameBytes;
            OwnerId id = SelectionSet.FreeAssembly(words);
            OwnerName name = TextFileTable.ReplaceMemory(words, out nameBytes);
            // Level is the last word. With one word for level and eight for the name, the id
            // accounts for the other two of the eleven.
            uint level = ImageDictionary.ReplaceMemory(words);

            if (name == null)
            {
                output = null;
                // The bytes are logged only up to the first zero, so any trailing padding is left
                // out.
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to decode valid owner name from {0}.", nameBytes.TakeWhile(b => b != 0).AsString(false, false, " "));
            }
            else
            {
                output = new Owner(id, name, level);
            }

            return BitLength;
        }
    }
}
