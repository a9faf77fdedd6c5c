/*
 * Holds the single model id for the mezzanine card, built once from a byte array and exposed as a
 * one-item sequence.
 */
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using System.Collections.Generic;

namespace DanteMezzCard.Update
{
    
    internal static class MezzCardModels
    {
        private static readonly Id64 MezzCardModelId = new byte[]
        {
           0x6,0x2D,0x3,0x41
        }.ConvertToId();
        public static IEnumerable<Id64> Ids
        {
            get { yield return MezzCardModelId; }
            
        }
    }

}
