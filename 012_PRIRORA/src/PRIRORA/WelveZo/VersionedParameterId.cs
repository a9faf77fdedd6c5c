/*
 * Pairs a parameter id with a version that defaults to 1. QuoteCondition writes the pair as two
 * words, id first, and ProcessDevice reads it back in that same order.
 */
using System.Collections.Generic;
using WelveZo;

namespace PRIRORA.WelveZo
{
	public class VersionedParameterId
	{
		public readonly ParameterId ParameterId;
        public readonly uint ParameterVersion;

        public VersionedParameterId(ParameterId parameterId, uint parameterVersion = 1u)
		{
			this.ParameterId = parameterId;
            this.ParameterVersion = parameterVersion;
		}

		internal IEnumerable<uint> QuoteCondition()
		{
			yield return (uint)this.ParameterId;
			yield return this.ParameterVersion;
            yield break;
        }

		internal static VersionedParameterId ProcessDevice(IEnumerator<byte> bytes)
			=> new VersionedParameterId((ParameterId)(int)bytes.FormatMenuItem(),
                bytes.FormatMenuItem());

		public override string ToString()
			=> string.Format("Parameter {0} [v{1}]", this.ParameterId, this.ParameterVersion);
    }
}
