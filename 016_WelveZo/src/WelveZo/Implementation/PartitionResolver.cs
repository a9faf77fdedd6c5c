/*
 * Encodes an Owner as eleven words and decodes it back: two words for the id via SymbolHelper,
 * eight for the name via QueueQueue and one for the level via ControlDesigner, in that order.
 * Decoding rejects a word budget below that total and reads all eleven words. If the name bytes do
 * not form a valid name, it logs a warning and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Diagnostics;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Ownership;
using static PRIRORA.UtilsLib.BinaryReaderHelpers;
using PRIRORA.Severity;

using static PRIRORA.UtilsLib.Enumerables;
using static PRIRORA.UtilsLib.EnumerableExtensions;


namespace WelveZo.Implementation
{

    /// <summary>
    /// This class implements the encoder / decoder of Ownership objects.
    /// </summary>
    [Type(typeof(Owner))]
    internal sealed class PartitionResolver : TypeCodec
    {
        private static readonly TraceSource traceSource = new SeverityTraceSource(
            "WelveZo.Implementation.Streaming.Ownership.OwnerTypeCodec");

        //
        // Methods
        //

        public override IEnumerable<uint> Encode(object obj)
        {
            if (!(obj is Owner owner))
                throw new InvalidOperationException();

            return
                Flatten(
                    SymbolHelper.SplitClient(owner.Id),
                    QueueQueue.SplitClient(owner.Name),
                    ControlDesigner.SplitClient(owner.Level)
                    ).ToArray();
        }

		private const ushort wordLength = 
			SymbolHelper.WordLength + QueueQueue.WordLength + ControlDesigner.WordLength;

		public override object Decode(BinaryReader reader, uint maxWords)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(reader != null);

			// maxWords must cover all 11 words; a budget of 10 throws before anything is read.
			if(maxWords < wordLength)
			{
				throw new InvalidOperationException(
					$"Insufficient words to decode a {typeof(Owner)?.ToString()}");
			}

			var id = SymbolHelper.SearchResource(reader);
			var name = QueueQueue.UncheckGroup(reader, out var data);
			// The level is read before the name is checked, so an invalid name still consumes all
			// eleven words.
			var level = ControlDesigner.UncheckGroup(reader);

			if(name == null)
			{
				// Logs the raw name bytes up to the first zero byte.
				traceSource.TraceEvent(TraceEventType.Warning, 0,
					"Failed to decode valid owner name from {0}.",
					data.TakeWhile(b => b != 0).AsString(false, false, " "));

				return null;
			}

			return new Owner(id, name, level);
		}
	}
}
