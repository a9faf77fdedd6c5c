/*
 * Attribute that records a device's audio, GPI and AES channel counts plus a Dante module count,
 * along with fixed sensor, PSU and fan counts; GetValue reads any one of these from an object's
 * attribute through a selector.
 */
using System;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_16_12.Driver
{
    public class SB_16_12_SpecificationAttribute : DeviceSpecificationAttribute
    {
        private readonly ushort m_danteModuleCount;

        public SB_16_12_SpecificationAttribute(
            ushort audioInputCount = 0, ushort audioOutputCount = 0,
            ushort gpiInputCount = 0, ushort gpiOutputCount = 0,
            ushort aesInputCount = 0, ushort aesOutputCount = 0,
            ushort danteModuleCount = 0)
            : base(audioInputCount, audioOutputCount, gpiInputCount, gpiOutputCount, aesInputCount, aesOutputCount)
        {
            // These three counts ignore the constructor arguments, so every device marked with
            // this attribute reports one temperature sensor, two PSUs and one fan.
            TemperatureSensorCount = 1;
            PsuCount = 2;
            FanCount = 1;

            m_danteModuleCount = danteModuleCount;
        }

        public ushort DanteModuleCount
        {
            get
            {
                return m_danteModuleCount;
            }
        }

        public static TValue GetValue<TValue>(object obj,
            Func<SB_16_12_SpecificationAttribute, TValue> valueGetter)
        {
            // default(TValue) goes in as the default argument, which is 0 for a ushort such as
            // DanteModuleCount.
            return AttributeHelpers.GetValueFromAttribute(obj, valueGetter, default(TValue));
        }
    }
}
