/*
 * Holds the single model ID that identifies A32 devices, built once from a three-byte sequence,
 * and exposes it as a sequence.
 */
using System.Collections.Generic;
using PRIRORA.DanteSerialUpdate;
using DanteFacade;

namespace A32.Update
{
    internal static class A32ModelIds
    {
        private static readonly Id64 a32ModelId
            = IdExtensions.ConvertToId(new byte[] { 0xAB, 0x17, 0x9A });

        public static IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                yield return a32ModelId;
            }
        }
    }
}
