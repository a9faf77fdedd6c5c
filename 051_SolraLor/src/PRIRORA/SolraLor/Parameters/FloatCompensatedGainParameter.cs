/*
 * Adds no state to FloatGainParameter: it passes the name, value setter and decibel range to the
 * base, and DeepClone copies it through the private copy constructor.
 */
using System.Runtime.Serialization;

namespace PRIRORA.SolraLor.Parameters
{
	[DataContract]
	public sealed class FloatCompensatedGainParameter : FloatGainParameter
	{
		public FloatCompensatedGainParameter(
			string name,
			ISetsValue valueSetter,
			IDecibelRange gainRange)
			: base(name,
			       valueSetter,
			       gainRange)
		{}

		private FloatCompensatedGainParameter(FloatCompensatedGainParameter other)
			: base(other)
		{}

		public override object DeepClone()
		{
			return new FloatCompensatedGainParameter(this);
		}
	}
}
