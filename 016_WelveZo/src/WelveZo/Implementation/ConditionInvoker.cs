/*
 * Encodes parameters for one ParameterId. CleanMemory gets a codec from the inherited PrintLine
 * and throws NotSupportedException when there is none. It turns each parameter into a word array
 * through ResourceResolver.ReplaceContext and passes the arrays to EditVector. BuildSolution puts
 * the result code and the word count in front of the words.
 */
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelveZo.Implementation
{
    internal sealed class ConditionInvoker : MenuItemInfo
    {
        private ResultCode resultCode;
        public ResultCode ParameterResultCode { get { return resultCode; } set { resultCode = value; } }

        public ConditionInvoker(ParameterId parameterId) : base(parameterId)
        {
            // Starts at Ok until a caller assigns another code.
            ParameterResultCode = ResultCode.Ok;
        }

        public const ResultCode nodeDisposed = ResultCode.Ok;

        public EncoderOutput CleanMemory(ILooksUpTypeCodecs codecs, IEnumerable<ParameterData> parameters)
        {
            var typeCoder = PrintLine(codecs);
            if (typeCoder == null) throw new NotSupportedException();

            uint[][] words = parameters.Select(parameter => ResourceResolver.ReplaceContext(parameter, typeCoder).ToArray()).ToArray();

            return EditVector(words);
        }

        protected override uint UpdateActivator {
            get {
                return 3;
            }
        }

        protected override IEnumerable<uint> BuildSolution(IEnumerable<uint> words)
        {
            yield return (uint)ParameterResultCode;
            yield return (uint)words.Count();

            yield return PathScope.ReplaceContext(words);
        }
    }
}
