/*
 * Sealed gain parameter built on the decibel base, publishing a FloatGainParameter that carries
 * its name and decibel range. Reads, host writes, propagation checks and dependency detection go
 * through the shared extensions instance with the value manager set via
 * ISupportsConMonValueManager. While no manager is set, reads and writes return false.
 */
using JetBrains.Annotations;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.TempestDante.IODevice.Control
{
	[ParameterType(typeof(GainParameter))]
	public sealed class GainDeviceParameter : DecibelValueDeviceParameter, ISupportsConMonValueManager
	{
		private IConMonValueManager m_ConMonValueManager;

		public GainDeviceParameter([NotNull] ParameterContext context, [NotNull] DecibelRange range, float? initialValue = null)
			: base(context, range, initialValue)
		{ }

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

        public override void BuildNetParameter()
		{
			// Range is read at build time; after Dispose it is null, so building then passes null.
			NetParameter = new FloatGainParameter(Name, this, Range);
		}
        
		protected override bool AreConsideredEqual(float first, float second)
		{
			// Uses a gain-specific comparison instead of exact float equality, so tiny float
			// differences can count as equal.
			return DecibelUtils.GainsAreConsideredEqual(first, second);
		}

		public override bool GetCurrentNativeValue(out float nativeValue)
		{
			return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue<float>(m_ConMonValueManager, out nativeValue);
		}

		protected override bool SetValueInHost(float formattedValue)
		{
			return SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost<float>(this, m_ConMonValueManager, formattedValue);
		}

		protected override bool ShouldPropagateReceivedNativeValue(float nativeValue, bool isValueFromBulkStatus)
		{
            // A value that fails conversion or the manager's acceptance is dropped before the base
            // checks run.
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
