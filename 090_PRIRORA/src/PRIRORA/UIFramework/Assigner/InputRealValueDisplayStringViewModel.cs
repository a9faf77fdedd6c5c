using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Controls;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.GUIUtils.Validation;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;

namespace PRIRORA.UIFramework.Assigner
{
	/// <summary>
	/// ViewModel for input of a real-valued variable with display string conversion and validation.
	/// </summary>
	public class InputRealValueDisplayStringViewModel : ViewModel
	{
		#region Fields

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("InputRealValueDisplayStringVM", SourceLevels.Warning);

		private string inputText = string.Empty;
		private double realValue;
		private string displayUnit;
		private string defaultInputText;
		private RealValueLinkingMode linkingMode = RealValueLinkingMode.Generic;
		private RealPrepareEventArgs currentArgs;
		private readonly CharacterSet characterSet = CharacterSet.Number;
		private readonly List<ValidationRule> validationRules;
		private EventHandler realValueChanged;
		private readonly bool acceptUnchangedValues;

		#endregion

		#region Constructor

		public InputRealValueDisplayStringViewModel(bool acceptUnchangedValues = false)
		{
			// The rule holds this instance, so WPF binding validation always checks against the
			// latest prepare args.
			validationRules = new List<ValidationRule>
							  {
								  new ServerProvider(this),
							  };

			this.acceptUnchangedValues = acceptUnchangedValues;
		}

		#endregion // Constructor

		#region Properties

		/// <summary>
		/// Gets or sets the input text.
		/// </summary>
		/// <remarks>
		/// Subscribing objects may call <see cref="ValidateInputString(string, out string, bool, out string)"/> to check for validity.
		/// </remarks>
		/// <value>
		/// The input text.
		/// </value>
		public string InputText
		{
			get => inputText;
			set
			{
				// With acceptUnchangedValues, re-entering identical text still re-parses and
				// republishes RealValue, so listeners are notified again.
				if (value == inputText && !acceptUnchangedValues)
				{
					return;
				}

				trace.TraceEvent(TraceEventType.Verbose, 0, "InputText set to {0}", value);

				// The field is stored before parsing, so a rejected entry is briefly visible until
				// ResetInputText restores the default text.
				inputText = value;
				OnPropertyChanged(nameof(InputText));

				// try to use it
				ReduceNetwork();
			}
		}

		/// <summary>
		/// Gets or sets the real value.
		/// </summary>
		/// <value>
		/// The real value.
		/// </value>
		public double RealValue
		{
			get => realValue;
			set
			{
				// No equality check, so assigning the same value still raises both notifications.
				realValue = value;
				trace.TraceEvent(TraceEventType.Verbose, 0, $"RealValue set to {value}");
				OnPropertyChanged(nameof(RealValue));
				OnRealValueChanged();
			}
		}

		/// <summary>
		/// Gets or sets the unit.
		/// </summary>
		/// <value>
		/// The unit.
		/// </value>
		public string DisplayUnit
		{
			get => displayUnit;
			private set
			{
				if (value == displayUnit)
				{
					return;
				}

				displayUnit = value;
				OnPropertyChanged(nameof(DisplayUnit));
			}
		}

		/// <summary>
		/// Gets or sets the linking mode.
		/// </summary>
		/// <value>
		/// The linking mode.
		/// </value>
		public RealValueLinkingMode LinkingMode
		{
			get => linkingMode;
			set
			{
				if (value == linkingMode)
				{
					return;
				}

				linkingMode = value;
				OnPropertyChanged(nameof(LinkingMode));
			}
		}

		/// <summary>
		/// Gets the available characters.
		/// </summary>
		/// <value>
		/// The character set.
		/// </value>
		public CharacterSet CharacterSet => characterSet;

		/// <summary>
		/// Gets the validation rules.
		/// </summary>
		/// <value>
		/// The validation rules.
		/// </value>
		public List<ValidationRule> ValidationRules => validationRules;

		#endregion // Properties

		#region Methods 

		/// <summary>
		/// Sets the prepare.
		/// </summary>
		/// <param name="realPrepareEventArgs">The real prepare event arguments.</param>
		public void SetPrepare(RealPrepareEventArgs realPrepareEventArgs)
		{
			currentArgs = realPrepareEventArgs;
			// Under SpecificationInvalidatedData the default text comes from SetInitialValue
			// instead, so it is not cleared here. A null argument clears currentArgs and leaves
			// the text as it is.
			if (realPrepareEventArgs != null && realPrepareEventArgs.OutputValid != OutputValidity.SpecificationInvalidatedData)
			{
				defaultInputText = string.Empty;
				ResetInputText();
			}
		}

		/// <summary>
		/// Sets the initial value.
		/// </summary>
		/// <param name="realValueEventArgs">The real value event arguments.</param>
		public void SetInitialValue(RealValueEventArgs realValueEventArgs)
		{
			// A local copy keeps this method on one set of prepare args even if SetPrepare
			// replaces the field meanwhile.
			var currentArgs = this.currentArgs;
			if (currentArgs != null)
			{
				// Only this validity state yields a displayed default value and unit; every other
				// state blanks both.
				if (currentArgs.OutputValid == OutputValidity.SpecificationInvalidatedData)
				{
					var displayString = realValueEventArgs.RealDisplayString(currentArgs);
					defaultInputText = displayString.ToString();
					DisplayUnit = displayString.UnitsSuffix;
				}
				else
				{
					defaultInputText = string.Empty;
					DisplayUnit = string.Empty;
				}
			}
		}

