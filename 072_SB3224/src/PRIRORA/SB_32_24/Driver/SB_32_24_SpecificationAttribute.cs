/*
 * Declares the capacity attribute for SB_32_24 device classes. It adds Dante module and channel
 * switch counts to the base input and output counts, and it fixes the sensor, PSU and fan counts.
 */
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.Driver
{
    public class SB_32_24_SpecificationAttribute : DeviceSpecificationAttribute
    {
        private readonly ushort m_danteModuleCount;
        private readonly ushort m_channelSwitchCount;

        public SB_32_24_SpecificationAttribute(
            ushort audioInputCount = 0, ushort audioOutputCount = 0,
            ushort gpiInputCount = 0, ushort gpiOutputCount = 0,
            ushort aesInputCount = 0, ushort aesOutputCount = 0,
            ushort danteModuleCount = 0, ushort channelSwitchCount = 0)
            : base(audioInputCount, audioOutputCount, gpiInputCount, gpiOutputCount, aesInputCount, aesOutputCount)
        {
            // These three counts are set whatever the arguments are: one temperature sensor, two
            // PSUs and two fans.
            TemperatureSensorCount = 1;
            PsuCount = 2;
            FanCount = 2;
            m_danteModuleCount = danteModuleCount;
            m_channelSwitchCount = channelSwitchCount;
        }

        public ushort DanteModuleCount => m_danteModuleCount;
        public ushort ChannelSwitchCount => m_channelSwitchCount;

        /// <summary>
        /// Passes default(TValue) as the third argument, which is 0 for the ushort counts.
        /// </summary>
        public static TValue GetValue<TValue>(object obj,
            System.Func<SB_32_24_SpecificationAttribute, TValue> valueGetter) =>
            AttributeHelpers.GetValueFromAttribute(obj, valueGetter, default(TValue));
    }
}
