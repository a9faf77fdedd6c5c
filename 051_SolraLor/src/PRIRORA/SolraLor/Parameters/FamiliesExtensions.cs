/*
 * AllFamilies joins Live and NetIo, and HasBitFlag holds only when every requested bit is present.
 */
namespace PRIRORA.SolraLor.Parameters
{
	public static class FamiliesExtensions
	{
		public const Families AllFamilies = Families.Live | Families.NetIo;

		public static bool HasBitFlag(this Families families, Families family)
		{
			return (families & family) == family;
		}
	}
}
