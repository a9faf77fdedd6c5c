using PRIRORA.WpfCustomControls;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Tells designers that TextBoxStyle must target PriroraTextBox.
    /// </summary>
    [StyleTypedProperty(Property = "TextBoxStyle", StyleTargetType = typeof(PriroraTextBox))]
    public class ValueDisplayStringViewBase : UserControl
    {
        #region Fields

        /// <summary>
        /// Left for derived views to set; while null, SetText does nothing.
        /// </summary>
        protected PriroraTextBox m_textBox;

        #endregion

        #region Constructors

        public ValueDisplayStringViewBase()
        {
            // Each instance gets its own list because the property has no default value; a shared
            // list default would be shared by every view.
            ValidationRules = new List<ValidationRule>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null whenever the DataContext is not a ValueDisplayStringViewModel.
        /// </summary>
        public ValueDisplayStringViewModel TextDisplayViewModel
        {
            get { return (DataContext as ValueDisplayStringViewModel); }
        }

        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

		/// <summary>
		/// If true, the value displayed in this string view is
		/// not visible directly as text. If set to True,
		/// editing options are reduced to pressing a key and
		/// changing the value with the encoder.
		/// </summary>
		public bool PasswordMode
		{
			get { return (bool)GetValue(PasswordModeProperty); }
			set { SetValue(PasswordModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether this viewmodel should use 
		/// the validation rules of its datacontext to 
		/// determine whether input is valid
		/// </summary>
		public bool UseDataContextValidationRules
		{
			get { return (bool)GetValue(UseDataContextValidationRulesProperty); }
			set { SetValue(UseDataContextValidationRulesProperty, value); }
		}

		/// <summary>
		/// Gets or sets a list of validation rules in case the
		/// UseDataContextValidationRules property is false
		/// </summary>
		public List<ValidationRule> ValidationRules
		{
			get { return (List<ValidationRule>)GetValue(ValidationRulesProperty); }
			set { SetValue(ValidationRulesProperty, value); }
		}

		public Thickness TextMargin
		{
			get { return (Thickness)GetValue(TextMarginProperty); }
			set { SetValue(TextMarginProperty, value); }
		}

		/// <summary>
		/// If true, the inner text box will not display
		/// a visible border when it is disabled, which
		/// allows displaying the content directly on a Canvas
		/// in any background color
		/// </summary>
		public bool InvisibleBorderWhenDisabled
		{
			get { return (bool)GetValue(InvisibleBorderWhenDisabledProperty); }
			set { SetValue(InvisibleBorderWhenDisabledProperty, value); }
		}

		/// <summary>
		/// Should be set if the string view relates to processing blocks.
		/// Text should be a number, e.g. PAFL channel index or an index of a mixin/mixout of a mixer
		/// Sample values: 1, 23, 456
		/// </summary>
		public string KeyboardTitlePart
		{
			get { return (string)GetValue(KeyboardTitlePartProperty); }
			set { SetValue(KeyboardTitlePartProperty, value); }
		}
		#endregion

		#region DPs

		/// <summary>
		/// Null means the text box keeps its own default style.
		/// </summary>
		public static readonly DependencyProperty TextBoxStyleProperty = DependencyProperty.Register
			("TextBoxStyle", typeof(Style), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(null));

		public static readonly DependencyProperty PasswordModeProperty = DependencyProperty.Register
			("PasswordMode", typeof(bool), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(false));

		public static readonly DependencyProperty UseDataContextValidationRulesProperty = DependencyProperty.Register
			("UseDataContextValidationRules", typeof(bool), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(false));

		public static readonly DependencyProperty ValidationRulesProperty = DependencyProperty.Register
			("ValidationRules", typeof(List<ValidationRule>), typeof(ValueDisplayStringViewBase));

		public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register
			("TextMargin", typeof (Thickness), typeof (ValueDisplayStringViewBase), new UIPropertyMetadata(new Thickness(0)));

		public static readonly DependencyProperty InvisibleBorderWhenDisabledProperty = DependencyProperty.Register
			("InvisibleBorderWhenDisabled", typeof(bool), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(false));

		public static readonly DependencyProperty KeyboardTitlePartProperty = DependencyProperty.Register
			("KeyboardTitlePart", typeof(string), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(null));
		#endregion

		#region Method

		/// <summary>
		/// Try to set text on this view. Text is directly set
		/// and the input is then submitted to the view model
		/// </summary>
		public void SetText(string text)
		{
			// Text is only written when the box exists and accepts hits, so a view that blocks
			// input also blocks programmatic entry.
			if (m_textBox != null && m_textBox.IsHitTestVisible)
			{
				m_textBox.Text = text;
				// Assumes TextDisplayViewModel is not null; a DataContext of another type makes
				// this throw.
				this.TextDisplayViewModel.SubmitInput();
			}
		}

		#endregion
	}
}
