/*
 * Holds the single built-in model id that the node filter and the device handler both use to
 * recognise supported hardware.
 */
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;
using Id64 = DanteFacade.Id64;

namespace A32.Update
{
    internal static class SupportedModels
    {
        #region Built-in Support

        /// <summary>
        /// Built once, when the class is first used.
        /// </summary>
        private static readonly Id64 modelId = IdExtensions.ConvertToId(new byte[] { 0xAB, 0x17, 0x9A});
        public static System.Collections.Generic.IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return modelId;
            }
        }

        #endregion
    }
}