		/// <summary>
		/// Resets the input text.
		/// </summary>
		public void ResetInputText()
		{
			// no notification (i.e. no re-publish of the value) because we're setting the reset value
			inputText = defaultInputText;
			OnPropertyChanged(nameof(InputText));
		}

		/// <summary>
		/// Validates the input text.
		/// </summary>
		/// <param name="inputString">The input string.</param>
		/// <param name="errorMessage">The error message.</param>
		/// <param name="attemptFix">If true, create a suggested fixed display string.</param>
		/// <param name="fixedInputString">The fixed input string.</param>
		/// <returns>true if the input string is valid.</returns>
		public bool ValidateInputString(string inputString, out string errorMessage, bool attemptFix, out string fixedInputString)
		{
			bool ret = false;
			fixedInputString = string.Empty;

			// Read once so the null check and the parse use the same args.
			var args = currentArgs;

			if (args == null)
			{
				errorMessage = "No prepare data available";
			}
			else if (ValueDisplayStringParser.ParseString(inputString, args, out var valueEventArgs))
			{
				errorMessage = string.Empty;
				ret = true;
			}
			else
			{
				errorMessage = $"Input string not valid for {args}";
				// A suggestion exists only when the parser produced an event args object despite
				// failing; the suggestion is that value reformatted for the current args.
				if (attemptFix && valueEventArgs != null)
				{
					if (valueEventArgs is RealValueEventArgs vRealArgs)
					{
						var displayString = vRealArgs.RealDisplayString(args);
						fixedInputString = displayString.ToString();
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Occurs when [real value changed].
		/// </summary>
		public event EventHandler RealValueChanged
		{
			add
			{
				EventHandler previousHandler;
				EventHandler currentHandler = realValueChanged;
				do
				{
					previousHandler = currentHandler;
					EventHandler newHandler = (EventHandler) Delegate.Combine(previousHandler, value);
					// The compare-exchange retries until no other thread has replaced the handler
					// between the read and the swap, so concurrent subscribers are never lost.
					currentHandler = Interlocked.CompareExchange(ref realValueChanged, newHandler, previousHandler);
				} while (currentHandler != previousHandler);
			}
			remove
			{
				EventHandler previousHandler;
				EventHandler currentHandler = realValueChanged;
				do
				{
					previousHandler = currentHandler;
					EventHandler newHandler = (EventHandler) Delegate.Remove(previousHandler, value);
					// Same retry loop as add; removing a handler that is not subscribed leaves the
					// list unchanged.
					currentHandler = Interlocked.CompareExchange(ref realValueChanged, newHandler, previousHandler);
				} while (currentHandler != previousHandler);
			}

		}

		/// <summary>
		/// Called when [real value changed].
		/// </summary>
		protected virtual void OnRealValueChanged()
		{
			// Reads the field once; with no subscribers nothing is invoked.
			realValueChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Try to make <see cref="RealValue"/> correspond to <see cref="InputText"/> or reset <see cref="InputText"/> to the new <see cref="RealValue"/>.
		/// </summary>
		private void ReduceNetwork()
		{
			if (ValueDisplayStringParser.ParseString(InputText, currentArgs, out var valueEventArgs))
			{
				// A successful parse yielding a non-real result leaves RealValue untouched and
				// keeps the typed text.
				if (valueEventArgs is RealValueEventArgs vrealValueEventArgs)
				{
					RealValue = vrealValueEventArgs.RealValue;
				}
			}
			else
			{
				trace.TraceEvent(TraceEventType.Information, 0, $"RealValue cannot be set to {InputText}");
				// The field is written directly rather than through the setter, so a failed parse
				// never re-enters ReduceNetwork.
				ResetInputText();
			}
		}

		#endregion // Methods

		private class ServerProvider : ValidationRule, IFixableValidationRule
		{
			private readonly InputRealValueDisplayStringViewModel viewModel;

			public ServerProvider(InputRealValueDisplayStringViewModel windowId)
			{
				viewModel = windowId;
			}

			#region Overrides of ValidationRule

			/// <inheritdoc />
			public override ValidationResult Validate(object value, CultureInfo cultureInfo)
			{
				if (value == null)
				{
					return new ValidationResult(false, "value is null");
				}
				// Validation never requests a fix, and the message is empty when the text is
				// valid.
				return new ValidationResult(viewModel.ValidateInputString(value.ToString(), out var errorMessage, false, out var _), errorMessage);
			}

			/// <inheritdoc />
			public string FixText(string text)
			{
				if (!viewModel.ValidateInputString(text, out var _, true, out var fixedInputString))
				{
					// When no suggestion could be built, the caller gets its own text back
					// unchanged.
					if(string.IsNullOrEmpty(fixedInputString))
					{
						return text;
					}

					return fixedInputString;
				}

				return text;
			}

			#endregion
		}
	}
}
