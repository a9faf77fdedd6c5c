using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// <para>
	/// Evaluates a Mathematical Expression P against a value V, returning the resulting conversion!
	/// </para>
	/// <h3>Prerequisite</h3>
	/// <para>
	/// The ConverterParameter string may only have 2 parts as mathematical expressions only support 1 operation
	/// Failure to use this will default the convertion value subsequent returned.
	/// </para>
	/// Acceptable format
	/// <code>
	/// un-acceptable <p>2+5</p>
	/// un-acceptable <p>3-1*7</p>
	/// ok <p>/7</p>
	/// ok <p>+1</p>
	/// ok <p>*2</p>
	/// ok <p>-3.14</p>
	/// </code>
	/// Values of V, however are acceptable in any instance
	/// </summary>
	public sealed class MathsConverter : IValueConverter
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MathsConverter), SourceLevels.Warning);

		public MathsConverter()
		{
		}

		public static MathsConverter Instance
		{
			get
			{
				// Makes a new instance on each access instead of sharing a singleton.
				return new MathsConverter();
			}
		}

		public object Convert(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			// Starts at 0, so a null or one-character parameter, or a failed conversion, gives 0
			// instead of UnsetValue.
			double? result = 0;
            var param = parameter as string;
            if (param != null && param.Length > 1)
            {
                double p;
                var operation = param[0];
                // The parse uses the invariant culture, so the parameter always uses a dot
                // as its decimal separator.
                if (!double.TryParse(param.Substring(1, param.Length - 1), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out p))
                    return DependencyProperty.UnsetValue;

                try
                {
                    var val = System.Convert.ToDouble(value);
                    // Evaluate Parameter.
                    switch (operation)
                    {
                        case '+':
                            // Addition and subtraction return the absolute value; multiplication
                            // and division keep the sign.
                            result = System.Math.Abs(val + p);
                            break;

                        case '-':
                            result = System.Math.Abs(val - p);
                            break;

                        case '*':
                            result = val * p;
                            break;

                        case '/':
                            // Dividing by zero gives infinity or NaN rather than throwing.
                            result = val / p;
                            break;

                        default:
                            return DependencyProperty.UnsetValue;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from converting the value end up here, and the result stays 0.
                    s_trace.TraceEvent(TraceEventType.Warning, 0, e.Message + " due to invalid parameter");
                }
            }
            return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
    }
}
