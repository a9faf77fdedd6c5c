/*
 * Describes the A16.D16 device type: its classification key, one model id and a default name;
 * DriverComposer passes an instance into DeviceDriver.Factory.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice;

namespace PRIRORA.A16_D16.Driver
{
    public sealed class DeviceClassification : PriroraDeviceClassification
    {
        /// <summary>
        /// Same "A16.D16" key that DeviceDriver's DeviceClassification attribute carries.
        /// </summary>
        public DeviceClassification() : base("A16.D16") { }

        private static readonly Id64 modelId = new Id64(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xAB, 0x17, 0x99 });

        public override IEnumerable<Id64> ModelIds 
        { 
            get 
            {
                // The iterator yields exactly one id.
                yield return modelId;
            }
        }
        
        public override string DefaultName 
        { 
            get 
            { 
                return "PRIRORA-NetIO-SBa16d16"; 
            } 
        }
    }
}
