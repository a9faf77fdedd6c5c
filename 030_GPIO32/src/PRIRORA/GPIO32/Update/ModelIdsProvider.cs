/*
 * Holds the single GPIO32 model id, built once from a three-byte array, and yields it as the only
 * supported model id.
 */
using System.Collections;
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace PRIRORA.GPIO32.Update
{
    public static class ModelIdsProvider
    {
        private static readonly Id64 Gpio32ModelId = new byte[] { 0xab, 0x17, 0x9c }.ConvertToId();
        
        public static IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                yield return Gpio32ModelId;
            }
        }
    }
}
