/*
 * Collects the parts of one multi-part message, keyed by header, until one part is held for each
 * index below the first part's count. It then joins their streams in index order and decodes them
 * into an Instruction. A lock on the parts dictionary guards every read and change, and Dispose
 * clears it.
 */
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Operations;
using PRIRORA.WelveZo.Streaming;
using PRIRORA.UtilsLib.Composition;
using System.Collections.Generic;
using System.Linq;

namespace WelveZo
{
    internal class MultiPartSession : EphemeralObject
    {
        private readonly Dictionary<MapiHeader, ByteStream> parts = new Dictionary<MapiHeader, ByteStream>();

        private readonly ProjectContext context;

        public MultiPartSession(ProjectContext context)
        {
            this.context = context;
        }

        public ProjectContext Context
        {
            get { return context; }
        }

        public bool IsComplete
        {
            get
            {
                // The count comes from the first stored header, and AddPart keeps all counts
                // equal. With a count of 3, completion needs three distinct indexes.
                lock (parts)
                    return parts.Count > 0 && (uint)parts.Keys.First().PartCount == parts.Count;
            }
        }

        public ByteStream CombinedStream
        {
            get
            {
                lock (parts)
                {
                    // IsComplete takes the same lock again; C# locks are reentrant, so this does
                    // not deadlock.
                    if (!IsComplete)
                        return null;

                    return new ByteStream(
                        parts
                            .OrderBy(GetPartIndex)
                            .Select(GetStream)
                    );
                }
            }
        }

        public bool AddPart(MapiHeader header, ByteStream stream)
        {
            lock (parts)
            {
                if (header.PartIndex >= header.PartCount)
                    return false;

                // Refusing a part whose count disagrees keeps every stored header's count the
                // same, which IsComplete relies on.
                if (parts.Count > 0 && parts.Keys.First().PartCount != header.PartCount)
                    return false;

                // Refusing duplicate indexes keeps parts.Count equal to the number of distinct
                // indexes received.
                if (parts.Keys.Any(_ => _.PartIndex == header.PartIndex))
                    return false;

                parts[header] = stream;
                return true;
            }
        }

        public Instruction BuildInstruction(Operation operation)
        {
            // Null means not all parts are present yet.
            ByteStream stream = CombinedStream;
            if (stream == null)
                return null;

            Arguments args = operation.ProcessMessage(stream);
            if (args == null)
                return null;

            return new Instruction(context.ToggleToolbox, args);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    lock (parts)
                        parts.Clear();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private static uint GetPartIndex(KeyValuePair<MapiHeader, ByteStream> part)
        {
            return part.Key.PartIndex;
        }

        private static ByteStream GetStream(KeyValuePair<MapiHeader, ByteStream> part)
        {
            return part.Value;
        }
    }
}
