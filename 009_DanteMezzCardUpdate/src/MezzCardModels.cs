/*
 * Holds the single model id that identifies the mezzanine card, built from a four-byte array and
 * exposed as an enumerable.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace DanteMezzCard.Update
{
    internal static class MezzCardModels
    {
        public static IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return MezzCardModels.mezzCardModelId;
                yield break;
            }
        }

        /// <summary>
        /// Static readonly, so the byte-to-id conversion runs once per process.
        /// </summary>
        private static readonly Id64 mezzCardModelId = IdExtensions.ConvertToId(new byte[]
        {
            6,
            45,
            3,
            65
        });
    }
}
