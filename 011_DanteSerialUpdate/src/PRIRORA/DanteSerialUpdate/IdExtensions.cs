using System.Linq;

using DanteFacade;

using PRIRORA.UtilsLib;

namespace PRIRORA.DanteSerialUpdate
{
	/// <summary>
	///     General purpose extensions methods on Id64 and byte[].
	/// </summary>
	public static class IdExtensions
	{
		/// <summary>
		///     Convert a byte[] at most 8 bytes long into an Id64 by padding the left with zeros.
		/// </summary>
		/// <param name="bytes">An array of 8 or less bytes.</param>
		/// <returns>The corresponding Id64.</returns>
		/// <example>
		///     [1,2] is converted to [0,0,0,0,0,0,1,2].
		///     [1,2,3,4,5,6,7,8] is converted to [1,2,3,4,5,6,7,8].
		///     [] is converted to [0,0,0,0,0,0,0,0].
		/// </example>
		public static Id64 ConvertToId(this byte[] bytes)
		{
			PriroraAssert.Assert(bytes != null, "bytes != null");
			PriroraAssert.Assert(bytes.Length <= 8, "bytes.Length <= 8");
			
			// Left-pads to exactly 8 bytes, for example 3 input bytes get 5 leading zeros.
			var paddingLength = 8 - bytes.Length;
			PriroraAssert.Assert(paddingLength >= 0, "paddingLength >= 0");

			var data = Enumerable.Repeat((byte) 0, paddingLength).Concat(bytes).ToArray();
			return new Id64(data);
		}
	}
}
