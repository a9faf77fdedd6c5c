/*
 * Builds an encoder output for a list of parameters. It looks up one codec for its parameter id,
 * encodes each parameter into its own uint array through StreamContext.JoinPlugin, and passes the
 * arrays to CloseProject. It also overrides ChangeImage, fixed at 2, and SearchVector.
 */
using System;
using System.Collections.Generic;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Implementation.DataCodec;
using System.Linq;

using PRIRORA.WelveZo.Implementation.Utils;

using FormulaDictionary = PRIRORA.WelveZo.Implementation.Streaming.EncoderOutput;
using ByteStream = PRIRORA.WelveZo.Implementation.Streaming.ByteStream;
using ParameterData = PRIRORA.WelveZo.Implementation.ParameterData;

namespace PRIRORA.WelveZo.Implementation {
   internal sealed class IconQueue : MenuItemService {

      public IconQueue(WelveZo.ParameterId parameterId)
         : base(parameterId) {
      }

      public EncoderOutput HideProcess(ILooksUpTypeCodecs typeCodecs,
         IEnumerable<ParameterData> parameters) {
         var parameterTypeCodec = AttachBookmark(typeCodecs);
         // Without a codec, no parameter can be encoded, so the call fails before any is touched.
         if (parameterTypeCodec == null) throw new NotSupportedException();
         var encodedParameters = parameters.Select(parameter =>
               StreamContext
               .JoinPlugin(parameter, parameterTypeCodec).ToArray())
            .ToArray();
         return CloseProject(encodedParameters);
      }

      protected override uint ChangeImage {
         get { return 2; }
      }

      protected override IEnumerable<uint> SearchVector(IEnumerable<uint> data) {
         // The data is enumerated twice: three uints yield 3, then the ConnectConfig result.
         yield return (uint)data.Count();
         yield return data.ConnectConfig();
      }
   }
}
