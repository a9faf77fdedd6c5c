using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	///   Converts multiple source values, using reverse polish notation, into a single output number.
	/// </summary>
	public sealed class ReversePolishMultiConverter : IMultiValueConverter
	{
		#region Public Properties

		/// <summary>
		///   Retrieves an instance of this converter to use in the UI.
		/// </summary>
		public static ReversePolishMultiConverter Instance => new ReversePolishMultiConverter();

		#endregion Public Properties

		#region Private Static Fields

		/// <summary>
		/// The trace is shared by every instance, so its output from all bindings using this
		/// converter is mixed together.
		/// </summary>
		private static readonly SeverityTraceSource _trace = new SeverityTraceSource("ReversePolishMultiConverter");

		#endregion Private Static Fields

		#region IValueMultiConverter Member

		/// <summary>
		///   Converts multiple source values, using reverse polish notation, into a single output number.
		/// </summary>
		/// <param name="values">
		///   A collection of input values.
		/// </param>
		/// <param name="targetType">
		///   Type of the target.
		/// </param>
		/// <param name="parameter">
		///   a string containing instructions using the reverse polish notation, wherein binding data values are
		///   referenced like so: [0]
		/// </param>
		/// <param name="culture">
		///   Culture to convert to.
		/// </param>
		/// <returns>
		///   The output double value after performing the requested conversion.
		/// </returns>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// There's no point going on if any of the input values is unset
			foreach (var v in values)
			{
				// One unset or null input voids the whole formula, since any term could depend on
				// it.
				if ((v == null) || (v == DependencyProperty.UnsetValue))
				{
					return DependencyProperty.UnsetValue;
				}
			}

			if (parameter is string formula && formula.Length > 0)
			{
				// Tokens are split on any whitespace, so "[0] [1] +" yields three commands, and
				// runs of spaces give no empty tokens.
				var commands = formula.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				// Operands are kept as strings and re-parsed at each operator, which lets bound
				// values of any type enter through ToString.
				var stack = new Stack<string>();
				try
				{
					foreach (var command in commands)
					{
						// Dispatch is on the first character only, so "+x" acts as "+" and "-5" is
						// read as subtraction, not as a negative literal.
						switch (command[0])
						{
							case '+':
								// The right operand is popped first: "[0] 2 -" with [0]=10 gives
								// 10 - 2 = 8. Too few operands makes Pop throw, which the catch
								// turns into UnsetValue.
								double d1 = double.Parse(stack.Pop());
								double d0 = double.Parse(stack.Pop());
								stack.Push((d0 + d1).ToString());
								break;
							case '-':
								d1 = double.Parse(stack.Pop());
								d0 = double.Parse(stack.Pop());
								stack.Push((d0 - d1).ToString());
								break;
							case '*':
								d1 = double.Parse(stack.Pop());
								d0 = double.Parse(stack.Pop());
								stack.Push((d0 * d1).ToString());
								break;
							// Division by zero does not throw for doubles; it gives infinity or
							// NaN, which the final parse can still read.
							case '/':
								d1 = double.Parse(stack.Pop());
								d0 = double.Parse(stack.Pop());
								stack.Push((d0 / d1).ToString());
								break;
							case '[':
								// The token must look like "[n]": the brackets are cut off and n
								// is parsed as an index, so "[2]" reads values[2]. A bad or
								// out-of-range index throws into the catch.
								int valueIndex = int.Parse(command.Substring(1, command.Length - 2));
								stack.Push(values[valueIndex]?.ToString());
								break;
							case '1':
							case '2':
							case '3':
							case '4':
							case '5':
							case '6':
							case '7':
							case '8':
							case '9':
							case '0':
								// Literals go on the stack unchanged and are later parsed with the
								// current thread culture, the same culture the results are
								// written with.
								stack.Push(command);
								break;
							default:
								_trace.TraceEvent(
									TraceEventType.Error, 0,
									"Unrecognised item detected in the RPN formula within parameter: {0}", command);
								return DependencyProperty.UnsetValue;
						}

						_trace.TraceEvent(TraceEventType.Information, 0,
							"The top of the stack now contains: {0}",
							stack.Count > 0 ? stack.Peek() : "nothing!");
					}

					_trace.TraceEvent(TraceEventType.Information, 0,
						"Successfully returning value: {0}",
						stack.Count > 0 ? stack.Peek() : "nothing!");
					// Only the top of the stack is returned; any values left below it are ignored.
					// An empty stack throws into the catch.
					return double.Parse(stack.Pop());
				}
				catch (Exception e1)
				{
					_trace.TraceEvent(
						TraceEventType.Error, 0,
						"An exception was thrown, when thrown the top of the stack was {0}"
						+ "   The exception: {1}",
						stack.Count > 0 ? stack.Peek() : "nothing!", e1);
				}
			}
			else
			{
				_trace.TraceEvent(TraceEventType.Error, 0,
					"The RPN formula that's supposed to be within parameter is empty");
			}

			// Reached after a logged exception or an empty formula; both give UnsetValue.
			return DependencyProperty.UnsetValue;
		}

		/// <summary>
		///   Cannot convert back.
		///   THIS METHOD IS NOT SUPPORTED.
		/// </summary>
		/// <param name="value">
		///   Standard value converter argument.
		/// </param>
		/// <param name="targetTypes">
		///   Standard value converter argument.
		/// </param>
		/// <param name="parameter">
		///   Standard value converter argument.
		/// </param>
		/// <param name="culture">
		///   Standard value converter argument.
		/// </param>
		/// <returns>
		///   Nothing.
		/// </returns>
		/// <exception cref="NotSupportedException">
		/// THIS METHOD IS NOT SUPPORTED.
		/// </exception>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException("Cannot convert back");
		}

		#endregion IValueMultiConverter Member
	}
}
