/*
 * Encodes parameters for one parameter id. Each parameter becomes a uint array through
 * StreamContext.ConnectConfig, using the codec found by AttachBookmark, and the arrays go to
 * CloseProject. ChangeImage is fixed at 3. SearchVector writes a settable result code ahead of the
 * data's count and a value computed from the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation.DataCodec;
using PRIRORA.WelveZo.Implementation.Streaming;
using FormulaDictionary = PRIRORA.WelveZo.Implementation.Streaming.EncoderOutput;
using ByteStream = PRIRORA.WelveZo.Implementation.Streaming.ByteStream;
using ParameterData = PRIRORA.WelveZo.Implementation.ParameterData;

namespace PRIRORA.WelveZo.Implementation {

   internal sealed class OptionsLoader : MenuItemService {

      public const WelveZo.ResultCode pathSet = WelveZo.ResultCode.Success;

      WelveZo.ResultCode parameterResultCode;
      public WelveZo.ResultCode ParameterResultCode {
         get {
            return parameterResultCode;
         }
         set {
            parameterResultCode = value;
         }
      }

      public OptionsLoader(WelveZo.ParameterId parameterId)
         : base(parameterId) {
         // Starting at Success means SearchVector emits a success code unless a caller sets
         // another.
         ParameterResultCode = WelveZo.ResultCode.Success;
      }

      public EncoderOutput HideProcess(ILooksUpTypeCodecs typeCodecs,
         IEnumerable<ParameterData> parameters) {
         var parameterTypeCodec = AttachBookmark(typeCodecs);
         // A missing codec stops the call before any parameter is encoded.
         if (parameterTypeCodec == null) throw new NotSupportedException();
         var encodedParameters = parameters.Select(parameter =>
               StreamContext
               .ConnectConfig(parameter, parameterTypeCodec).ToArray())
            .ToArray();
         return CloseProject(encodedParameters);
      }

      protected override uint ChangeImage {
         get { return 3; }
      }

      protected override IEnumerable<uint> SearchVector(IEnumerable<uint> data) {
         yield return (uint)ParameterResultCode;
         yield return (uint) data.Count();
         yield return data.ConnectConfig();
      }
   }
}
