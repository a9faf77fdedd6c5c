/*
 * Holds the single model id the updater accepts. It is built once from fixed bytes and shared by
 * the device handler and the node filter.
 */
using System.Collections;
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace D64.Update
{
    internal static class SupportedModels
    {
        private static readonly Id64 ModelId = IdExtensions.ConvertToId(new byte[] { 0xAB, 0x17, 0x9B });

        public static IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return ModelId;
            }
        }
    }
}
