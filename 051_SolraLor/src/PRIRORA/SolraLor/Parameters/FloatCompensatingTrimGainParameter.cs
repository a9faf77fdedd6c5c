/*
 * A FloatGainParameter that also carries a DefaultNullOffset, which is fixed at construction (zero
 * when omitted) and can only be set inside the class; DeepClone copies it through the private copy
 * constructor.
 */
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Parameters
{
	[DataContract]
	public sealed class FloatCompensatingTrimGainParameter : FloatGainParameter
	{
		public FloatCompensatingTrimGainParameter(
			string name,
			ISetsValue valueSetter,
			IDecibelRange gainRange,
			float defaultNullOffset = default(float))
			: base(name,
			       valueSetter,
			       gainRange)
		{
			DefaultNullOffset = defaultNullOffset;
		}

		private FloatCompensatingTrimGainParameter(FloatCompensatingTrimGainParameter other)
			: base(other)
		{
			// The base copy constructor cannot reach this field, so it is copied here; without
			// this line every clone would carry zero.
			DefaultNullOffset = other.DefaultNullOffset;
		}

		public float DefaultNullOffset
		{
			get { return defaultNullOffset; }
			private set { defaultNullOffset = value; }
		}

		public override object DeepClone()
		{
			return new FloatCompensatingTrimGainParameter(this);
		}

		private float defaultNullOffset;
	}
}
