/*
 * Describes the A variant of the device. It passes its display type name to the base class,
 * reports exactly one model id built from a fixed byte array, and supplies a default device name.
 */
using System.Collections.Generic;

using DanteFacade;

using PRIRORA.TempestDante.IODevice;

namespace PRIRORA.SB_32_24.Driver
{
    public sealed class SB_32_24_A_DeviceClassification : PriroraDeviceClassification
    {
        public SB_32_24_A_DeviceClassification() : base("SB 32.24") { }

        private static readonly Id64 modelId = new Id64(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xAB, 0x17, 0x98 });

        public override IEnumerable<Id64> ModelIds
        {
            get 
            { 
                yield return modelId;
            }
        }

        public override string DefaultName => "SB3224-Mn";
    }
}
