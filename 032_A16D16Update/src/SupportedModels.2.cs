/*
 * Supplies the one model identifier, built once from a fixed byte sequence, that both the device
 * handler and the node filter accept.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace A16_D16.Update
{
    static class SupportedModels
    {
        private static readonly Id64 ModelId = new byte[] { 0xab, 0x17, 0x99 }.ConvertToId();

          
        public static IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return ModelId;
            }
        }
    }
}
