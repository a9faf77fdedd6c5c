/*
 * Describes the SB 32.24 B hardware model for classification: the base receives the label "SB
 * 32.24 B", ModelIds yields one fixed 64-bit model id, and DefaultName supplies "SB3224-Comp".
 */
#region Using Directives

using System.Collections.Generic;
using DanteFacade;
using PRIRORA.TempestDante.IODevice;

#endregion

namespace PRIRORA.SB_32_24.Driver
{
    public sealed class SB_32_24_B_DeviceClassification : PriroraDeviceClassification
    {
        #region Fields

        private static readonly Id64 Id =
            new Id64(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xBB, 0x17, 0x98 });

        #endregion

        public SB_32_24_B_DeviceClassification()
            : base("SB 32.24 B")
        {
        }

        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return Id;
            }
        }

        public override string DefaultName => "SB3224-Comp";
    }
}
