/*
 * Declares a device's fixed audio, GPI and AES input and output counts as constructor arguments,
 * plus settable counts for temperature sensors, power supplies and fans and two protocol flags.
 * Each input/output pair has a derived Any flag that is true when either count is non-zero.
 * GetValue reads one of these values from an object's attribute through a selector.
 */
using System;

using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Construction {
    // ReSharper disable once CheckNamespace
    public class DeviceSpecificationAttribute : Attribute {
        private readonly ushort m_audioInputCount;
        private readonly ushort m_audioOutputCount;
        private readonly ushort m_gpiInputCount;
        private readonly ushort m_gpiOutputCount;
        private readonly ushort m_aesInputCount;
        private readonly ushort m_aesOutputCount;

        /// <summary>
        /// Every count defaults to 0, so callers name only the kinds a device has; for example,
        /// audioInputCount: 8 alone makes AnyAudioIO true while AnyGpiIO and AnyAesIO stay false.
        /// </summary>
        public DeviceSpecificationAttribute( ushort audioInputCount = 0, ushort audioOutputCount = 0, ushort gpiInputCount = 0, ushort gpiOutputCount = 0, ushort aesInputCount = 0, ushort aesOutputCount = 0 ) {
            m_audioInputCount = audioInputCount;
            m_audioOutputCount = audioOutputCount;
            m_gpiInputCount = gpiInputCount;
            m_gpiOutputCount = gpiOutputCount;
            m_aesInputCount = aesInputCount;
            m_aesOutputCount = aesOutputCount;
        }

        public bool ImplementsPriroraConMonProtocol { get; set; }
        public bool ImplementsRedNetConMonProtocol { get; set; }

        public ushort AudioInputCount {
            get {
                return m_audioInputCount;
            }
        }

        public ushort AudioOutputCount {
            get {
                return m_audioOutputCount;
            }
        }

        public bool AnyAudioIO {
            get {
                return AudioInputCount != 0 || AudioOutputCount != 0;
            }
        }

        public ushort GpiInputCount {
            get {
                return m_gpiInputCount;
            }
        }

        public ushort GpiOutputCount {
            get {
                return m_gpiOutputCount;
            }
        }

        public bool AnyGpiIO {
            get {
                return GpiInputCount != 0 || GpiOutputCount != 0;
            }
        }

        public ushort AesInputCount {
            get {
                return m_aesInputCount;
            }
        }

        public ushort AesOutputCount {
            get {
                return m_aesOutputCount;
            }
        }

        public bool AnyAesIO {
            get {
                return AesInputCount != 0 || AesOutputCount != 0;
            }
        }

        /// <summary>
        /// Unlike the I/O counts, these are set as named attribute properties and stay 0 when
        /// omitted.
        /// </summary>
        public ushort TemperatureSensorCount { get; set; }
        public ushort PsuCount { get; set; }
        public ushort FanCount { get; set; }

        /// <summary>
        /// Hands the object, the selector and default(TValue) to
        /// AttributeHelpers.GetValueFromAttribute; for a ushort or bool selector that default is 0
        /// or false.
        /// </summary>
        public static TValue GetValue<TValue>( object obj, Func<DeviceSpecificationAttribute, TValue> valueGetter ) {
            return AttributeHelpers.GetValueFromAttribute( obj, valueGetter, default(TValue) );
        }
    }
}
