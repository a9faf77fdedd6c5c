/*
 * Holds the two model ids the stage box update code supports, each converted once from a
 * three-byte array, and yields them in a fixed order.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace PRIRORA.DanteStageBox.Update
{
    public static class ModelIdsProvider
    {
        static readonly Id64 firstModelId = IdExtensions.ConvertToId(new byte[] { 0x0B, 0x17, 0x8B });
        static readonly Id64 secondModelId = IdExtensions.ConvertToId(new byte[] { 0x0B, 0x17, 0x8C });

        public static IEnumerable<Id64> SupportedModelIds
        {
            get { yield return firstModelId; yield return secondModelId; }
        }
    }
}
