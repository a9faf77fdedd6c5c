/*
 * Integer parameter that can be limited to a fixed set of allowed values, where a null set accepts
 * any int. The set check runs in both conversions and before any host write, so a value outside
 * the set fails at each of those points. Reads and writes go through the shared extensions
 * instance with the value manager set via ISupportsConMonValueManager, and return false while none
 * is set.
 */
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Control
{
	public sealed class IntDeviceParameter : DeviceParameter<int, int>, ISupportsConMonValueManager
	{
		private readonly int[] m_Range;
		private IConMonValueManager m_ConMonValueManager;

		/// <summary>
		/// The array is kept as passed, not copied, and a null defaultValue leaves the formatted
		/// value uninitialised.
		/// </summary>
		public IntDeviceParameter([NotNull] ParameterContext context, [CanBeNull] int[] integerSet, int? defaultValue = null)
			: base(context.Host)
		{
			m_Range = integerSet;
			Name = context.Name;
			if (defaultValue != null)
			{
				InitialiseFormattedValue(defaultValue.Value);	
			}
			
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

        public override void BuildNetParameter()
		{
			NetParameter = new IntParameter(Name, this);
		}

		private bool CheckRange(int value)
		{
			// Linear search: with set {0, 3, 6}, 3 passes and 4 fails; a null set passes
			// everything.
			return m_Range == null || m_Range.Contains(value);
		}

		protected override bool SetValue(string paramValue)
		{
			int value;
			// "abc" returns false without a request; "4" is parsed and then goes to RequestSet.
			return int.TryParse(paramValue, out value) && RequestSet(value);
		}

		public override string AcceptedValues
		{
			// "integer" is reported when no set restricts the values.
			get { return m_Range == null ? "integer" : m_Range.AsString(false, true, " "); }
		}

		protected override bool AreConsideredEqual(int first, int second)
		{
			return first == second;
		}

		public override bool ConvertFormattedValueToNativeValue(int formattedValue, out int nativeValue)
		{
			nativeValue = formattedValue;
            // nativeValue is assigned even when the check fails, so callers must test the return
            // value.
            return CheckRange(formattedValue);
        }

		public override bool ConvertNativeValueToFormattedValue(int nativeValue, out int formattedValue)
		{
			formattedValue = nativeValue;
            return CheckRange(formattedValue);
        }

		public override bool GetCurrentNativeValue(out int nativeValue)
		{
			return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue<int>(m_ConMonValueManager, out nativeValue);
		}

		protected override bool SetValueInHost(int formattedValue)
		{
            // Rejecting here keeps values outside the set from ever reaching the value manager.
            if (!CheckRange(formattedValue))
            {
                return false;
            }

			return SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost<int>(this, m_ConMonValueManager, formattedValue);
		}

		protected override bool ShouldPropagateReceivedNativeValue(int nativeValue, bool isValueFromBulkStatus)
		{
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
				// True only when the manager's received-state dependency thread id matches the
				// thread of the last request.
				return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(m_ConMonValueManager);
			}
		}
	}
}
