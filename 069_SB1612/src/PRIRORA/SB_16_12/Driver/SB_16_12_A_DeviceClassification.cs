using System.Collections.Generic;
using DanteFacade;
using PRIRORA.TempestDante.IODevice;

namespace PRIRORA.SB_16_12.Driver
{
    /// <summary>
    /// Recognises the full variant by its single model id.
    /// </summary>
    public sealed class SB_16_12_A_DeviceClassification : PriroraDeviceClassification
    {
        #region Constructors

        public SB_16_12_A_DeviceClassification() : base("SB 16.12") { }

        #endregion

        #region Protected Overrides Of DeviceClassification

        /// <summary>
        /// Exactly one model id maps to this classification.
        /// </summary>
        public override IEnumerable<Id64> ModelIds { get { yield return ModelId; } }
        public override string DefaultName { get { return "SB1612-Mn"; } }

        #endregion

        #region Privates/Internals

        /// <summary>
        /// The model id the updater also gives this variant (0xAB 0x17 0x97).
        /// </summary>
        private static readonly Id64 ModelId = new Id64(new byte[] { 0, 0, 0, 0, 0, 0xAB, 0x17, 0x97 });

        #endregion
    }
}
