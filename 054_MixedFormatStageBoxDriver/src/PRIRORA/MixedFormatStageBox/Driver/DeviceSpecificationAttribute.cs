/*
 * Describes a device's hardware make-up when placed on its driver type. The six audio, GPI and AES
 * channel counts go to the base attribute. This class adds which audio inputs have mics, whether
 * line-only inputs have gain and whether GPOs have ownership, plus the temperature sensor, PSU and
 * fan counts. All values are fixed at construction and read back through read-only properties or
 * the static GetValue helper.
 */
using System;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    /// <summary>
    /// DanteDeviceSpecification attribute instance.
    /// Required to attribute the driver type.
    /// </summary>
    public class DeviceSpecificationAttribute : PRIRORA.TempestDante.IODevice.Construction.DeviceSpecificationAttribute
    {
        private readonly ushort[] m_audioInputsWithMic;
        private readonly bool m_lineOnlyInputsHaveGain;
        private readonly bool m_gposHaveOwnership;

        /// <summary>
        /// Every argument is optional, so a declaration names only what a device has. Counts
        /// default to zero and audioInputsWithMic to null. gposHaveOwnership defaults to true, so
        /// GposHaveOwnership reads true unless a declaration sets it false.
        /// </summary>
        public DeviceSpecificationAttribute(
            ushort audioInputCount = 0,
            ushort audioOutputCount = 0,
            ushort[] audioInputsWithMic = null,
            bool lineOnlyInputsHaveGain = false,
            ushort gpiInputCount = 0,
            ushort gpiOutputCount = 0,
            bool gposHaveOwnership = true,
            ushort aesInputCount = 0,
            ushort aesOutputCount = 0,
            ushort temperatureSensorCount = 0,
            ushort psuCount = 0,
            ushort fanCount = 0)
            : base(audioInputCount, audioOutputCount, gpiInputCount, gpiOutputCount, aesInputCount, aesOutputCount)
        {
            TemperatureSensorCount = temperatureSensorCount;
            PsuCount = psuCount;
            FanCount = fanCount;

            m_lineOnlyInputsHaveGain = lineOnlyInputsHaveGain;
            // The array reference is stored as given, not copied, and AudioInputsWithMic returns
            // that same array.
            m_audioInputsWithMic = audioInputsWithMic;
            m_gposHaveOwnership = gposHaveOwnership;
        }

        /// <summary>
        /// Audio inputs with mics.
        /// </summary>
        public ushort[] AudioInputsWithMic
        {
            get { return m_audioInputsWithMic; }
        }

        /// <summary>
        /// flags if Line only inputs have gain
        /// </summary>
        public bool LineOnlyInputsHaveGain
        {
            get { return m_lineOnlyInputsHaveGain; }
        }

        /// <summary>
        /// indicates if Gpos have ownership
        /// </summary>
        public bool GposHaveOwnership
        {
            get { return m_gposHaveOwnership; }
        }

        /// <summary>
        /// Get Custom Device Specification attribute from object.
        /// </summary>
        public static TValue GetValue<TValue>(object obj, Func<DeviceSpecificationAttribute, TValue> valueGetter)
        {
            // Reads one value through valueGetter from the DeviceSpecificationAttribute on obj.
            // The lookup itself is left to AttributeHelpers, with default(TValue) supplied as the
            // default value.
            return AttributeHelpers.GetValueFromAttribute(obj, valueGetter, default(TValue));
        }
    }
}
