/*
 * Lists the device model IDs this update accepts, here one ID converted from a fixed byte array.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace A16_D16.Update
{
    static class SupportedModels
    {
        private static readonly Id64 ModelId = new byte[] { 0xAB, 0x17, 0x99 }.ConvertToId();

        public static IEnumerable<Id64> Ids
        {
            get
            {
                yield return ModelId;
            }
        }
    }
}
