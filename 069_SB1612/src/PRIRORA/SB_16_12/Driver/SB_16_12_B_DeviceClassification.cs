/*
 * Describes the SB 16.12 B device class to the framework. It passes the class name to the base,
 * reports one model id, and supplies the default name given to devices of this class.
 */
using System.Collections.Generic;
using SB_16_12.Driver;
using DanteFacade;
using PRIRORA.TempestDante.IODevice;

namespace PRIRORA.SB_16_12.Driver
{
    public sealed class SB_16_12_B_DeviceClassification : PriroraDeviceClassification
    {
        #region Constructors

        public SB_16_12_B_DeviceClassification() : base("SB 16.12 B") { }

        #endregion

        #region Protected Overrides Of DeviceClassification

        /// <summary>
        /// The iterator yields exactly one id, so this classification matches a single model.
        /// </summary>
        public override IEnumerable<Id64> ModelIds { get { yield return ModelId; } }
        public override string DefaultName { get { return "SB1612-Comp"; } }

        #endregion

        #region Privates/Internals

        private static readonly Id64 ModelId = new Id64(new byte[] { 0, 0, 0, 0, 0, 187, 23, 151 });

        #endregion
    }
}
