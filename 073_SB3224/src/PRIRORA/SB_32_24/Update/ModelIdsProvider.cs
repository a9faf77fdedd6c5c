/*
 * Exposes the single model id this driver supports, built once from a fixed three-byte array and
 * yielded as a one-item sequence.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace PRIRORA.SB_32_24.Update
{
    public static class ModelIdsProvider
    {
        private static readonly Id64 ModelId = new byte[] {0xAB, 0x17, 0x98}.ConvertToId();

        public static IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                yield return ModelId;
            }
        }
    }
}
