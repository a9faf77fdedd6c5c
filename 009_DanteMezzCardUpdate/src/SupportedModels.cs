using System.Collections.Generic;

using DanteFacade;

using PRIRORA.DanteSerialUpdate;

namespace DanteMezzCard.Update
{
	/// <summary>
	/// Defines the device models this update supports.
	/// </summary>
	internal static class SupportedModels
	{
		/// <summary>
		/// Built once from a fixed byte array; the node filter and the device handler both compare
		/// device model IDs against this one value.
		/// </summary>
		private static readonly Id64 mezzCardModelId = IdExtensions.ConvertToId(new byte[] { 6, 45, 3, 65 });

		/// <summary>
		/// Gets the model IDs of the supported devices.
		/// </summary>
		public static IEnumerable<Id64> ModelIds
		{
			get
			{
				yield return mezzCardModelId;
			}
		}
	}
}
