/*
 * Represents a device parameter whose value sits in one slot of a shared bit field, picked out by
 * its index within the host. The bit field is passed to the base as its host and also kept here,
 * so reads go straight to that slot. Disposing drops the reference, after which reads report
 * failure.
 */
using System;
using System.Diagnostics.Contracts;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.Parameter
{
	public abstract class BitFieldDeviceParameter<T> : DeviceParameter<T>
    {
		private readonly ushort m_indexInHost;
		private IParameterBitField m_bitField;
        private readonly string m_name;

		protected BitFieldDeviceParameter(IParameterBitField bitField, ushort indexInHost, string name)
			: base(bitField)
		{
			BitField = bitField;
			m_indexInHost = indexInHost;
            m_name = name;
		}
		
		protected IParameterBitField BitField
		{
			get => m_bitField;
			private set => m_bitField = value;
		}

        public override string Name => m_name;
		protected ushort IndexInHost => m_indexInHost;

        public override bool GetCurrentNativeValue(out ushort nativeValue)
        {
            nativeValue = 0;
            IParameterBitField bitField = BitField;
            if (bitField == null)
                return false;

            // After disposal BitField is null, so the early return yields false with nativeValue
            // left at 0.
            return bitField.GetParameterValue(m_indexInHost, out nativeValue);
        }

        public override string ToString()
        {
            return String.Format("{0}.Parameter[{1}][\"{2}\"][{3}]", Host, m_indexInHost, Name, FormattedValue);
        }

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
					BitField = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
