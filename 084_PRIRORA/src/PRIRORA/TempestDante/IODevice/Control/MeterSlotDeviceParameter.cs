using JetBrains.Annotations;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
	/// <summary>
	/// Introduced to support accepting meter slot indices greater than 256 for metering and nothing more
	/// Even though this class accepts indices > 256, it will never emit indices > 256 - which may cause trouble
	/// with other expected behaviour of DeviceParameter types.
	/// </summary>
	public sealed class MeterSlotDeviceParameter : DeviceParameter<int, int>
	{
		public MeterSlotDeviceParameter(ParameterContext context)
			: base(context.Host)
		{
			Name = context.Name;
		}

		public override void BuildNetParameter()
		{
			NetParameter = new MeterSlotParameter(Name, this);
		}

		protected override bool AreConsideredEqual(int first, int second)
		{
			return first == second;
		}

		public override bool ConvertFormattedValueToNativeValue(int formattedValue, out int nativeValue)
		{
			nativeValue = formattedValue;
			return true;
		}

		public override bool ConvertNativeValueToFormattedValue(int nativeValue, out int formattedValue)
		{
			formattedValue = nativeValue;
			return true;
		}

		/// <summary>
		/// Only boxed int values are accepted. Strings are refused here and by SetValue.
		/// </summary>
		public override bool RequestSetValue(object value)
		{
			return value is int && RequestSet((int)value);
		}

		/// <summary>
		/// Received values are never processed, so this parameter never takes a value from the
		/// device.
		/// </summary>
		public override bool ProcessNativeValue(object nativeValue)
		{
			return false;
		}

		public override bool GetCurrentNativeValue(out int nativeValue)
		{
			nativeValue = 0;
			return false;
		}

		protected override bool SetValue(string paramValue)
		{
			return false;
		}

		public override string AcceptedValues
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Reports success without sending anything to a host.
		/// </summary>
		protected override bool SetValueInHost(int formattedValue)
		{
			return true;
		}

		public override bool CheckDataIntegrity()
		{
			return true;
		}
	}
}
