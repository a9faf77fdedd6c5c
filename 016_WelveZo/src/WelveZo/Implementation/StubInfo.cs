/*
 * Parses a reply in the constructor. It reads the result code, a value passed to OrderMemory, a
 * word count and the data words from the stream. It then decodes parameter entries with the codec
 * returned by ClearLine. When messageLength is zero, ParameterDatas becomes a single entry with
 * null data. If ViewDomain rejects the count, or ParameterStatesAreDecodable is false,
 * ParameterDatas is left unassigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation.Streaming;
using System.Runtime.CompilerServices;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;

namespace WelveZo.Implementation
{
    internal sealed class StubInfo : ClientEventArgs
    {
        private static readonly ParameterData[] nullParameterData = new ParameterData[] { new ParameterData(null) };

        public StubInfo(PRIRORA.WelveZo.Version version, ByteStream stream, ILooksUpTypeCodecs codecs, bool omitResult) : base(version, stream)
        {
            // True only for a non-empty message when the caller asked to omit the result. In that
            // case the result code defaults to Ok and no word count is read.
            bool resultOmitted = InsertPage == false && omitResult == true;
            nextOutput = resultOmitted ? ResultCode.Ok : (ResultCode)CommandService.ProcessTextFile(stream);
            OrderMemory(CommandService.ProcessTextFile(stream));

            uint wordCount = resultOmitted ? 0u : CommandService.ProcessTextFile(stream);
            uint[] words = CommandService.BatchBuildPackage(InsertPage ? new ByteStream(stream) : stream, ExtractedDataSize);

            if (!resultOmitted && !ViewDomain(wordCount, words))
            {
                return;
            }
            if (!ParameterStatesAreDecodable)
            {
                return;
            }
            ParameterDatas = InsertPage ? nullParameterData : DecodeParameters(words.AsEnumerable().GetEnumerator(), codecs).ToArray();

        }

        public bool InsertPage => messageLength == 0;

        public readonly ResultCode nextOutput;

        private IEnumerable<ParameterData> DecodeParameters(IEnumerator<uint> words, ILooksUpTypeCodecs codecs)
        {
            var codec = ClearLine(codecs);
            if (codec == null) yield break;

            var position = 0u;
            // Each entry is made of optional dereferencer words, then the codec's value words,
            // then one result-code word. position counts the words consumed so far.
            while (position < ExtractedDataSize)
            {
                var dereferencer = DereferencingScheme.TryDecodeDereferencer(words, ref position);
                // One word is held back for the trailing result code. For example, with
                // ExtractedDataSize 5 and position 1, maxWords is 5 - 1 - 1 = 3.
                var maxWords = ExtractedDataSize - position - 1;
                position += codec.Decode(words, maxWords, out object value);
                if (!words.MoveNext()) throw new InvalidOperationException();
                position++;
                var resultCode = (ResultCode)words.Current;
                yield return RebuildNetwork(dereferencer, value, resultCode);
            }
        }
    }
}
