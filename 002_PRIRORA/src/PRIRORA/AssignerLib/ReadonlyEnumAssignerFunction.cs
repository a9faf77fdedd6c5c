/*
 * Enum assigner function that only displays: it passes no valid-entries list, and after
 * construction it marks input invalid and ignores any input.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyEnumAssignerFunction<TEnum> : EnumAssignerFunction<TEnum> where TEnum : struct
	{
		public ReadonlyEnumAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, TEnum initialValue) : 
			base (name, regularity, regular, index, initialValue)
		{
			SetInputValidity(InputValidity.InputInvalid, true);
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}
	}
}
