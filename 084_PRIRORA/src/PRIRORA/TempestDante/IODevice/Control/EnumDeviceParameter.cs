/*
 * Generic enum parameter that sends value reads, host writes, propagation checks and dependency
 * detection through the shared SlavedToIxsaRioComponentExtensions instance. Each of these uses the
 * value manager set through the explicit ISupportsConMonValueManager property. Until a manager is
 * assigned, GetCurrentNativeValue, SetValueInHost and IsFormattedValueSetViaDependency all return
 * false.
 */
using JetBrains.Annotations;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.TempestDante.IODevice.Control
{
	public abstract class EnumDeviceParameter<TEnum> : global::PRIRORA.IODevice.Parameter.EnumDeviceParameter<TEnum>, ISupportsConMonValueManager
		where TEnum : struct
	{
		private IConMonValueManager m_ConMonValueManager;

		protected EnumDeviceParameter(ParameterContext context)
			: base(context.Host)
		{
			Name = context.Name;
		}

		IConMonValueManager ISupportsConMonValueManager.ConMonValueManager
		{
			get
			{
				return m_ConMonValueManager;
			}
			set
			{
				m_ConMonValueManager = value;
			}
		}

		public override bool GetCurrentNativeValue(out TEnum nativeValue)
		{
			return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue<TEnum>(m_ConMonValueManager, out nativeValue);
		}

		protected override bool SetValueInHost(TEnum formattedValue)
		{
			return SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost<TEnum>(this, m_ConMonValueManager, formattedValue);
		}

		protected override bool ShouldPropagateReceivedNativeValue(TEnum nativeValue, bool isValueFromBulkStatus)
		{
			// The value-manager check runs first, and the base class is consulted only when it
			// passes.
			if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
			{
				return false;
			}

			return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
		}

		protected override bool IsFormattedValueSetViaDependency
		{
			get
			{
				return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(m_ConMonValueManager);
			}
		}
	}
}
