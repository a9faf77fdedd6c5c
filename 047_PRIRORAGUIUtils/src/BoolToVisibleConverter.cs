namespace PRIRORA.GUIUtils
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;
	using ST = global::GUIUtils.Trace;
	using PRIRORA.UtilsLib.Platform;

	/// <summary>
	/// Converts a Boolean value into an WPF visibility.
	/// </summary>
	/// <remarks>
	/// When the value can't be converted, DependencyProperty.UnsetValue is returned and an error is traced.
	/// </remarks>
	public sealed class BoolToVisibleConverter : IValueConverter
	{
		/// <summary>
		/// A false value maps to Hidden unless another invisible value is set.
		/// </summary>
		public const Visibility DefaultInvisibility = Visibility.Hidden;
		private Visibility      invisible;
		private readonly bool   isReadOnly;

		/// <summary>
		/// Initializes a new instance of the <see cref="BoolToVisibleConverter"/> class.
		/// </summary>
		public BoolToVisibleConverter()
		{
			this.invisible = DefaultInvisibility;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BoolToVisibleConverter"/> class.
		/// </summary>
		/// <param name="invisibleOption">The invisible type.</param>
		private BoolToVisibleConverter(Visibility invisibleOption)
		{
			this.invisible = invisibleOption;
			// The shared HiddenInstance and CollapsedInstance are read-only, so a binding cannot
			// change their Invisible value for every other user.
			this.isReadOnly = true;
		}

		/// <summary>
		/// Gets a instance of the converter which returns HIDDEN when beow to convert false.
		/// </summary> 
		public static BoolToVisibleConverter HiddenInstance { get; } = new BoolToVisibleConverter(Visibility.Hidden);

		/// <summary>
		/// Gets a instance of the converter which returns COLLAPSED when beow to convert false.
		/// </summary>
		public static BoolToVisibleConverter CollapsedInstance { get; } = new BoolToVisibleConverter(Visibility.Collapsed);

		/// <summary>
		/// Gets or sets the invisible type of the converter.
		/// </summary>
		public Visibility Invisible
		{
			get 
			{ 
				return this.invisible; 
			}

			set
			{
				// Visible is rejected because it would make true and false look the same. Both
				// rejections only trace and leave the value unchanged.
				if (value != Visibility.Visible)
				{
					if (IsReadOnly)
					{
						ST.trace.TraceEvent ( System.Diagnostics.TraceEventType.Error, 0 , 
							                  "BoolToVisibleConverter: Converter instance is read-only" ) ;
					}
					else
					{
						this.invisible = value;
					}
				}
				else
				{
					ST.trace.TraceEvent ( System.Diagnostics.TraceEventType.Error, 0 , 
						                  "BoolToVisibleConverter: invalid Visibility value" ) ;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is read-only.
		/// </summary>
		public bool IsReadOnly 
		{
			get 
			{ 
				return this.isReadOnly; 
			}
		}

		/// <summary>
		/// Converts a Boolean value into an equivialent WPF visibility. True = visible, False = this.invisible.
		/// </summary>
		/// <param name="value">The Boolean value.</param>
		/// <param name="targetType">This must be System.Windows.Visibility.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>
		/// The equivialent WPF visibility.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// We don't throw, as it makes debugging visibility bindings horrendous.
			if (value is bool)
			{
				return ((bool)value) ? Visibility.Visible : this.invisible;
			}

			// Tracing is skipped at design time, where the bound values are often not yet bools.
			if (!ProcessUtil.IsInDesignMode)
			{
				ST.trace.TraceEvent ( System.Diagnostics.TraceEventType.Error, 0 , 
					                  string.Format("BoolToVisibleConverter: Cannot convert non-bool value to Visibility. value is {0}", value));
			}

			// UnsetValue makes the binding fall back to its FallbackValue or default instead of
			// failing.
			return DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Converts a WPF visibility into an equivialent Boolean.
		/// </summary>
		/// <param name="value">The WPF visibility.</param>
		/// <param name="targetType">This must be System.Boolean.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>
		/// The converted Boolean.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// We don't throw, as it makes debugging visibility bindings horrendous.
			if (value is Visibility)
			{
				// Hidden and Collapsed both map back to false.
				return ((Visibility)value) == Visibility.Visible;
			}

			if (!ProcessUtil.IsInDesignMode)
			{
				ST.trace.TraceEvent ( System.Diagnostics.TraceEventType.Error, 0 , 
					                  string.Format("BoolToVisibleConverter: Cannot convert back non-Visibility value to bool. value is {0}", value));
			}

			return DependencyProperty.UnsetValue;
		}
	}
}
