/*
 * Converts in both directions between a bool and a value of a struct type TEnum.
 */
namespace PRIRORA.SolraLor.GenericControl
{
	public interface IConvertsBoolToEnum<TEnum>
		where TEnum : struct
	{
		bool ToBool(TEnum value);
		TEnum ToEnum(bool status);
	}
}
