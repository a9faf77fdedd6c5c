/*
 * Defines a parameter over a struct type argument that is shown as an enum; its public copy
 * constructor accepts any Parameter<TEnum>, and DeepClone uses it.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Parameters
{
	public class EnumParameter<TEnum> : Parameter<TEnum>
		where TEnum : struct
	{
		public EnumParameter(string name, ISetsValue valueSetter) : base(name, valueSetter)
		{
			// Enum values are shown as an enum.
			DisplayAs = DisplayAs.DisplayAsEnum;
		}

		public EnumParameter(Parameter<TEnum> other) : base(other)
		{}

		public override object DeepClone()
		{
			return new EnumParameter<TEnum>(this);
		}
	}
}
