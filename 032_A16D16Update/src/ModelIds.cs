/*
 * Holds the single model ID this update targets and exposes it as a sequence.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace A16_D16.Update
{
    internal static class ModelIds
    {
        /// <summary>
        /// Built once from three bytes when the class is first used.
        /// </summary>
        private static readonly Id64 ModelId = IdExtensions.ConvertToId(new byte[] { 0xAB, 0x17, 0x99 });

        public static IEnumerable<Id64> All
        {
            get
            {
                yield return ModelId;
            }
        }
    }
}
