using System;
using System.Collections.Generic;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Implementation.DataCodec;
using System.Linq;

using FormulaDictionary = PRIRORA.WelveZo.Implementation.Streaming.EncoderOutput;
using ByteStream = PRIRORA.WelveZo.Implementation.Streaming.ByteStream;
using ParameterData = PRIRORA.WelveZo.Implementation.ParameterData;


namespace PRIRORA.WelveZo.Implementation {

   /// <summary>
   /// Any command message sent to the Emulator always received
   /// a (vendor specific) response.
   /// 
   /// As our Command message is OpenSessionMessage we MUST expect
   /// an OpenSessionResult message, which totals a total requirement
   /// for 8or more bytes in the response data.
   /// 
   /// 1. Data Length (N)
   /// 2. MessageID (1) (OpenSessionResult)
   /// 3. SessionID (4)
   /// N. ResultCode (2) (if we have enough data)
   /// 
   /// While the response message is 'From Emulator' and 'For Host', it can be
   /// empty (possibly also null).
   /// In this case the SessionResult will be 1 byte for the MessageId only,
   /// plus the two bytes for the ResultCode. However, ResultCode is happening
   /// to be NotAttached.
   /// 
   /// Therefore, many (binary) response messages of a command send to the
   /// Emulator respond with a ResultCode, if the response message is empty.
   /// 
   /// In this case the first (uint) of ResultCode will be dropped from the
   /// stream of bytes (actually uints we send to the Emulator. We do this
   /// in the construction phase but post-processing the response data.
   /// 
   /// Here, we find that a .NET stream converts sequences of 4 bytes 
   /// received from a message into single unsigned integers.
   /// 
   /// Given that the ray client might have sent any number of bytes,
   /// we distinguish three cases:
   /// 
   /// (1) We have 8 bytes to connect to:
   ///    [uint, 1, uint, uint]
   ///    In this case SingleResultCode(Success) is appended, because 
   ///    StreamDecoder has removed SessionResult.ResultCode from stream.
   /// (2) We have 11+ bytes to connect to:
   ///    [uint, 1, uint, uint, ...... , SingleResultCode]
   /// (3) We have 9+ bytes to connect to:
   ///    [uint, 1, uint, ... , SingleResultCode]
   ///    
   ///    In case (3), only the first uint is removed from the stream, because
   ///    the second uint was full, and the one uint is removed elsewhere.
   /// 
   /// Note, however, that we can not distinguish the two possibilities
   /// of an empty session open message and a session open message
   /// returning (and adding) a bone fide success message. So what happens
   /// if ray post-processing returns (and adds) a bone fide ok ?
   /// 
   /// Case (3) probably doesn't occur anyway, because any bytes above the
   /// first 8 appear to concatenate into a uint (which adds '0' to it!)
   /// </summary>
   internal sealed class StubAttribute : Emulator {

      /// <summary>
      /// Shared single entry that stands for the one empty parameter when UnregisterCondition
      /// holds; callers must not modify it.
      /// </summary>
      private static readonly ParameterData[] nullParameterData = { new ParameterData(null) };

      public readonly WelveZo.ResultCode optionsList;

      public bool UnregisterCondition {
         get { return this.caption == 0; }
      }

      public StubAttribute(WelveZo.Version version, ByteStream stream,
         ILooksUpTypeCodecs typeCodecs, bool resultCodeRemoved)
         : base(version, stream) {

         // The result code is treated as already removed only when the flag is set and
         // UnregisterCondition does not hold; otherwise it is read from the stream.
         var noResultCode = !UnregisterCondition & resultCodeRemoved;
         // When noResultCode holds nothing is read, and the code takes the value 0.
         this.optionsList = (WelveZo.ResultCode) (noResultCode ? 0u : VectorDesigner.JoinPlugin(stream));
         // This uint is read in every case and its return value is ignored, so the stream position
         // advances even when the check fails.
         ShowAssistant(VectorDesigner.JoinPlugin(stream));
         // The header is skipped together with the result code, and 0 takes its place.
         var header = noResultCode ? 0u : VectorDesigner.JoinPlugin(stream);
         // When UnregisterCondition holds the window is read from a new ByteStream built on the
         // stream instead of the stream itself.
         var data = VectorDesigner.AddWindow(
            UnregisterCondition ? new ByteStream(stream) : stream, ExtractedDataSize);
         // RemoveTemplate is only run when a header was actually read.
         if (!noResultCode && !RemoveTemplate(header, data)) return;
         if (!ParameterStatesAreDecodable) return;
         this.ParameterDatas = UnregisterCondition ? nullParameterData
            : DecodeParameters(data.AsEnumerable().GetEnumerator(), typeCodecs)
            .ToArray();
      }

      private IEnumerable<ParameterData>
      DecodeParameters(IEnumerator<uint> data,
         ILooksUpTypeCodecs typeCodecs) {
         var typeCodec = this.ExtractDockingPane(typeCodecs);
         if (typeCodec == null) yield break;
         uint position = 0u;
         while (position < base.ExtractedDataSize) {
            var dereferencer = base.DereferencingScheme
               .TryDecodeDereferencer(data, ref position);
            object value;
            // One uint is held back from the codec because each value is followed by its own
            // result code.
            var remaining = ExtractedDataSize - position - 1;
            position += typeCodec.Decode(data, remaining, out value);
            // A value with no trailing result code means the data is truncated, which is an error
            // instead of a silent end.
            if (!data.MoveNext()) throw new InvalidOperationException();
            var resultCode = (WelveZo.ResultCode) data.Current;
            // Counting the result code keeps position in step with the enumerator; a value of 3
            // uints plus its code advances position by 4.
            ++position; // we read an additional uint to strip off the Session Message result code
            yield return ReducePath(dereferencer, value, resultCode);
         }
      }
   }
}
