/*
 * Defines a data-contract parameter that holds a bool and is shown as a string; its copy
 * constructor is what DeepClone uses to duplicate it.
 */
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Parameters
{
	[DataContract]
	public class BoolParameter : Parameter<bool>
	{
		public BoolParameter(string name, ISetsValue valueSetter) : base(name, valueSetter)
		{
			DisplayAs = DisplayAs.DisplayAsString;
		}

		protected BoolParameter(BoolParameter other) : base(other)
		{}

		public override object DeepClone()
		{
			return new BoolParameter(this);
		}
	}
}
