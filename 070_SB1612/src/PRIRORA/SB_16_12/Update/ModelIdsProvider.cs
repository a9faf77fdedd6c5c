/*
 * Holds the one supported model id, converted once from fixed bytes. It exposes that id as a
 * sequence, which the node filter and the device handler both read.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;

namespace PRIRORA.SB_16_12.Update
{
    public static class ModelIdsProvider
    {
        private static readonly Id64 modelId = new byte[] { 0xab, 0x17, 0x97 }.ConvertToId();

        static public IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                // Enumerating the sequence always yields this same single cached id.
                yield return modelId;
            }
        }
    }
}
