/*
 * Abstract float parameter whose values are decibels bounded by a DecibelRange, with native and
 * formatted values identical. With no initial value given, the formatted value is set from the
 * range's current lower limit and set again on each RangeChanged, until InitialiseFormattedValue
 * returns false and the handler detaches itself. LimitValue reads the range limits on every call,
 * so range changes take effect without caching.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.TempestDante.IODevice.Control
{
	public abstract class DecibelValueDeviceParameter : DeviceParameter<float, float>
	{
		private string m_Name;
		private DecibelRange m_Range;

		protected DecibelValueDeviceParameter([NotNull] ParameterContext context, [NotNull] DecibelRange range, float? initialValue = null) :
			base(context.Host)
		{
			Name = context.Name;			// Make a real effort here, per the comment in the Name property, not to depend on hosted parameter construction order
			Range = range;

			// An explicit initial value means RangeChanged is never subscribed, so the value will
			// not follow later lower-limit changes.
			if (initialValue != null)
			{
				InitialiseFormattedValue(initialValue.Value);
			}
			else
			{
				if (Range != null)
				{
					Range.RangeChanged += RangeChanged;
				}
				// Run once now so the current lower limit is used even if the range never raises
				// RangeChanged.
				SetFormattedValueToLatestRangeLowerLimitDecibels();
			}
		}

		/// <summary>
		/// The decibel ranged blocks assigned to this parameter
		/// </summary>
		[NotNull]
		public DecibelRange Range
		{
			get
			{
				return m_Range;
			}
			
			private set
			{
				m_Range = value;
			}
		}

		[NotNull]
		public sealed override string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		[PublicAPI]
		public void BlockSetRequestsWhileRangeChanges(bool block = true)
		{
			Trace.TraceEvent(TraceEventType.Information, 0, "{0} BlockSetRequestsWhileRangeChanges: {1}", this, block);
			RequestsBlocked = block;
		}

		protected override bool SetValue(string paramValue)
		{
			float result;

			// Unparseable text returns false without calling RequestSet; float.TryParse uses the
			// current culture, so "-12.5" gives -12.5 where the decimal separator is a dot.
			return float.TryParse(paramValue, out result) && RequestSet(result);
		}

		protected override float LimitValue(float value)
		{
			return RangeLimitHelper.RangeLimit(value, (float)Range.LowerLimitDecibels, (float)Range.UpperLimitDecibels);
		}

		public override string AcceptedValues
		{
			// Range is null after Dispose, which is when "None" is reported.
			get { return Range == null ? "None" : Range.ToString(); }
		}

		public override bool ConvertFormattedValueToNativeValue(float formattedValue, out float nativeValue)
		{
			nativeValue = formattedValue;
			return true;
		}

		public override bool ConvertNativeValueToFormattedValue(float nativeValue, out float formattedValue)
		{
			formattedValue = nativeValue;
			return true;
		}

		private void SetFormattedValueToLatestRangeLowerLimitDecibels()
		{
			DecibelRange range = Range;

			if (range == null)
			{
				return;
			}

			// A false result ends the subscription, so later range changes no longer reach this
			// parameter.
			if (!InitialiseFormattedValue((float)range.LowerLimitDecibels))
			{
				range.RangeChanged -= RangeChanged;
			}
		}

		private void RangeChanged([NotUsed] object sender, [NotUsed] EventArgs e)
		{
			SetFormattedValueToLatestRangeLowerLimitDecibels();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					Range = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
