/*
 * Provides an abstract TypeCodec whose encoding yields an empty sequence for any input, so
 * subclasses inherit a codec that writes nothing.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo.Implementation.Streaming;
using FormulaDictionary = PRIRORA.WelveZo.Implementation.Streaming.EncoderOutput;
using ByteStream = PRIRORA.WelveZo.Implementation.Streaming.ByteStream;
using ParameterData = PRIRORA.WelveZo.Implementation.ParameterData;

namespace PRIRORA.WelveZo.Implementation.DataCodec {
   abstract class ProjectContext : TypeCodec {

      protected ProjectContext()
         : base() {
      }

      public override IEnumerable<uint> Encode(object obj) {
         // The iterator ends at once, so callers get zero uints whatever obj is, null included.
         yield break;
      }
   }
}
