/*
 * Holds the model IDs this driver supports, currently one ID built from a fixed byte array.
 */
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using System.Collections.Generic;

namespace A32.Update
{
    internal static class SupportedModels
    {
        /// <summary>
        /// Converted once, when the type is initialized, and reused for every enumeration.
        /// </summary>
        private static readonly Id64 modelId = IdExtensions.ConvertToId(new byte[]
        {
            171,
            23,
            154
        });

        public static IEnumerable<Id64> ModelIds
        {
            get
            {
                // Yields exactly one ID on each enumeration.
                yield return SupportedModels.modelId;
                yield break;
            }
        }
    }
}
