/*
 * Encodes ParameterData items using the type encoder looked up for this parameter id. Each item
 * becomes a uint array through ResourceResolver.ProcessTextFile, and the arrays are wrapped in an
 * EncoderOutput. The solution has the same two words as DriveProvider: the data length, then a
 * PathScope value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveZo.Implementation;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    /// <summary>
    ///     Encapsulates code responsible for creating the solution from ParameterDataChanged objects.
    /// </summary>
    internal sealed class LineDesigner : MenuItemInfo
    {
        public LineDesigner(ParameterId parameterId) : base(parameterId)
        {
        }

        public EncoderOutput CleanMemory(ILooksUpTypeCodecs codecs, IEnumerable<ParameterData> parameterDatas)
        {
            var typeEncoder = PrintLine(codecs);

            // Encoding cannot proceed without an encoder, so the lookup failure is surfaced as
            // NotSupportedException rather than producing empty output.
            if (typeEncoder == null)
                throw new NotSupportedException();

            var encodedParameters = parameterDatas.Select(data => ResourceResolver.ProcessTextFile(data, typeEncoder).ToArray()).ToArray();

            return EditVector(encodedParameters);
        }

        protected override uint UpdateActivator
        {
            // Matches the two words yielded by BuildSolution.
            get { return 2; }
        }

        protected override IEnumerable<uint> BuildSolution(IEnumerable<uint> data)
        {
            yield return (uint)data.Count();
            yield return PathScope.ReplaceContext(data);
        }
    }
}
