/*
 * Reads a response from a byte stream and, when it passes its checks, decodes its parameters. The
 * constructor reads a leading uint, a header and a data block sized by ExtractedDataSize, in that
 * order. Any failed check returns early, and then this constructor sets no ParameterDatas.
 * Decoding walks the block with one codec and marks every parameter Success.
 */
using System;
using System.Collections.Generic;
using PRIRORA.WelveZo.Implementation.DataCodec;
using PRIRORA.WelveZo.Implementation.Streaming;
using System.Linq;
using FormulaDictionary = PRIRORA.WelveZo.Implementation.Streaming.EncoderOutput;
using ByteStream = PRIRORA.WelveZo.Implementation.Streaming.ByteStream;
using ParameterData = PRIRORA.WelveZo.Implementation.ParameterData;

namespace PRIRORA.WelveZo.Implementation {

   internal class ToolboxManager : Emulator {

      public ToolboxManager(WelveZo.Version version,
         ByteStream stream,
         ILooksUpTypeCodecs typeCodecs) : base(version, stream) {

         if (!ShowAssistant(VectorDesigner.JoinPlugin(stream))) return;
         var header = VectorDesigner.JoinPlugin(stream);
         var data = VectorDesigner.AddWindow(stream, ExtractedDataSize);
         // Decoding proceeds only when RemoveTemplate accepts the header with this data.
         if (!RemoveTemplate(header, data)) return;
         if (!ParameterStatesAreDecodable) return;
         var dataEnumerator = data.AsEnumerable().GetEnumerator();
         // ToArray runs the lazy decoder to completion, so decoding errors surface in the
         // constructor.
         ParameterDatas = DecodeParameters(dataEnumerator, typeCodecs)
            .ToArray();
      }

      private IEnumerable<ParameterData> DecodeParameters(IEnumerator<uint> data,
         ILooksUpTypeCodecs typeCodecs) {
         var typeCodec = this.ExtractDockingPane(typeCodecs);
         if (typeCodec == null) yield break;
         uint position = 0u;
         while (position < base.ExtractedDataSize) {
            var dereferencer = base.DereferencingScheme.TryDecodeDereferencer(data, ref position);
            object value;
            // Remaining is measured after any dereferencer uints: with size 10 and position 3, the
            // codec gets 7. Decode's returned count advances position until it reaches the size.
            var remaining = ExtractedDataSize - position;
            position += typeCodec.Decode(data, remaining, out value);
            yield return ReducePath(dereferencer, value, WelveZo.ResultCode.Success);
         }
      }
   }
}
