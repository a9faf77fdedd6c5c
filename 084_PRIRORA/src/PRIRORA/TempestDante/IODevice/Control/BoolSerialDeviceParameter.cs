using System;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
	/// <summary>
	/// Parameter that sets a value on a Dante device.
	/// </summary>
	[ParameterType(typeof(BoolParameter))]
	public sealed class BoolSerialDeviceParameter : SerialDeviceParameter<bool>
	{
		/// <summary>
		/// String that corresponds to <see cref="FormattedValue"/>being set to <code>true</code>.
		/// </summary>
		private readonly string trueString;

		/// <summary>
		/// String that corresponds to <see cref="FormattedValue"/>being set to <code>false</code>.
		/// </summary>
		private readonly string falseString;

		/// <summary>
		/// Initializes a new instance of the <see cref="BoolSerialDeviceParameter"/> class.
		/// </summary>
		/// <param name="context">Context used in the construction of the parameter.</param>
		/// <param name="parameterName">Name of the parameter to be communicated with the device.</param>
		/// <param name="trueValue">
		/// Value associated with <code>true</code>. If null, the default value of "TRUE" will be used.
		/// </param>
		/// <param name="falseValue">
		/// Value associated with <code>false</code>. If null, the default value of "FALSE" will be used.
		/// </param>
		public BoolSerialDeviceParameter(
			PRIRORA.IODevice.Control.ParameterContext context, string parameterName, string trueValue, string falseValue)
			: base(context.Host, parameterName)
		{
			Name = context.Name;
			// Both strings are stored in upper case so that parsing can compare
			// case-insensitively. A null falls back to "TRUE" or "FALSE".
			trueString = trueValue == null ? "TRUE" : trueValue.ToUpper();
			falseString = falseValue == null ? "FALSE" : falseValue.ToUpper();
		}

		/// <summary>
		/// Builds a NetParameter for this object and stores it internally.
		/// </summary>
		public override void BuildNetParameter()
		{
			NetParameter = new BoolParameter(Name, this);
		}

		/// <summary>
		/// Try to set a value on the device using the given parameter value.
		/// </summary>
		/// <param name="paramValue">Parameter value.</param>
		/// <returns>True if setting was successful; otherwise, false.</returns>
		protected override bool SetValue(string paramValue)
		{
			bool newValue;
			// RequestSet runs only when conversion succeeds. Conversion fails for text matching
			// neither string, so such input never reaches RequestSet.
			return ConvertNativeValueToFormattedValue(paramValue, out newValue)
				&& RequestSet(newValue);
		}

		/// <summary>
		/// Gets a description of the values this parameter accepts.
		/// </summary>
		public override String AcceptedValues
		{
			get { return '"' + trueString + '"' + ", " + '"' + falseString + '"'; }
		}

		/// <summary>
		/// Determines whether the two formatted values are considered equal.
		/// </summary>
		/// <param name="first">The first formatted value.</param>
		/// <param name="second">The second formatted value.</param>
		/// <returns>true if the values are considered equal; otherwise, false.</returns>
		protected override bool AreConsideredEqual(bool first, bool second)
		{
			return first == second;
		}

		/// <summary>
		/// Converts a formatted value to a native value.
		/// </summary>
		/// <param name="formattedValue">The formatted value.</param>
		/// <param name="nativeValue">The native value; otherwise, null if conversion failed.</param>
		/// <returns>true if conversion was successful; otherwise, false.</returns>
		public sealed override bool ConvertFormattedValueToNativeValue(bool formattedValue, out String nativeValue)
		{
			nativeValue = formattedValue ? trueString : falseString;
			return true;
		}

		/// <summary>
		/// Converts a native value to a formatted value.
		/// </summary>
		/// <param name="nativeValue">The native value.</param>
		/// <param name="formattedValue">The formatted value; otherwise, null if conversion failed.</param>
		/// <returns>true if conversion was successful; otherwise, false.</returns>
		public sealed override bool ConvertNativeValueToFormattedValue(String nativeValue, out bool formattedValue)
		{
			// The true string maps to true and the false string maps to false; any other text
			// fails conversion. For example, "on" fails when the strings are "TRUE" and "FALSE". A null
			// native value throws.
			formattedValue = nativeValue.ToUpper().Equals(trueString);
			return formattedValue || nativeValue.ToUpper().Equals(falseString);
		}
	}
}
